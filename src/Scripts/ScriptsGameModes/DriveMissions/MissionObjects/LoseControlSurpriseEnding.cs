/*
 * Reacts when a damaged suspect vehicle enters this trigger while the player drives a special-type
 * patrol. OnTriggerEnter applies these filters in turn. ExecuteSurpriseEndingLoseControl then
 * checks that the player is within distanceToaPLayer of the suspect. If so, it passes the
 * m_surpEndingTrigger transform and the suspect's id to TrafficManager.SurpriseEndingDirection.
 */
using UnityEngine;

/// <summary>
/// INFO: This class is used to activate the "surprise ending" effect.
/// When the suspect collide with this trigger, then the driving direction of the traffic vehicles changes.
/// </summary>
public class LoseControlSurpriseEnding : MonoBehaviour
{
    //INFO: Surprise ending
    [Tooltip("Don't change")]
	[SerializeField]
	GameObject m_surpEndingTrigger;
    [Tooltip("")]
    [SerializeField]
    float distanceToaPLayer = 100; 

	void OnDrawGizmos()
	{
		Color gizmoColor = Color.blue;
		gizmoColor.a = 0.5f;
		Gizmos.color = gizmoColor;
		Gizmos.DrawCube(transform.position, transform.localScale);
	}

	void ExecuteSurpriseEndingLoseControl(TrafficGameObject suspect){
		
        // Compares squared lengths to avoid a square root: with the default 100, a suspect 80
        // units away gives 6400 ≤ 10000 and triggers.
        Vector3 distance = MissionHandler.s_playerTransform.position - suspect.transform.position;
		float distToPlayerSqr = distance.sqrMagnitude;
        if (distToPlayerSqr <= distanceToaPLayer * distanceToaPLayer){
            MonoSingleton<TrafficManager>.Instance.SurpriseEndingDirection(m_surpEndingTrigger.transform, suspect.GetInfoId());
        }   
	}

	void OnTriggerEnter(Collider other)
	{
		TrafficGameObject suspect = other.gameObject.GetComponent<TrafficGameObject>();
		if (suspect == null)
			return;
		int id = suspect.GetInfoId ();
		TrafficManager.TrafficVehicleInfo tvi = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id);
		// Health must be above zero and at most the initial health times the below-health
		// fraction, truncated to int: an initial health of 200 and a fraction of 0.5 allow 1 to
		// 100, so 101 is rejected.
		if (tvi.vehicleHealth <= 0 || tvi.vehicleHealth > (int)(tvi.vehicleInitialHealth * 
            MonoSingleton<GameManager>.Instance.m_belowHealthPartsPerUnit))
			return;

		if (tvi.type != VehicleType.Suspect)
			return;

        if (! MonoSingleton<GameManager>.Instance.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition().IsOfType(CardSystem.EVehicleType.eSpecial)){
            return;
        }

        ExecuteSurpriseEndingLoseControl(suspect);
	}
}
