/*
 * Per-district state: a crime rate that AddCrimeRate keeps within 0 to 100, a blocked flag, and a
 * count of completed missions measured against a special-criminal threshold, 5 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class DistrictStats
{
	public const float INITIAL_CRIME_RATE = 15f;

	[SerializeField]
	private bool m_is_blocked;

	private int m_missionsCompletedStreak;

	[Range(0f, 100f)]
	[SerializeField]
	private float m_crimeRate = INITIAL_CRIME_RATE;

	[SerializeField]
	private int m_specialCriminalThreshold = 5;

	public float GetCrimeRate()
	{
		return m_crimeRate;
	}

	public void AddCrimeRate(float additive)
	{
		m_crimeRate += additive;
		m_crimeRate = Mathf.Clamp(m_crimeRate, 0f, 100f);
		// An exact comparison works because Clamp returns exactly 0 for any sum at or below zero.
		// Progress is added on every call that lands on 0, including repeated ones.
		if (m_crimeRate == 0f)
		{
			MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eReach0CrimeRate1District, 1f);
		}
	}

	public bool IsBlocked()
	{
		return m_is_blocked;
	}

	public void SetBlockedStatus(bool newStatus)
	{
		m_is_blocked = newStatus;
	}

	public bool HasReachedMissionsCompletedStreak()
	{
		return m_missionsCompletedStreak >= m_specialCriminalThreshold;
	}

	public void IncreaseMissionStreak()
	{
		m_missionsCompletedStreak++;
	}

	public void DecreaseMissionStreak()
	{
		m_missionsCompletedStreak = Mathf.Clamp(m_missionsCompletedStreak - 1, 0, int.MaxValue);
	}

	public void ResetMissionStreak()
	{
		m_missionsCompletedStreak = 0;
	}

    public void SetCrimerate(float value)
    {
        // Unlike AddCrimeRate, this assigns the value with no clamping and no achievement
        // progress.
        m_crimeRate = value;
    }
}
