/*
 * Trigger volume that reacts once: the first collider entering spawns a pooled completion effect
 * released after one second, notifies the wasTriggered listener and plays the HUD
 * objective-collected effect.
 */
using UnityEngine;
using PoolSystem;
using System;

public class CheckPoint : MonoBehaviour
{
	public Action<CheckPoint> wasTriggered;

	[SerializeField]
	private GameObject m_checkpointCompleted;

	private bool m_triggered;

	void OnTriggerEnter(Collider collision)
	{
		if (!m_triggered)
		{
			GameObject instance = PoolManager.Instance.GetInstance(m_checkpointCompleted);
			instance.transform.position = gameObject.transform.position;
			instance.SetActive(true);
			instance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(1.0f);

			if (wasTriggered != null)
				wasTriggered(this);			
			// Nothing in this class clears the flag, so later entries do nothing.
			m_triggered = true;
			MonoSingleton<HUDManager>.Instance.PlayObjectiveCollectedVFX();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawCube(transform.position, transform.localScale);
	}
}
