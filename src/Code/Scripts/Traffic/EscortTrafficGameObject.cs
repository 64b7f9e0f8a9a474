/*
 * Traffic vehicle that turns on a rescue object when its escort goal is reached. SetInfoId hides
 * that object, then subscribes PlayRescuedFX to the OnReachTarget event of the escort info that
 * TrafficManager holds for the id.
 */
using UnityEngine;

public class EscortTrafficGameObject : TrafficGameObject
{
	#region INSPECTOR PROPERTIES
	[SerializeField] private GameObject m_rescuedObject;
	#endregion
	
	#region PUBLIC METHODS
	public void PlayRescuedFX()
	{
		if( m_rescuedObject != null )
		{
			m_rescuedObject.SetActive( true );
		}
	}
	#endregion

	#region OVERWRITTEN METHODS
	public override void SetInfoId( int id )
	{
		base.SetInfoId( id );
		if( m_rescuedObject != null )
		{
			m_rescuedObject.SetActive( false );
		}
		// The game object need to call this method when we reach the objective
	    ( MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(id) as TrafficManager.EscortVehicleInfo ).OnReachTarget += PlayRescuedFX;
	}
	#endregion
	
}
