/*
 * Decides which daily login reward is due and grants it. Import loads the rewards and indexes them
 * by day, which sets the first and last day bounds. GetDailyRewardDayIdx compares the last grant
 * time in the player's DailyRewardsTracker with the two most recent reset moments to choose a day,
 * restart the streak or report nothing due. TryGrantReward ties these together, writes the pick
 * back to the tracker and saves. Import must run first, because the day bounds start at the int
 * extremes.
 */
using System.Collections;
using System;

public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
	ArrayList m_dailyRewards = new ArrayList();
	Hashtable m_dayIdx2DailyReward = new Hashtable();
	int m_firstDayIdx = int.MaxValue;
	int m_lastDayIdx = int.MinValue;

	[Export("RewardDailyHourReset")]
	int m_rewardDailyHourReset; // hour at a day when the first reward can be granted.

	[SaveData]
	bool m_firstReward = true;

	/// <summary>
	/// A later reward with the same day index replaces an earlier one in the table. The bounds are
	/// not reset here, so each call can only widen them.
	/// </summary>
	void RefreshDayIdx2DailyReward()
	{
		m_dayIdx2DailyReward.Clear();
		for (int i = 0; i < m_dailyRewards.Count; i++)
		{
			DailyReward dailyReward = (DailyReward)m_dailyRewards[i];
			m_dayIdx2DailyReward[dailyReward.m_dayIdx] = dailyReward;
			if (dailyReward.m_dayIdx < m_firstDayIdx)
				m_firstDayIdx = dailyReward.m_dayIdx;
			if (dailyReward.m_dayIdx > m_lastDayIdx)
				m_lastDayIdx = dailyReward.m_dayIdx;
		}
	}

	public int GetRewardDailyResetHour()
	{
		return m_rewardDailyHourReset;
	}

	public void Import(CardSystem.DataContainer dataContainer)
	{
		m_dailyRewards.Clear();
		m_dailyRewards.AddRange(dataContainer.DailyRewards);
		RefreshDayIdx2DailyReward();
	}

	public int GetNumberOfDailyRewardDays()
	{
		// Inclusive span of day indices: days 1 to 7 give 7, and gaps in the numbering still
		// count.
		return (m_lastDayIdx - m_firstDayIdx + 1);
	}

	bool ArePreconditionsMet()
	{
		if (!m_firstReward) // INFO: Only the preconditions are test in the first reward
			return true;

		// An empty mission list passes.
		foreach (string missionID in GameConstants.s_FTUEMissionsIDs)
		{
			if (!DriveMissionManager.s_missionsBeaten.Contains(missionID))
				return false;
		}
		return true;
	}

	public int GetDailyRewardDayIdx()
	{
		DateTime lastDailyRewardedDateTime = PlayerStatsManager.Instance.GetDailyRewardsTracker().GetLastDailyRewardedDateTime();

		// resetDailyDateTime ends up one full cycle before the latest reset. With a reset hour of
		// 5, at 10:00 it is yesterday 05:00; at 03:00 the hour shifts to -19, giving 05:00 two
		// days ago.
		int resetHour = m_rewardDailyHourReset;
		if (DateTime.Now.Hour < m_rewardDailyHourReset) // INFO: when ask in these hours, the reward is from the previous day
			resetHour -= 24;
		DateTime resetDailyDateTime = DateTime.Today.AddHours(resetHour - 24);


		TimeSpan diff = resetDailyDateTime.Subtract(lastDailyRewardedDateTime);
		if (0 <= diff.CompareTo(new TimeSpan())) // INFO: diff >= 0
		{
			// The last grant came at or before the previous reset, so a whole cycle was missed and
			// the streak restarts at the first day. A tracker that has never granted holds
			// DateTime.MinValue and lands here.
			PlayerStatsManager.Instance.GetDailyRewardsTracker().ResetConsecutiveDailyRewards();
			return m_firstDayIdx;
		}

		// This is now the latest reset; a last grant at or before it means the current day's
		// reward is still due.
		resetDailyDateTime = resetDailyDateTime.AddHours(24.0f);
		diff = resetDailyDateTime.Subtract(lastDailyRewardedDateTime);
		if (0 <= diff.CompareTo(new TimeSpan())) // INFO: diff >= 0
		{
			DailyRewardsTracker dailyRewardTracker = PlayerStatsManager.Instance.GetDailyRewardsTracker();
			// The streak picks the day and wraps after the last one. With days 1 to 7, a streak of
			// 3 gives 4, a streak of 6 gives 7 % 7 = 0, mapped to 7, and a streak of 7 gives 1.
			int idx = (m_firstDayIdx + dailyRewardTracker.GetConsecutiveDailyRewards()) % MonoSingleton<DailyRewardsManager>.Instance.GetNumberOfDailyRewardDays();
			if (idx == 0)
				idx = MonoSingleton<DailyRewardsManager>.Instance.GetNumberOfDailyRewardDays();
			return idx;
		}

		// Already granted after the latest reset; a value below the first day tells TryGrantReward
		// there is nothing to grant.
		return m_firstDayIdx - 1;
	}

	DailyReward GetDailyReward(int dayIdx)
	{
		// Indices past the last day wrap to the first, and a day missing from the table gives
		// null.
		if (dayIdx > m_lastDayIdx)
			dayIdx = m_firstDayIdx;

		if (!m_dayIdx2DailyReward.ContainsKey(dayIdx))
			return null;
		return (DailyReward)m_dayIdx2DailyReward[dayIdx];
	}

	public CardSystem.CardDefinition[] TryGrantReward()
	{
		if (!ArePreconditionsMet())
			return null;

		int dayIdx = GetDailyRewardDayIdx();
		if (dayIdx < m_firstDayIdx)
			return null;

		DailyRewardsTracker dailyRewardTracker = PlayerStatsManager.Instance.GetDailyRewardsTracker();
		// Granting the first day begins a new cycle, so the per-day picks from the previous cycle
		// are cleared.
		if (dayIdx == m_firstDayIdx)
			dailyRewardTracker.GetDayRewardIdxs().Clear();
		DailyReward dailyReward = GetDailyReward(dayIdx);
		CardSystem.CardDefinition[] cards = dailyReward.Grant();

		// Stores the picked candidate at the day's zero-based position, then counts the streak and
		// stamps the grant time that the next GetDailyRewardDayIdx call compares against.
		dailyRewardTracker.AddDayRewardIdx(dayIdx - m_firstDayIdx, dailyReward.GetSelectedRewardCandidateIdx());
		dailyRewardTracker.IncrementConsecutiveDailyRewards();
		dailyRewardTracker.UpdateDailyRewardTime();

		Reward.RewardCandidate rewardCandidate = dailyReward.m_candidates[0] as Reward.RewardCandidate;
		SwrveEventsManager.Instance.DailyLoginGatchaEvent(rewardCandidate.m_gatchaOfferId, dayIdx, m_firstReward);

		// Cleared before the save call, so later grants skip the precondition check and the flag
		// is saved along with the tracker changes.
		m_firstReward = false;

		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
		return cards;
	}
}
