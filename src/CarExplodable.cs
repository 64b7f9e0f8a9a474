using UnityEngine;

// Blows a car's parts apart (each child body thrown out from the car) and puts them back when the car is reused.
public class CarExplodable : MonoBehaviour
{
	[SerializeField] private float m_explosionForce = 10.0f;

	private Transform[] m_parts;
	private Vector3[] m_localPositions;
	private Quaternion[] m_localRotations;
	private bool m_exploded;

	public void Explode(float force)
	{
		if (m_exploded)
		{
			return;
		}
		m_exploded = true;
		m_parts = new Transform[transform.childCount];
		m_localPositions = new Vector3[m_parts.Length];
		m_localRotations = new Quaternion[m_parts.Length];
		for (int i = 0; i < m_parts.Length; i++)
		{
			m_parts[i] = transform.GetChild(i);
			m_localPositions[i] = m_parts[i].localPosition;
			m_localRotations[i] = m_parts[i].localRotation;
			Rigidbody body = m_parts[i].GetComponent<Rigidbody>();
			if (body != null)
			{
				body.isKinematic = false;
				body.AddForce((m_parts[i].position - transform.position).normalized * m_explosionForce * force + Vector3.up * m_explosionForce * force, ForceMode.VelocityChange);
			}
		}
	}

	public void UnExplode()
	{
		if (!m_exploded)
		{
			return;
		}
		m_exploded = false;
		for (int i = 0; i < m_parts.Length; i++)
		{
			Rigidbody body = m_parts[i].GetComponent<Rigidbody>();
			if (body != null)
			{
				body.velocity = Vector3.zero;
				body.isKinematic = true;
			}
			m_parts[i].localPosition = m_localPositions[i];
			m_parts[i].localRotation = m_localRotations[i];
		}
	}
}
