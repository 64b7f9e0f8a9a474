using System;
using UnityEngine;

// Adds up the progress of each achievement (kept in the save); an achievement is granted once its goal is reached, reported
// to the social platform and to analytics.
public class AchievementManager : MonoSingleton<AchievementManager>
{
	public delegate void OnAuthenticationOutcome(bool isSuccessful);

	// Progress needed per EAchievementType (ranks are counted from rank 1; the distance in metres, 100 miles).
	private static readonly float[] s_goals = { 1f, 19f, 49f, 160934f, 10f, 15f, 20f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 20f, 30f, 30f, 30f, 30f };

	[SaveData]
	private float[] m_progress;

	public event OnAuthenticationOutcome onAuthenticationOutcomeEvent;

	public void Authenticate()
	{
		Social.localUser.Authenticate(success =>
		{
			if (onAuthenticationOutcomeEvent != null)
			{
				onAuthenticationOutcomeEvent(success);
			}
		});
	}

	public void AddProgress(EAchievementType type, float amount)
	{
		if (m_progress == null || m_progress.Length < s_goals.Length)
		{
			float[] progress = new float[s_goals.Length];
			if (m_progress != null)
			{
				Array.Copy(m_progress, progress, m_progress.Length);
			}
			m_progress = progress;
		}
		int idx = (int)type;
		bool wasGranted = m_progress[idx] >= s_goals[idx];
		m_progress[idx] += amount;
		Social.ReportProgress(type.ToString(), Math.Min(100.0, 100.0 * m_progress[idx] / s_goals[idx]), null);
		if (!wasGranted && m_progress[idx] >= s_goals[idx])
		{
			// The analytics event names the last patrol taken out; before any mission that is the first of the roster.
			RosterManager roster = PersistentSingletonComponent<RosterManager>.InstanceDirect;
			if (roster.LastSelectedPatrol == null)
			{
				roster.LastSelectedPatrol = roster.GetAllPatrols()[0];
			}
			MonoSingleton<SwrveEventsManager>.Instance.AchievementGrantedEvent(type);
		}
	}
}
