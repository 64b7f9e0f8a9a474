using System;
using UnityEngine;

namespace TimeManagement
{
	// The game clock: runs with the frames (scaled by m_timeScale) and catches up on the real time that passed while the game was closed.
	public class TimeMgr : PersistentSingletonComponent<TimeMgr>
	{
		public float m_timeScale;

		[SaveData]
		private double m_time;

		[SaveData]
		private DateTime m_lastRealTime;

		private bool m_timing;

		public TimeUnit CurrentTime
		{
			get { return new TimeUnit(m_time); }
		}

		public void StartTiming()
		{
			if (m_lastRealTime != default(DateTime) && DateTime.UtcNow > m_lastRealTime)
			{
				m_time += (DateTime.UtcNow - m_lastRealTime).TotalSeconds * m_timeScale;
			}
			m_lastRealTime = DateTime.UtcNow;
			m_timing = true;
		}

		private void Update()
		{
			if (m_timing)
			{
				m_time += Time.unscaledDeltaTime * m_timeScale;
				m_lastRealTime = DateTime.UtcNow;
			}
		}

		public void _SkipDay()
		{
			m_time += 86400.0;
		}

		public void _SkipHour()
		{
			m_time += 3600.0;
		}
	}
}
