using System;

// The player's lifetime statistics, kept in the save.
[Serializable]
public struct PlayerStatsData
{
	public float m_drivingTime;
	public int m_playedMissions;
	public int m_completedMissions;
	public int m_totalDamageDone;
	public int m_totalStarsCollected;
	public int m_vehiclesWrecked;
}
