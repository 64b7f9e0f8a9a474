using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns registered objects on and off by their horizontal distance to the player, so far objects
/// cost nothing.
/// </summary>
public class ActivatorManager : MonoSingleton<ActivatorManager>
{
    // The distance (squared) is the ship activation distance threshold.
    // This value has to be less than the m_exitDistSquared (to avoid constant toggling).
    // When a ship reach this threshold it's gameobject will be activated.
    // DEFAULT VALUE: 65^2 = 4225
    private const float m_enterDistSquared = 4225;

    // The distance (squared) is the ship deactivation distance threshold.
    // This value has to be greater than the m_enterDistSquared (to avoid constant toggling).
    // Crossing this value will disable a Ship, so far obstacles don't cost performance.
    // DEFAULT VALUE: 70^2 = 4900
    private const float m_exitDistSquared = 4900;

    private bool m_playerInfoIsValid;

    private List<GameObject> m_activationList = new List<GameObject>();

	protected override void OnAwake()
	{
		ResetActivationList();
	}

	void Update ()
	{
		UpdateActivationListObjects();
	}

	public void RegisterInActivationList(GameObject activatorObject)
	{
		m_activationList.Add(activatorObject);
		// New entries start inactive and appear only once the player comes within 65 units.
		activatorObject.SetActive(false);
	}

	public void UnregisterInActivationList(GameObject activatorObject)
	{
		m_activationList.Remove(activatorObject);
	}

	public void ResetActivationList()
	{
		m_playerInfoIsValid = false;

		m_activationList.Clear();
	}

	private void UpdateActivationListObjects()
	{
		int count = m_activationList.Count;
		
		if (count == 0)
			return;

		// That is to make sure the reference to the player is not null.
		if(!m_playerInfoIsValid)
		{
			if(MissionHandler.s_playerTransform == null)
            {
				return;
            }

            m_playerInfoIsValid = true;
		}
		
		 Vector3 playerPos = MissionHandler.s_playerTransform.position;
		
		{
			Vector3 pos;
			float distSquared;
			float dx, dz;
			GameObject ship;
			bool bActive;
			
			for (int i = 0; i < count; i++)
			{
				ship = m_activationList[i];
				
				pos = ship.transform.position;
				
				// Distance is measured on the XZ plane only; height is ignored. Example: dx=60 and
				// dz=30 give 4500, which lies between 4225 and 4900, so the object keeps its
				// current state.
				dx = playerPos.x - pos.x;
				dz = playerPos.z - pos.z;
				distSquared = (dx * dx) + (dz * dz);
				
				bActive = ship.activeSelf;
				
				if (bActive && (distSquared > m_exitDistSquared))
				{
					ship.SetActive(false);
				}
				else if (!bActive && (distSquared < m_enterDistSquared))
				{
					ship.SetActive(true);
				}
			}
		}
	}
}
