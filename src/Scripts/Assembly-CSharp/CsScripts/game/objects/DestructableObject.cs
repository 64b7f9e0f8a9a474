/*
 * Turns a static obstacle into its broken form on its first trigger contact with the player or a
 * traffic layer. Awake hands the object to ActivatorManager, which keeps it inactive until the
 * player is near. A hit removes it from that list, swaps the mesh for debris, spawns a pooled
 * effect and applies player penalties. It also disables the collider, so later contacts are
 * ignored.
 */
using PoolSystem;
using UnityEngine;

public class DestructableObject : MonoBehaviour
{
	[SerializeField] private GameObject	m_meshObject;
	[SerializeField] private GameObject	m_DebrisObject;
	[SerializeField] private GameObject	m_breakableObject;
	[SerializeField] private GameObject	m_VFXBreakable;
	[SerializeField] private GameObject	m_VFXPosition;
    [SerializeField] [Tooltip("Respect lost when hit by the player")]
    private float m_respectLoss;
    [SerializeField] [Tooltip("Damage done to the player")]
    private int m_playerDamage;
    [SerializeField] private bool m_destroyObjectAfterHit;
    [SerializeField] [Range(0.0f, 60.0f)] private float m_destroyObjectTime;

	[SerializeField] private float	m_destroyAfter = 5.0f;
	private bool				m_collided = false;

	// Factor to slowdown the player, between 0 (full stop) and 1 (no slowdown)
    [SerializeField, Tooltip("Factor to slowdown the player, between 0 (full stop) and 1 (no slowdown)"), Range(0.0f, 1.0f)]
    private float m_slowdownFactor = 1.0f;

	
	void Awake()
	{
		MonoSingleton<ActivatorManager>.Instance.RegisterInActivationList(gameObject);
	}

	private void OnTriggerEnter(Collider other)
	{
		CheckCollision(other);
	}

	void CheckCollision(Collider other)
	{
		// Together with the collider being disabled below, this makes the breaking steps run at
		// most once per object.
		if(m_collided)
		{
			return;
		}

		int otherLayer = other.gameObject.layer;
		
		if(otherLayer == GameConstants.s_LayerPlayer)
		{			
			MonoSingleton<MissionHandler>.Instance.m_damageObjectsCounter++;
		}

		if(otherLayer == GameConstants.s_LayerPlayer || 
           otherLayer == GameConstants.s_LayerMoveToGoalElement || 
           otherLayer == GameConstants.s_LayerNPCAI ||
           otherLayer == GameConstants.s_LayerNPC ||
		   otherLayer == GameConstants.s_LayerParkedNPC)
		{
			// Unregistering first stops ActivatorManager from deactivating the debris when the
			// player drives away.
			MonoSingleton<ActivatorManager>.Instance.UnregisterInActivationList(gameObject);

			m_collided = true;

			if(m_meshObject != null)
			{
				m_meshObject.SetActive(false);
			}
			
			if(m_DebrisObject != null)
			{
				m_DebrisObject.SetActive(true);
			}
			
			if(m_VFXBreakable != null)
			{
				GameObject vfx = MonoSingleton<PoolManager>.Instance.GetInstance(m_VFXBreakable);
				vfx.transform.position = m_VFXPosition != null ? m_VFXPosition.transform.position : transform.position;
				// Released 0.2 s before m_destroyAfter; with the default of 5, the effect returns
				// to the pool at 4.8 s.
				vfx.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_destroyAfter - 0.2f, false);
			}

			if(otherLayer == GameConstants.s_LayerPlayer)
			{
                MonoSingleton<PlayerStatsManager>.Instance.AddPenaltyRespect(m_respectLoss, transform.position);
                MonoSingleton<TrafficManager>.Instance.PlayerHitObstacle(m_slowdownFactor, m_playerDamage);
			}

			if(m_breakableObject != null)
			{
				bool destroyIt = true;

				m_breakableObject.SetActive(true);

				if(gameObject.layer == GameConstants.s_LayerParkedNPC)
				{					
					if(otherLayer == GameConstants.s_LayerPlayer)
					{
						Rigidbody rb = m_breakableObject.GetComponent<Rigidbody>();
						
						if(rb != null)
						{
							float impactForce = 15000; 
							// Pushes the broken part away from the player, along the direction
							// from player to this object, with an impulse of 15000.
							Vector3 force = (transform.position - MissionHandler.s_playerTransform.position).normalized;
							rb.AddForce(force * impactForce, ForceMode.Impulse);
						}
					}

					// Parked cars struck by the player or by another parked car keep their broken
					// part; every other case destroys it after m_destroyAfter seconds.
					if(otherLayer == GameConstants.s_LayerPlayer || otherLayer == GameConstants.s_LayerParkedNPC)
					{
						destroyIt = false;
					}
				}

				if(destroyIt)
				{
					Destroy(m_breakableObject, m_destroyAfter);
				}
			}
			
			GetComponent<Collider>().enabled = false;

			if(m_destroyObjectAfterHit)
            {
				Destroy(gameObject, m_destroyObjectTime);
            }
		}
	}
}
