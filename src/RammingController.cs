using UnityEngine;

// On the player's car: the velocity the car rams a traffic vehicle with, and the damage it does (PIT: more).
public class RammingController : MonoBehaviour
{
	[SerializeField] private int m_baseDamage = 10;
	[SerializeField] private float m_pitDamageFactor = 3f;

	private Rigidbody m_rigidbody;

	public Vector3 GetVelocity()
	{
		if (m_rigidbody == null)
		{
			m_rigidbody = GetComponentInParent<Rigidbody>();
		}
		return m_rigidbody != null ? m_rigidbody.velocity : Vector3.zero;
	}

	public int GetBaseDamage()
	{
		return m_baseDamage;
	}

	public void SetBaseDamage(int damage)
	{
		m_baseDamage = damage;
	}

	public int GetPitDamage()
	{
		return (int)(m_baseDamage * m_pitDamageFactor);
	}
}
