/*
 * Spawns a pooled effect when the player touches this object, by collision or trigger, then blocks
 * further spawns for m_TimeInterval seconds. m_canStart is the shared gate: StartAnimation closes
 * it, and a coroutine reopens it, or it reopens at once when the interval is zero or negative.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using PoolSystem;
using UnityEngine;

public class PlayVfx : MonoBehaviour
{
	[SerializeField]
	[Tooltip("To use an Offset, set an empty child GameObject to the Prefab")]
	GameObject m_Vfx;
	[SerializeField]
	float m_VfxTime;
	[SerializeField]
	float m_TimeInterval = 2;

	Vector3 m_position;
	bool m_canStart;

	void Start ()
	{
		m_canStart = true;
		m_position = transform.position;
		// The first child's position, if there is one, replaces this object's own as the spawn
		// point; it is captured once at Start.
		if (gameObject.transform.childCount > 0)
		{
			var child = gameObject.transform.GetChild(0);
			m_position = child.position;
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if (m_canStart && other.gameObject.layer == GameConstants.s_LayerPlayer)
		{
			StartAnimation();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_canStart && other.gameObject.layer == GameConstants.s_LayerPlayer)
		{
			StartAnimation();
		}
	}

	void StartAnimation()
	{
		m_canStart = false;
		var instance = PoolManager.Instance.GetInstance(m_Vfx);
		instance.transform.position = m_position;
		instance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_VfxTime);

		if (m_TimeInterval > 0)
			GameManager.Instance.StartCoroutine(ExecuteAfterTime(m_TimeInterval));
		else
			m_canStart = true;
	}

	IEnumerator ExecuteAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
		m_canStart = true;
	}
}
