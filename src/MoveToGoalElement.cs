/*
 * Controls a physics object that has to be pushed into its matching goal. Entering a trigger on
 * the goal layer whose GoalElement id equals m_moveToGoalElementId ends its active state, plays a
 * pooled effect, notifies m_reachedGoalAction and reduces the penalty. The object is then disabled
 * at once or after a delay counted down in Update. While still active, player hits push it with an
 * explosion force under a short cooldown, and hard floor landings play a rebound effect.
 */
using System;
using UnityEngine;
using PoolSystem;

public class MoveToGoalElement : MonoBehaviour
{
	public float m_reachedGoalEffectTime = 4f;

	public Action<MoveToGoalElement> m_reachedGoalAction;

	[SerializeField] private GameObject m_reachedGoalEffect;
	public bool m_forceGoalEffectHeight;

	[SerializeField] private GameObject m_deactivateElementEffect;
	public float m_deactivateElementDelay;
	private float m_deactivateElementTimer;
	public float m_deactivateElementEffectTime = 4f;
	public bool m_forceDeactivateEffectHeight;

	/// <summary>
	/// Top of the goal trigger's bounds, saved on arrival so both effects can sit 0.05 above it
	/// when their height is forced.
	/// </summary>
	private float m_goalTriggerTopPos;

	private bool m_elementIsActive;

	private Rigidbody m_rigidbody;
	public int m_moveToGoalElementId;
	public float m_explosionForce;
	public float m_explosionDownDistance;

	public float m_reboundMinSpeed = 2f;
	[SerializeField] private GameObject m_reboundEffect;
	public float m_reboundEffectTime = 4f;

	private float m_hitForceTimer;
	/// <summary>
	/// Cooldown after a player hit: for 0.2 s, further player collisions add no force.
	/// </summary>
	private float m_hitForceTime = 0.2f;

	public bool IsActive
	{
		get { return m_elementIsActive; }
	}

	
	// Use this for initialization
	void Start () {
		m_elementIsActive = true;
		m_hitForceTimer = 0;
		m_rigidbody = GetComponent<Rigidbody>();

	}
	
	// Update is called once per frame
	void Update () {
		if (m_hitForceTimer > 0)
		{
			m_hitForceTimer -= Time.deltaTime;
			if (m_hitForceTimer < 0)
			{
				m_hitForceTimer = 0;
			}
		}
		
		// Zero means no disable is pending. Example: a delay of 1.5 makes DisableElement run on
		// the first frame about 1.5 s after reaching the goal.
		if (m_deactivateElementTimer > 0)
		{
			m_deactivateElementTimer -= Time.deltaTime;
			if (m_deactivateElementTimer <= 0)
			{
				m_deactivateElementTimer = 0;
				DisableElement();
			}
		}
	}

	void DisableElement()
	{
		gameObject.SetActive(false);
		// The effect is still spawned after the object is deactivated. It comes from the pool and
		// is released after m_deactivateElementEffectTime.
		if (m_deactivateElementEffect != null)
		{
			GameObject instance = PoolManager.Instance.GetInstance(m_deactivateElementEffect);
			instance.SetActive(true);
			Vector3 position = gameObject.transform.position;
			if (m_forceDeactivateEffectHeight)
			{
				position.y = m_goalTriggerTopPos + 0.05f;
			}
			instance.transform.position = position;
			instance.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_deactivateElementEffectTime);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!m_elementIsActive)
			return;
			
		if (other.gameObject.layer == GameConstants.s_LayerGoalElement) {
			GoalElement goal = other.gameObject.GetComponent<GoalElement> ();
			if (goal != null && goal.m_goalElementId == m_moveToGoalElementId) {
				m_goalTriggerTopPos = other.bounds.max.y;
				// Clearing the flag first makes every later trigger and collision return early, so
				// the goal is only counted once.
				m_elementIsActive = false;

				if (m_reachedGoalEffect != null) {
					GameObject instance = PoolManager.Instance.GetInstance (m_reachedGoalEffect);
					instance.SetActive (true);
					Vector3 position = gameObject.transform.position;
					if (m_forceGoalEffectHeight) {
						position.y = m_goalTriggerTopPos + 0.05f;
					}
					instance.transform.position = position;

					instance.GetComponent<PoolInstanceListener> ().ReleaseAfterTime (m_reachedGoalEffectTime);
				}

				// notify
				if (m_reachedGoalAction != null)
					m_reachedGoalAction (this);

				if (m_deactivateElementDelay > 0)
				{
					m_deactivateElementTimer = m_deactivateElementDelay;
				}
				else
				{
					DisableElement ();
				}
				
				//Reduces Penalty bar on reaching goal element
				MonoSingleton<PlayerStatsManager> .Instance.ReducePenaltyRespect (transform.position, RespectTypeEarn.MoveToGoal);
			}
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (!m_elementIsActive)
			return;
		
		if (collision.gameObject.layer == GameConstants.s_LayerPlayer) {
			//COLLIDE WITH PLAYER ONLY
			if (m_hitForceTimer > 0) {
				//dont add too frequent hits, to avoid glitches, keep cooldown
				return;
			}
			
			// With a radius of 0, the full force is applied regardless of the distance from the
			// player's position.
			if (m_rigidbody != null && m_explosionForce > 0) {
				//pokes the object with a bit of force!
				m_rigidbody.AddExplosionForce (m_explosionForce, collision.gameObject.transform.position, 0, m_explosionDownDistance, ForceMode.Acceleration);
			}
			
			//add hit cooldown
			m_hitForceTimer = m_hitForceTime;
			return;
		} else if(collision.gameObject.layer == GameConstants.s_LayerFloor ){
			//rebount on floor collisions, if object is thrown down at high speed
			if (Math.Abs (collision.relativeVelocity.y) >= m_reboundMinSpeed) {
				// Only the vertical part of the relative velocity counts. With the default of 2, a
				// landing at 1.5 units per second plays no effect.
				if (m_reboundEffect != null) {
					GameObject instance = PoolManager.Instance.GetInstance (m_reboundEffect);
					instance.SetActive (true);
					Vector3 position = gameObject.transform.position;
					position.y = 0.05f;//to avoid clipping
					instance.transform.position = position;

					instance.GetComponent<PoolInstanceListener> ().ReleaseAfterTime (m_reboundEffectTime);
				}
			}
		}
	}
}
