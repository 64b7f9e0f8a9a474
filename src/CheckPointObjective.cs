/*
 * Runs a waypoint objective. Checkpoints are spawned from the configured handles in order, but
 * only one is active at a time; triggering it hides it and reveals the next. Each suspect spawner
 * entry also contributes one randomly chosen prefab and placement. SelectConfig picks these once,
 * on whichever of GetAllVehicles or OnActivateObjective runs first. The suspects are spawned
 * through the traffic manager, and their ids are kept for DeactivateObjectiveVehicles. The subtype
 * is worked out lazily from sibling PlayerBonus time bonuses and decides the popup texts and
 * whether a HUD arrow tracks the current checkpoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckPointObjective : TrackableMissionObjective {

	[SerializeField] CheckPoint m_prefabCheckPoint;
	public HandleCoordinates[] m_checkPointConfig;

	private GameObject prefab;

	private int m_checkPointsToSucceed;
	private int m_cPointTriggered;

	/// <summary>
	/// Both fields hold the position of the currently active checkpoint. GetNearestTarget returns
	/// one; the HUD arrow and the helicopter path use the other.
	/// </summary>
	private Vector3 m_retCheckPointPos;
	private Vector3 m_currentTriggerPosition;

	List<GameObject> m_cPointList = new List<GameObject>();

	/// <summary>
	/// Starts at eIntimidate, which GetObjectiveSubType treats as not yet resolved. After the first
	/// call the value is cached as eTimeAttack or eNone.
	/// </summary>
	private EMissionSubType m_subtype = EMissionSubType.eIntimidate;
    /// <summary>
    /// Traffic manager ids of the suspects spawned by this objective, handed back in
    /// DeactivateObjectiveVehicles.
    /// </summary>
    List<int> m_objectiveSpecialVehicles = new List<int>();

    public SuspectSpawnerInfo[] m_suspectSpawnerList;
    private int m_indexSuspectConfigSpawn;
    private int m_indexPrefabSpawn;
    /// <summary>
    /// One entry per spawner, each holding single-element arrays with the chosen prefab and
    /// placement. It stays null until SelectConfig runs.
    /// </summary>
    private SuspectSpawnerInfo[] m_suspectSpawnerRandom;

    [Serializable]
    public struct StructSuspectConfig
    {
        public HandleCoordinates m_suspectCoordinates;
        [Tooltip("2 long blocks are like 300 of radius aprox")]
        public bool m_useHandleRotation;
    }
    [Serializable]
    public struct SuspectSpawnerInfo
    {
        public GameObject[] m_suspectPrefab;
        public Color m_handleColor;
        public StructSuspectConfig[] m_suspectConfig;
    }

    // Use this for initialization
    void Start () {
		m_checkPointsToSucceed = m_checkPointConfig.Length;
	}

	public override EMissionType GetObjectiveType() {
		return EMissionType.eWaypoint;
	}

	public override EMissionSubType GetObjectiveSubType() {
		// Already resolved values return directly, so the child search below runs only until a
		// result is cached.
		if (m_subtype == EMissionSubType.eTimeAttack || m_subtype == EMissionSubType.eNone) {
			return m_subtype;
		}
		// Searches the parent's children, including inactive ones. Example: bonuses with time
		// bonus 0 and 15 give eTimeAttack; no bonuses, or all zero, give eNone.
		PlayerBonus[] bonuses = transform.parent.GetComponentsInChildren<PlayerBonus> (true);
		if (bonuses.Length == 0) {
			m_subtype = EMissionSubType.eNone;
			return m_subtype;
		}
		foreach (PlayerBonus bonus in bonuses) {
			if (bonus.m_timeBonus != 0) {
				m_subtype = EMissionSubType.eTimeAttack;
				return m_subtype;
			} 
		}
		m_subtype = EMissionSubType.eNone;
		return m_subtype;
	}

	public override void ShowObjectiveDescription(){
		MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_checkPointConfig.Length, 0);

		EMissionSubType subtype = GetObjectiveSubType ();

		string titleKey = subtype == EMissionSubType.eTimeAttack ? "OBJ8_Titl" : "OBJ4_Titl";
		string descriptionKey = subtype == EMissionSubType.eTimeAttack ? "OBJ8_Desc" : "OBJ4_Desc";
		MonoSingleton<MissionObjectiveStartPopUp> .Instance.ShowObjectivePopup (titleKey, descriptionKey, EMissionType.eWaypoint, GetObjectiveSubType());
	}

    public void SelectConfig()
    {
        // The array is rebuilt on every call, which would reroll the choices, so both callers
        // check for null before calling.
        m_suspectSpawnerRandom = new SuspectSpawnerInfo[m_suspectSpawnerList.Length];
        for (int i = 0; i < m_suspectSpawnerList.Length; i++)
        {
            m_suspectSpawnerRandom[i].m_suspectPrefab = new GameObject[1];
            m_suspectSpawnerRandom[i].m_suspectConfig = new StructSuspectConfig[1];
            // Integer Random.Range excludes the upper bound, so for three configs the index is 0,
            // 1 or 2.
            m_indexSuspectConfigSpawn = UnityEngine.Random.Range(0, m_suspectSpawnerList[i].m_suspectConfig.Length);
            m_indexPrefabSpawn = UnityEngine.Random.Range(0, m_suspectSpawnerList[i].m_suspectPrefab.Length);
            // A null prefab slot leaves the chosen prefab null, and OnActivateObjective then skips
            // this spawner.
            if(m_suspectSpawnerList[i].m_suspectPrefab[m_indexPrefabSpawn] != null)
            {
                m_suspectSpawnerRandom[i].m_suspectPrefab[0] = m_suspectSpawnerList[i].m_suspectPrefab[m_indexPrefabSpawn];
            }
            m_suspectSpawnerRandom[i].m_suspectConfig[0] = m_suspectSpawnerList[i].m_suspectConfig[m_indexSuspectConfigSpawn];
        }
    }
    public override ArrayList GetAllVehicles()
    {
        // Triggers the one-time random selection early, so the choice is fixed before activation
        // spawns the suspects.
        if (m_suspectSpawnerRandom == null)
        {
            SelectConfig();
        }
        return new ArrayList{EMissionType.eWaypoint};
    }

    public override void OnActivateObjective() {
        if (m_suspectSpawnerRandom == null)
        {
            SelectConfig();
        }
        m_cPointTriggered = 0;
        foreach (SuspectSpawnerInfo suspect in m_suspectSpawnerRandom)
        {
            if (suspect.m_suspectPrefab[0] == null)
            {
                continue;
            }
            Vector3 toSpawnPosition = Vector3.zero;
            toSpawnPosition = suspect.m_suspectConfig[0].m_suspectCoordinates.GetWorldPosition(transform);
            // Reads the behaviour from the prefab's SuspectTrafficGameObject and falls back to
            // default values when that field is null.
            SuspectBehaviourConfig behaviourConfig = suspect.m_suspectPrefab[0].GetComponent<SuspectTrafficGameObject>().m_suspectBehavior;
            if (behaviourConfig == null)
            {
                behaviourConfig = SuspectBehaviourConfig.DefaultValue();
            }
            bool isPseudoScenario = true;

            MonoSingleton<TrafficManager>.Instance.CreateSuspectVehicle(toSpawnPosition, suspect.m_suspectConfig[0].m_suspectCoordinates.GetRotation(), suspect.m_suspectConfig[0].m_useHandleRotation, VehicleType.Suspect,
            behaviourConfig.m_maxSpeed, behaviourConfig.m_startingHealth, behaviourConfig.m_useUTurn, behaviourConfig.m_cooldownUTurn, behaviourConfig.m_useFakeTurn, behaviourConfig.m_cooldownFakeTurn,
                         behaviourConfig.m_usePlayerRamming, behaviourConfig.m_cooldownPlayerRamming, behaviourConfig.m_useReverseMove, behaviourConfig.m_cooldownReverseMove, behaviourConfig.m_useTurboBoost,
                         behaviourConfig.m_cooldownTurboBoost, behaviourConfig.m_turboBoostSpeed, behaviourConfig.m_turboBoostTime, behaviourConfig.m_useShotAtPlayer, behaviourConfig.m_cooldownShotAtPlayer, behaviourConfig.m_useBombAtPlayer,
                         behaviourConfig.m_cooldownBombAtPlayer, behaviourConfig.m_bombDamage, behaviourConfig.m_useShotInTheAir, behaviourConfig.m_cooldownShotInTheAir, behaviourConfig.m_useRunAfterHit, behaviourConfig.m_runAfterHitSpeed,
                         behaviourConfig.m_useWeaving, false, false, 0f, suspect.m_suspectPrefab[0],
                         null,
                         behaviourConfig.m_escapeRadius,
                         null,
                         behaviourConfig.m_intimidateRadius,
                         behaviourConfig.m_intimidateTime, behaviourConfig.m_stopTime,
                         behaviourConfig.m_nearPlayerRadius, false, null, false,
                         isPseudoScenario, behaviourConfig.m_damageToPlayer, behaviourConfig.m_startingHealthPercentage,
						 null,
						 behaviourConfig.m_rankHealthFactor, behaviourConfig.m_rankSpeedFactor, behaviourConfig.m_rankDamageFactor,
						 behaviourConfig.m_rankBombFactor);
            // The id is taken as the vehicle count minus one, meaning the vehicle just created by
            // the call above.
            int id = MonoSingleton<TrafficManager>.Instance.GetNumberOfVehicles() - 1;
            m_objectiveSpecialVehicles.Add(id);
        }

        int cPointIndex = 0;
        // Only the first checkpoint starts active and sets the target position. The rest wait
        // hidden and are revealed one by one in OnCheckPointTriggered.
        foreach (HandleCoordinates handle in m_checkPointConfig) {
			CheckPoint cp = Instantiate<CheckPoint>(m_prefabCheckPoint);
			cp.wasTriggered += OnCheckPointTriggered;
			cp.transform.position = handle.GetWorldPosition(transform);
			cp.transform.rotation = handle.GetRotation();
			if (cPointIndex > 0)
			{
				cp.gameObject.SetActive(false);
			}
			else
			{
				cp.gameObject.SetActive(true);
				m_retCheckPointPos = cp.transform.position;
				m_currentTriggerPosition = m_retCheckPointPos;

			}
			m_cPointList.Add(cp.gameObject);
			cPointIndex++;

		}
		// Time attack runs without a tracking arrow, so the arrow slot is only created, updated
		// and deleted for any other subtype.
		if (GetObjectiveSubType () != EMissionSubType.eTimeAttack) {
			m_indexArrow[0] = MonoSingleton<HUDManager>.Instance.InstanciateArrow (VehicleType.EscortMe);
		}

	}

	public override void OnUpdate() {
		if (GetObjectiveSubType () != EMissionSubType.eTimeAttack) {
			MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator (m_currentTriggerPosition, m_indexArrow[0]);
		}
		if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
		{
			GetPath(MissionHandler.s_playerTransform.position, m_currentTriggerPosition, 0);
		}
	}

	public override Vector3 GetNearestTarget() {
		return m_retCheckPointPos;
	}

	void OnCheckPointTriggered(CheckPoint triggered) {
		triggered.wasTriggered -= OnCheckPointTriggered;
		m_cPointTriggered++;
		MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_checkPointConfig.Length, m_cPointTriggered);
		if(m_cPointTriggered > 0)
		{
			// Checkpoints activate strictly in list order, so the triggered one is at index count
			// minus one. Example with three: the first trigger makes the count 1, hides index 0,
			// reveals index 1 and moves the target there. The third trigger makes the count 3 and
			// completes the objective.
			m_cPointList[m_cPointTriggered-1].SetActive(false);
		}

		if (m_cPointTriggered >= m_checkPointsToSucceed) {
			if (GetObjectiveSubType () != EMissionSubType.eTimeAttack) {
				MonoSingleton<HUDManager>.Instance.DeleteArrow (m_indexArrow[0]);
			}
			OnObjectiveCompleted();
		}
		else
		{
			m_cPointList[m_cPointTriggered].SetActive(true);
			m_retCheckPointPos = m_cPointList[m_cPointTriggered].transform.position;
			m_currentTriggerPosition = m_retCheckPointPos;
		}

	}

	public override void DeactivateObjectiveVehicles(){
        for (int i = 0; i < m_objectiveSpecialVehicles.Count; i++)
        {
            int id = m_objectiveSpecialVehicles[i];
            MonoSingleton<TrafficManager>.Instance.SetVehicleDelayedEnding(id);
        }
        // Clearing the list means a repeated call does not hand the same ids to the traffic
        // manager again.
        m_objectiveSpecialVehicles.Clear();
    }
}
