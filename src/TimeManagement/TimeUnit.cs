using System;

namespace TimeManagement
{
	// A point or span of game time, in seconds.
	[Serializable]
	public class TimeUnit
	{
		private double m_time;

		public TimeUnit()
		{
		}

		public TimeUnit(double seconds)
		{
			m_time = seconds;
		}

		public double Time
		{
			get { return m_time; }
		}

		public TimeSpan GetTimeAsTimeSpan()
		{
			return TimeSpan.FromSeconds(m_time);
		}

		public string GetTimeAsString(ETimeFormat format)
		{
			TimeSpan span = GetTimeAsTimeSpan();
			return ((int)span.TotalHours).ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
		}

		public static TimeUnit operator +(TimeUnit a, TimeUnit b)
		{
			return new TimeUnit(a.m_time + b.m_time);
		}

		public static TimeUnit operator -(TimeUnit a, TimeUnit b)
		{
			return new TimeUnit(a.m_time - b.m_time);
		}
	}
}
