// Stand-in for UnityEngine.Random (Unity engine): one seeded pseudo-random stream. Range(int, int) has an
// exclusive max, Range(float, float) and value are inclusive of both ends.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly object s_lock = new object();

		private static System.Random s_random = new System.Random();

		// Restarts the stream from seed (the host or a test can make runs repeatable).
		public static void InitState(int seed)
		{
			lock (s_lock)
			{
				s_random = new System.Random(seed);
			}
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get
			{
				lock (s_lock)
				{
					// 2^24 + 1 evenly spaced values from 0 to 1 inclusive.
					return s_random.Next(16777217) / 16777216f;
				}
			}
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			lock (s_lock)
			{
				if (maxExclusive > minInclusive)
				{
					return (int)(minInclusive + (long)(s_random.NextDouble() * ((long)maxExclusive - minInclusive)));
				}
				// Reversed bounds: a value in (maxExclusive, minInclusive].
				return (int)(minInclusive - (long)(s_random.NextDouble() * ((long)minInclusive - maxExclusive)));
			}
		}
	}
}
