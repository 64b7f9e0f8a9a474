/*
 * Detects near misses with NPC traffic. Entering the trigger timestamps the vehicle and a real
 * collision discards that timestamp. Leaving the trigger within 0.5 seconds of entry, while the
 * car's speed is above 15, reduces the respect penalty at the car's position. Awake also attaches
 * the near-miss panel prefab as a child.
 */
using System.Collections.Generic;
using UnityEngine;

public class NearMiss : MonoBehaviour
{
	private Dictionary<TrafficGameObject, float> m_vehiclesDetected;

	private CarUserControl m_userControl;

	private void Awake()
	{
		m_vehiclesDetected = new Dictionary<TrafficGameObject, float>();
		m_userControl = GetComponent<CarUserControl>();
		var nearMissPanel = Instantiate<GameObject>(MonoSingleton<GameManager>.Instance.m_nearMissPrefab);
		nearMissPanel.transform.SetParent(transform, false);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer != GameConstants.s_LayerNPC)
		{
			return;
		}

		// Dictionary.Add throws if the same vehicle enters again before an exit or a collision has
		// removed it.
		m_vehiclesDetected.Add(other.GetComponent<TrafficGameObject>(), Time.time);
	}

	private void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.layer != GameConstants.s_LayerNPC)
		{
			return;
		}


		TrafficGameObject component = col.gameObject.GetComponent<TrafficGameObject>();
		if (m_vehiclesDetected.ContainsKey(component))
		{
			m_vehiclesDetected.Remove(component);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer != GameConstants.s_LayerNPC)
		{
			return;
		}

		TrafficGameObject component = other.GetComponent<TrafficGameObject>();
		if (m_vehiclesDetected.ContainsKey(component))
		{
			if (m_vehiclesDetected[component] + 0.5f > Time.time && m_userControl.CurrentSpeed > 15f)
			{
				MonoSingleton<PlayerStatsManager>.Instance.ReducePenaltyRespect(transform.position, RespectTypeEarn.NearMiss);
			}

			m_vehiclesDetected.Remove(component);
		}
	}
}
