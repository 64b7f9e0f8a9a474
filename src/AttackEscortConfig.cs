/*
 * Holds tuning values as an editable asset: speed, starting health, radii, timings and escort hit
 * damage.
 */
using UnityEngine;

public class AttackEscortConfig : ScriptableObject {
	public float m_maxSpeed;
	public int m_startingHealth;
	public float m_nearPlayerRadius;
	public float m_activationTime;
	public float m_attackEscortRadius;
	public float m_hitEscortStopTime;
	public int m_hitEscortDamage;
	
	
	
}
