/*
 * When a suspect vehicle's collider enters this trigger, plays the spike sound and has
 * TrafficManager halve that suspect's top speed with the given effect prefab. It then returns the
 * parent pooled object after one second. Colliders without SuspectTrafficGameObject are ignored.
 */
using UnityEngine;
using PoolSystem;
using DarkTonic.MasterAudio;
using TimeManagement;

public class TriggerSpike : MonoBehaviour
{
	[SerializeField] private DynamicSoundGroup	m_spikeSfx;
	[SerializeField] private GameObject			m_VfxPrefab;


	private void OnTriggerEnter(Collider other)
	{
		SuspectTrafficGameObject suspect = other.GetComponent<SuspectTrafficGameObject>();
		
		if(suspect == null)
		{
			return;
		}
		
		int suspectId = suspect.GetInfoId();
			
		MasterAudio.PlaySound(m_spikeSfx.name);

        MonoSingleton<TrafficManager>.Instance.SetTopSpeedToHalfToSuspect(suspectId, m_VfxPrefab);
		
		// The parent must carry a PoolInstanceListener.
		base.transform.parent.GetComponent<PoolInstanceListener>().ReleaseAfterTime(1, false);
	}
}
