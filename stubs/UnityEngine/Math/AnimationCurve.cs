// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys sorted by time, Evaluate by cubic Hermite
// interpolation between keys (straight lines when the tangents are the slopes, a step when a tangent is
// infinite), clamped to the first/last value outside the keys. No keys evaluates to 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		private List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		// The key list, also when the curve was made without running its constructor.
		private List<Keyframe> Keys
		{
			get
			{
				if (m_keys == null)
				{
					m_keys = new List<Keyframe>();
				}
				return m_keys;
			}
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return Keys.ToArray(); }
			set
			{
				m_keys = value == null ? new List<Keyframe>() : new List<Keyframe>(value);
				SortKeys();
			}
		}

		private void SortKeys()
		{
			// Stable sort by time.
			List<Keyframe> sorted = new List<Keyframe>(Keys.Count);
			foreach (Keyframe k in Keys)
			{
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].time > k.time)
				{
					i--;
				}
				sorted.Insert(i, k);
			}
			m_keys = sorted;
		}

		public float Evaluate(float time)
		{
			int count = Keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			Keyframe first = Keys[0];
			Keyframe last = Keys[count - 1];
			if (count == 1 || time <= first.time)
			{
				return first.value;
			}
			if (time >= last.time)
			{
				return last.value;
			}
			int seg = 0;
			while (seg < count - 2 && time >= Keys[seg + 1].time)
			{
				seg++;
			}
			Keyframe k0 = Keys[seg];
			Keyframe k1 = Keys[seg + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * k0.outTangent * dt + h01 * k1.value + h11 * k1.inTangent * dt;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, slope),
				new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}

		public bool Equals(AnimationCurve other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (Keys.Count != other.Keys.Count)
			{
				return false;
			}
			for (int i = 0; i < Keys.Count; i++)
			{
				if (!Keys[i].Equals(other.Keys[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object o)
		{
			return Equals(o as AnimationCurve);
		}

		public override int GetHashCode()
		{
			return Keys.Count;
		}
	}
}
