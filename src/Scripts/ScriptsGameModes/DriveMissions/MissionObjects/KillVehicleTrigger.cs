/*
 * Handles two kinds of vehicle entering a trigger. The player's vehicle gets optional visual and
 * sound effects and is recorded through PlayerStatsManager under its selected patrol's name. It is
 * also reported to TrafficManager, and the main camera is sent to a slowed secondary target at the
 * contact point. A vehicle on the dead-suspect layer, which LoseCarControl assigns, spawns the
 * effect and is reported defeated while its health is above zero.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class KillVehicleTrigger : MonoBehaviour
{
	[SerializeField]
	GameObject m_VFXPrefab;

	[SerializeField]
	string m_SFXName;

	void OnTriggerEnter(Collider other)
	{
		// INFO: targeted suspect kill trigger
		if (other.gameObject.layer == GameConstants.s_LayerPlayer)
		{
			if (m_VFXPrefab != null)
			{
				// Instantiated directly rather than taken from the pool.
				GameObject vfx = GameObject.Instantiate(m_VFXPrefab);
				vfx.transform.position = other.transform.position;
			}
			if (!string.IsNullOrEmpty(m_SFXName))
				MasterAudio.PlaySound3DAndForget(m_SFXName);

			MonoSingleton<PlayerStatsManager>.Instance.AddCarToRiverList(MonoSingleton<GameManager>.Instance.GetSelectedPatrol().GetName());
			MonoSingleton<TrafficManager>.Instance.PlayerHitKillTrigger();

			float slowDownFactor  = 0.3f;
			float slowDownDuration = 2.0f;
			float slowDownChangeRate = 0.4f;
			SmoothFollowcam smoothFollowcam = Camera.main.GetComponent<SmoothFollowcam>();
			smoothFollowcam.ActivateSecondaryTarget(slowDownFactor , slowDownDuration , slowDownChangeRate , other.transform.position);
		}
		else if (other.gameObject.layer == GameConstants.s_LayerSuspectDead)
		{
			if (m_VFXPrefab != null)
			{
				GameObject vfx = GameObject.Instantiate(m_VFXPrefab);
				vfx.transform.position = other.transform.position;
			}

			// Looked up on the collider's own object, so a collider on a child without
			// TrafficGameObject ends the handling here.
			TrafficGameObject suspect = other.gameObject.GetComponent<TrafficGameObject>();
			if (suspect == null)
				return;
			int id = suspect.GetInfoId ();
			TrafficManager.TrafficVehicleInfo tvi = MonoSingleton<TrafficManager> .Instance.GetVehicleInfo (id);
			if (tvi.vehicleHealth <= 0) 
				return;
			MonoSingleton<TrafficManager> .Instance.VehicleDefeated (id , true);
		}
	}
}
