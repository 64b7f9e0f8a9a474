/*
 * Runs a collection objective. On activation it spawns one checkpoint per configured collectible
 * at that entry's handle position, gives each a HUD arrow, and records the collectible's time
 * bonus and arrow against the spawned object. Each frame the arrows are aimed at the collectible
 * positions. While the helicopter enhancer is active, a path is also requested to the nearest
 * uncollected one. When a collectible fires its trigger event, the handler adds its time, updates
 * the HUD counter, hides it and removes its arrow. The objective completes once the pickup count
 * reaches the configured number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectorObjective : TrackableMissionObjective {

	const string m_popupTitleText = "OBJ5_Titl";
	const string m_popupDescriptionText = "OBJ5_Desc";

	[SerializeField]
	public Collectible [] m_collectibles;

	private int m_colectiblesToSucceed;
	private int m_collectiblesTriggered;

	List<GameObject> m_collectibleList = new List<GameObject> ();

	/// <summary>
	/// Both dictionaries are keyed by the spawned instance. m_prefabToArrow loses an entry when
	/// that collectible is picked up, so its keys are always the collectibles still uncollected.
	/// </summary>
	Dictionary<GameObject,float> m_prefabToTime = new Dictionary<GameObject, float>();
	Dictionary<GameObject, GameObject> m_prefabToArrow = new Dictionary<GameObject, GameObject> ();

	[System.Serializable]
	public struct Collectible
	{
		public CheckPoint m_prefabCollectible;
		public float m_timeToAdd;
		public HandleCoordinates m_collectiblePosition;
	}

	// Use this for initialization
	void Start () {
		// The number of pickups needed equals the number of configured collectibles, so every one
		// must be collected.
		m_colectiblesToSucceed = m_collectibles.Length;
	}

	public override void OnActivateObjective() {
		m_collectiblesTriggered = 0;
		for( int i = 0; i< m_collectibles.Length; i++){
			CheckPoint collec = Instantiate<CheckPoint>(m_collectibles[i].m_prefabCollectible);
			collec.wasTriggered += OnCollectibleTriggered;
			collec.transform.position = m_collectibles[i].m_collectiblePosition.GetWorldPosition(transform);
			collec.transform.rotation = m_collectibles[i].m_collectiblePosition.GetRotation();
			m_collectibleList.Add(collec.gameObject);
			m_prefabToTime.Add(collec.gameObject, m_collectibles[i].m_timeToAdd);
		
			// The arrow handle is stored under the collectible's index i, which OnUpdate reads
			// back for the same entry.
			m_indexArrow.Add(i,MonoSingleton<HUDManager>.Instance.InstanciateArrow (VehicleType.EscortMe)); 
			m_prefabToArrow.Add(collec.gameObject, m_indexArrow[i]);
		}
	}
	
	public override void OnUpdate(){
		for(int i =0;i<m_collectibles.Length; i++){
			MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator (m_collectibles[i].m_collectiblePosition.GetWorldPosition(transform),m_indexArrow[i]);
		}
		if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
		{
			GetPath(MissionHandler.s_playerTransform.position, GetNearestTarget(), 0);
		}
		
	}

	public override EMissionType GetObjectiveType() {
		return EMissionType.eCollect;
	}

	public override void ShowObjectiveDescription(){
		MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_collectibles.Length, 0);
		// show popup notification
		MonoSingleton<MissionObjectiveStartPopUp> .Instance.ShowObjectivePopup(m_popupTitleText, m_popupDescriptionText, EMissionType.eCollect, EMissionSubType.eNone);
	}

	public override System.Collections.ArrayList GetAllVehicles()
	{
		return new ArrayList{EMissionType.eWaypoint};
	}

	public override Vector3 GetNearestTarget() {
		float distance = Mathf.Infinity;
		Vector3 position = Vector3.zero;
		Dictionary<GameObject, GameObject>.KeyCollection Keys = m_prefabToArrow.Keys;
		foreach(GameObject key in Keys)
		{
			// Comparing squared distances gives the same ordering as real distances without a
			// square root. Example: with the player at the origin and pickups at (3,0,4) and
			// (1,0,1), the values are 25 and 2, so (1,0,1) wins. With nothing left uncollected,
			// the result stays Vector3.zero.
			if(distance > (MissionHandler.s_playerTransform.position - key.transform.position).sqrMagnitude)
			{
				distance = (MissionHandler.s_playerTransform.position - key.transform.position).sqrMagnitude;
				position = key.transform.position;
			}
		}
		return position;
	}

	void OnCollectibleTriggered(CheckPoint triggered) {
		// Unsubscribing first means a second firing of the same checkpoint is not counted again.
		triggered.wasTriggered -= OnCollectibleTriggered;
		m_collectiblesTriggered++;
		if (m_prefabToTime.ContainsKey(triggered.gameObject))
		{
			AddTime(m_prefabToTime[triggered.gameObject]);
		}
		MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_collectibles.Length, m_collectiblesTriggered);
		if(m_collectiblesTriggered > 0)
		{
			triggered.gameObject.SetActive(false);
		}
		
		// With three collectibles, the third pickup makes the count 3, which meets the target and
		// completes the objective.
		if (m_collectiblesTriggered >= m_colectiblesToSucceed) {
			OnObjectiveCompleted();
		}

		MonoSingleton<HUDManager>.Instance.DeleteArrow(m_prefabToArrow[triggered.gameObject]);
		m_prefabToArrow.Remove(triggered.gameObject);

	}
}
