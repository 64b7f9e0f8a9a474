/*
 * Serializable record of the player's daily-reward state: the consecutive grant count, the
 * candidate index picked for each day of the current cycle, and the local time of the last grant.
 */
using System.Collections;
using System;

[Serializable]
public class DailyRewardsTracker
{
	int m_consecutiveDailyRewards = 0;
	ArrayList m_dayRewardIdxs;
	/// <summary>
	/// MinValue makes a tracker with no grants count as having missed a cycle.
	/// </summary>
	DateTime m_lastDailyRewardedDateTime = DateTime.MinValue; 

	public DateTime GetLastDailyRewardedDateTime()
	{
		return m_lastDailyRewardedDateTime;
	}

	public void UpdateDailyRewardTime()
	{
		m_lastDailyRewardedDateTime = DateTime.Now;
	}

	public int GetConsecutiveDailyRewards()
	{
		return m_consecutiveDailyRewards;
	}

	public void IncrementConsecutiveDailyRewards()
	{
		++m_consecutiveDailyRewards;
	}

	public void ResetConsecutiveDailyRewards()
	{
		m_consecutiveDailyRewards = 0;
	}

	public ArrayList GetDayRewardIdxs()
	{
		if (m_dayRewardIdxs == null)
			m_dayRewardIdxs = new ArrayList();
		return m_dayRewardIdxs;
	}

	public void AddDayRewardIdx(int dayPos, int rewardIdx)
	{
		ArrayList dayRewardIdxs = GetDayRewardIdxs();
		// Re-granting the latest position overwrites it, and the next position appends. With 2
		// entries, position 1 overwrites, position 2 appends and position 4 is ignored.
		if (dayPos == dayRewardIdxs.Count - 1)
		{
			dayRewardIdxs[dayPos] = rewardIdx;
			return;
		}
		if (dayPos == dayRewardIdxs.Count)
		{
			dayRewardIdxs.Add(rewardIdx);
			return;
		}
	}
}
