using UnityEngine;

// A suspect's car: its behaviour config and where and how long its shot, bomb and air-shot effects show.
public class SuspectTrafficGameObject : TrafficGameObject
{
	public SuspectBehaviourConfig m_suspectBehavior;

	public float m_shotAtPlayerTime = 1.0f;
	public Vector3 m_shotAtPlayerOffset;
	public Vector3 m_shotAtPlayerAngles;

	public float m_bombLaunchTime = 1.0f;
	public Vector3 m_bombLaunchOffset;
	public Vector3 m_bombLaunchAngles;

	public float m_shotInTheAirTime = 1.0f;
	public Vector3 m_shotInTheAirOffset;
	public Vector3 m_shotInTheAirAngles;
}
