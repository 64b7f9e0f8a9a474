/*
 * Runs one driving mission in a Unity scene: it picks an objective group from the player's rank,
 * places the player car, sets up traffic and random road blocks from the district crime rate, and
 * steps through the group's objectives in order. Start copies the chosen group's objectives,
 * builds the vehicle-stat setter map and caches the player's components, then Init uses all of
 * them to spawn the player, apply vehicle stats, activate the first objective and release input
 * after a short delay. Objective events drive GoToNextObjective, which either moves to the next
 * objective or completes the mission. Success and failure both go through MissionEnded, which only
 * raises flags; Update then waits for popups and the tally delay before FinishMission raises the
 * static events and reports to player stats.
 */
using UnityEngine;

public class MissionHandler : MonoSingleton<MissionHandler>
{	
	/// <summary>
	/// One selectable set of objectives with its own spawn points; ChooseGroup picks one group by
	/// player rank, and every lookup goes through GroupSelected.
	/// </summary>
	[System.Serializable]
	public struct ObjectivesGroups
	{
		public string name;
		/// <summary>
		/// Run in array order: element 0 is the main objective and the first one activated.
		/// </summary>
		public MissionObjective[] m_objectivesList2;
		/// <summary>
		/// Init places the player at one of these, chosen uniformly at random, so each group needs
		/// at least one entry.
		/// </summary>
		public HandleCoordinates[] m_playerSpawnPos2;
	}

    #region Constants
    /// <summary>
    /// Seconds that player input stays blocked after Init, counted by the Unblock coroutine.
    /// </summary>
    private const float c_startMissionDelay = 2.5f;
    #endregion

    #region Export
    /// <summary>
    /// Respect earned per whole second left on a completed objective; at the default of 0 no time
    /// bonus is ever granted.
    /// </summary>
    [Export("TimeBonusMultiplier")]
    public static float s_timeBonusMultiplier = 0;
    #endregion

    #region Global vars
    // Player transform reference
    public static Transform s_playerTransform;

    // Actions
    public static System.Action OnMissionCompleted;
	/// <summary>
	/// Both events are invoked from FinishMission, once the tally delay has passed, not at the
	/// moment the mission ends.
	/// </summary>
	public static System.Action OnMissionFailed;
    #endregion

    #region Mission objectives
    [SerializeField] public ObjectivesGroups[] m_objectivesGroups;
    /// <summary>
    /// Runtime copy of the selected group's objective list, filled in Start;
    /// m_currentObjectiveIndex indexes into it and every objective lookup reads it.
    /// </summary>
    private System.Collections.Generic.List<MissionObjective> m_objectivesAvailableList = new System.Collections.Generic.List<MissionObjective>();
	[Tooltip("DEPRECATED!!, DONT USE")]
	public MissionObject[] m_objectsList;
    [SerializeField]
    private CrimeRateBlockPrefabConfig m_crimeRateBlockConfig;
	[Tooltip("DEPRECATED, NOT IN USE ANYMORE, JUST TO KEEP DATA")]
    public HandleCoordinates[] m_playerSpawnPos;
    /// <summary>
    /// Index of the active objective; it stays inside the list bounds because GoToNextObjective
    /// steps it back after the last objective.
    /// </summary>
    private int m_currentObjectiveIndex;
    /// <summary>
    /// Guards MissionFailed and MissionCompleted so that only the first end of a running mission
    /// takes effect; RestoreMission sets it again.
    /// </summary>
    private bool m_isMissionRunning;
    #endregion

    #region Optional Mission Zone Corners
    public Bounds[] m_blockTrafficAreaCorners;
    /// <summary>
    /// Only x and z of these corners are used, by GetTrafficSpawningBorders; the defaults give a
    /// square from -100 to 100 on the ground plane.
    /// </summary>
    [HideInInspector] public Vector3 m_spawnTrafficAreaBLCorner = new Vector3(-100, 0, -100);
    [HideInInspector] public Vector3 m_spawnTrafficAreaURCorner = new Vector3(100, 0, 100);

    /// <summary>
    /// Projects the two corners onto the ground plane as (x, z), dropping height, e.g. (-100, 0,
    /// -100) becomes (-100, -100).
    /// </summary>
    public void GetTrafficSpawningBorders(out Vector2 blCorner, out Vector2 urCorner)
    {
        blCorner = new Vector2(m_spawnTrafficAreaBLCorner.x, m_spawnTrafficAreaBLCorner.z);
        urCorner = new Vector2(m_spawnTrafficAreaURCorner.x, m_spawnTrafficAreaURCorner.z);
    }
    #endregion

    #region Traffic
    [SerializeField]
    private bool m_canUseSpecialPaths = true;
    [SerializeField]
    private bool m_useTrafficVehiclesHint;
    [SerializeField]
    private int m_numberOfTrafficVehiclesHint;
    [SerializeField]
    private bool m_forceCheckBlockedExits;
    [SerializeField]
    private bool m_forceNoBlockExpansion;
    [SerializeField]
    private bool m_forceNoRandomBlocks;
    #endregion Traffic

    #region Dojo
    [SerializeField]
    private int m_numberOfHealthObjects;
	[SerializeField]
	private bool m_intimidateTrainingMission;
	public bool IntimidateTraining
	{
		get {return m_intimidateTrainingMission;}
	}

	[SerializeField]
	DialogPopupType m_intimidateTrainingPopup;
	public DialogPopupType IntimidateTrainingPopup
	{
		get {return m_intimidateTrainingPopup;}
	}
    [SerializeField]
    private float m_healthObjectsDistance = 200;
    #endregion


    #region LastPosition Handling
    /// <summary>
    /// Set in GoToNextObjective from the finished objective's nearest target, so it stays at its
    /// default until the first objective completes.
    /// </summary>
    private Vector3 m_lastPosition;
	public Vector3 LastPosition
	{
		get{ return m_lastPosition;}
	}
    #endregion

    /// <summary>
    /// These three come from the player object in Start and must be in place before Init, which
    /// uses them at once.
    /// </summary>
    private CarController m_carController;
    private CarUserControl m_carUserControl;
    private HealthController m_healthController;
    /// <summary>
    /// Vehicle instance of the selected patrol; its health is read when Init runs and written back
    /// by UpdateVehicleInstanceHealth.
    /// </summary>
    private CardSystem.VehicleInstance m_vehicleIns;

    /// <summary>
    /// Maps each vehicle stat to its setter; Init calls these by casting each index of the
    /// definition's stat array to the enum.
    /// </summary>
    private System.Collections.Generic.Dictionary<CardSystem.EVehicleStat, System.Action<float>> m_upgradeVehicleType2Action;

    /// <summary>
    /// Escort car pre-spawned for the next objective, frozen until RestoreCarsData;
    /// PreSpawnVehicles deactivates it and clears this reference.
    /// </summary>
    private GameObject m_carEscortMission = null;
    /// <summary>
    /// Suspect GameObjects pre-spawned for the next objective, held as plain objects and cast back
    /// to GameObject wherever they are read.
    /// </summary>
    private System.Collections.ArrayList m_listOfSuspects = new System.Collections.ArrayList();

    /// <summary>
    /// Grows by scaled delta time in Update, so pause and slow motion slow it down.
    /// </summary>
    public float GameplayTime
    {
        get;
        private set;
    }

    /// <summary>
    /// realtimeSinceStartup when the mission ended; Update measures the tally delay from it.
    /// </summary>
    private float m_timeCounter = 0;
    
    /// <summary>
    /// Set by MissionEnded and cleared by Update once FinishMission has run or by RestoreMission;
    /// while true Update counts down to the tally.
    /// </summary>
    private bool m_finishedMission;
	public bool FinishedMission
	{
		get { return m_finishedMission;}
	}
	
    /// <summary>
    /// Success flag read by Update; MissionEnded sets it true and MissionFailed sets it false right
    /// after, so failure wins only through that order.
    /// </summary>
    private bool m_missionStatus;

    [System.NonSerialized]
    public int m_groupSelected;

	public EFinishStatus FinishStatus{ get; set; }

    public bool m_missionRewardCollected;

    public int m_surpriseEndingAmount = 0;
    public float m_damageObjectsCounter = 0.0f;

    #region Mission Stats

    /// <summary>
    /// Adds the amount as soft currency straight to player stats; it does not change
    /// m_missionRewardCollected.
    /// </summary>
    public void AddMissionRewardCollected( int amount )
	{
		MonoSingleton<PlayerStatsManager>.Instance.AddCurrencyAmount(EResourceType.eSoftCurrency, amount);
	}
    #endregion

    #region Get current mission type
    /// <summary>
    /// Type and subtype both come from the main objective, which is element 0 of the selected
    /// group, not from the active objective.
    /// </summary>
    public EMissionType GetMissionType()
    {
        return GetMainMissionObjective().GetObjectiveType();
    }
    
    public EMissionSubType GetMissionSubType()
    {
        return GetMainMissionObjective().GetObjectiveSubType();
    }

    public MissionObjective GetMainMissionObjective()
    {
        // Recomputes the group from the current rank through GroupSelected rather than reading the
        // list copied in Start.
        MissionObjective mainObjective = m_objectivesGroups[GroupSelected()].m_objectivesList2[0];
        return mainObjective;
    }

    public bool IsTrainingMissionType()
    {
        return GetMissionType() == EMissionType.eTraining;
    }
    #endregion

    private static int GetRandomIndex(int maxRange)
    {
        // Random.Range with integers excludes the upper bound, so results run from 0 to maxRange -
        // 1; a maxRange of 3 yields 0, 1 or 2.
        return Random.Range(0, maxRange);
    }

    // Use this for initialization
    void Start()
    {
		// Starts every mission as a win; nothing here changes it afterwards.
		FinishStatus = EFinishStatus.eWin;
        GameplayTime = 0;

        m_surpriseEndingAmount = 0;
        // The available list is filled from the group chosen at this moment; later objective
        // lookups all read this copy.
        foreach (MissionObjective objective in m_objectivesGroups[GroupSelected()].m_objectivesList2)
        {
            m_objectivesAvailableList.Add(objective);
        }
    
        // Init needs this object, so a scene without an object tagged Player cannot start a
        // mission.
        GameObject player = GameObject.FindWithTag("Player");

        // Each enhancer that is active when the mission starts uses up one item from stock; the
        // traffic light hack also stops traffic right away.
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive( EEnhancerItemId.PuPreCleanUpCrew))
		{
			MonoSingleton<EnhancerItemStock>.Instance.ConsumeOne( EEnhancerItemId.PuPreCleanUpCrew);
        }
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
        {
			MonoSingleton<EnhancerItemStock>.Instance.ConsumeOne( EEnhancerItemId.PuInCallHelicopter);
        }
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallTrafficLightHack))
        {
			MonoSingleton<EnhancerItemStock>.Instance.ConsumeOne( EEnhancerItemId.PuInCallTrafficLightHack);
            MonoSingleton<TrafficManager>.Instance.StopTraffic(true);
        }

		DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();

        #region Mission Started Event
        // The start event for analytics is skipped for FTUE missions; the passive power-up event
        // below is sent for all missions.
        if (!config.IsFTUEMission())
        {
			CardSystem.Patrol patrol = MonoSingleton<GameManager>.Instance.GetSelectedPatrol();
            MonoSingleton<SwrveEventsManager>.Instance.MissionStartEvent(config, patrol.GetDefinition() as CardSystem.PatrolCardDef);
        }
        #endregion

        MonoSingleton<SwrveEventsManager>.Instance.PassivePowerUpEvent(config);

        // Must be built before Init, which applies the vehicle definition's default stats through
        // this map.
        m_upgradeVehicleType2Action = new System.Collections.Generic.Dictionary<CardSystem.EVehicleStat, System.Action<float>>();
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eTopSpeed] = ChangeTopSpeed;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eDamage] = ChangeDamage;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eAccel] = ChangeAceleration;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eHealth] = ChangeHealth;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eHandling] = ChangeHandling;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eMass] = ChangeMass;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eTorque] = ChangeTorque;
        m_upgradeVehicleType2Action[CardSystem.EVehicleStat.eSteerHelper] = ChangeSteerHelper;

        // The car components are taken from the player object; Init and the stat setters reach the
        // car only through these fields.
        m_carController = player.GetComponent<CarController>();
        m_carUserControl = player.GetComponent<CarUserControl>();
        m_healthController = player.GetComponent<HealthController>();

        Init(player);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // Update also acts as the second half of ending a mission: MissionEnded only sets flags,
        // and the real finish happens here.
        GameplayTime += Time.deltaTime;

        // The finish waits while any dialog popup is open; during that wait end-of-mission input
        // is set on the HUD control.
        if (m_finishedMission && !MonoSingleton<DialogPopupManager>.Instance.IsPopupShown())
        {
			MonoSingleton<HUDManager>.Instance.GetUserControl().SetInputEndMission(true);
            
            // Real time is used so the slow motion turned on in MissionEnded does not stretch the
            // wait; e.g. ended at 100.0 s with a delay of 3 s, the tally runs once
            // realtimeSinceStartup reaches 103.0.
            if (Time.realtimeSinceStartup - m_timeCounter >= MonoSingleton<GameManager>.Instance.DelayBeforeShowingTally)
            {
                MonoSingleton<PauseManager>.Instance.SetSlowMotion(false);
                // Flags are cleared after FinishMission so the finish runs a single time per ended
                // mission.
                FinishMission(m_missionStatus);
                m_timeCounter = 0;
                m_finishedMission = false;
            }
        }
    } // END OF UPDATE

    /// <summary>
    /// Restores the mission.
    /// </summary>
    public void RestoreMission()
    {		
		// Reverses what MissionEnded set up: unpauses, hides the failed tally, returns input,
		// marks the mission running and removes invincibility, so Update no longer finishes it.
		MonoSingleton<PauseManager>.Instance.SetPauseStatus(false);

        MonoSingleton<HUDManager>.Instance.HideMissionFailedTally();
		MonoSingleton<HUDManager>.Instance.GetUserControl().SetInputEndMission(false);
        m_isMissionRunning = true;
        m_finishedMission = false;
        m_carController.m_healthController.SetInvincible(false);
    }

    /// <summary>
    /// Gets the player's health.
    /// </summary>
    /// <returns>The player health.</returns>
    public HealthController GetPlayerHealth()
    {
        return m_healthController;
    }

    /// <summary>
    /// Updates the vehicle instance health.
    /// </summary>
    public void UpdateVehicleInstanceHealth()
    {
        // Writes the controller's current health back into the vehicle instance, keeping its
        // maximum; called on every mission end.
        m_vehicleIns.CancelHealing();
        m_vehicleIns.SetMaxCurrentHealth(m_healthController.GetCurrentHealth(), m_vehicleIns.GetMaxHealth());
    }

    /// <summary>
    /// Gets the mission objectives.
    /// </summary>
    /// <returns>The mission objectives.</returns>
    public MissionObjective[] GetMissionObjectives()
    {
        // Returns a new array, so changing it does not alter the list the mission steps through.
        return m_objectivesAvailableList.ToArray();
    }
    
    #region Change player Vehicle Stats
    /// <summary>
	/// Changes the top speed.
	/// </summary>
	/// <param name="fractionTopSpeed">Top speed.</param>
	public void ChangeTopSpeed(float fractionTopSpeed)
	{
		// Each setter below receives one value from the vehicle definition during Init; the range
		// rules, if any, are set per stat.
		m_carController.SetMaxSpeed(fractionTopSpeed);
	}

	/// <summary>
	/// Changes the aceleration.
	/// </summary>
	/// <param name="newAcceleration">New acceleration.</param>
	public void ChangeAceleration(float newAcceleration)
	{
		// Clamped to [-1, 1], so a stored 1.5 is applied as 1.0.
		m_carUserControl.SetAccelerationUpgrade(Mathf.Clamp(newAcceleration, -1.0f, 1.0f) );
	}

	/// <summary>
	/// Changes the health.
	/// </summary>
	/// <param name="newHealth">New health.</param>
	public void ChangeHealth(float newHealth)
	{
		// The value is truncated toward zero, e.g. 149.9 becomes a maximum health of 149.
		m_healthController.SetMaxHealth((int)newHealth);
	}

	public void ChangeDamage(float newDamage)
	{
		// Truncated to an int like health.
		m_carController.m_rammingController.SetBaseDamage((int)newDamage);
	}
    public void ChangeHandling(float newHandling)
    {
        // Clamped to [0, 1], so negative handling becomes 0.
        m_carUserControl.SetHandlingUpgrade(Mathf.Clamp01(newHandling));
    }
    public void ChangeMass(float newMass)
    {
        (m_carController.GetComponent<Rigidbody>()).mass = newMass;
    }
    public void ChangeTorque(float newTorque)
    {
        m_carController.SetTorque(newTorque);
    }
    public void ChangeSteerHelper(float newSteerHelper)
    {
        m_carController.SetSteerHelper(newSteerHelper);
    }
	#endregion

    /// <summary>
    /// Award the player based on how much time was left on the objective and his skill level
    /// </summary>
    private void EarnBonusRespect()
    {
        // TimeLeft is floored to whole seconds: 12.7 s with a multiplier of 5 gives 12 * 5 = 60
        // respect.
        float finalTime = Mathf.Floor(m_objectivesAvailableList[m_currentObjectiveIndex].TimeLeft);

        float respect = finalTime * s_timeBonusMultiplier;

        BonusConfig bonus = new BonusConfig();
		bonus.BonusPoints = respect;
		bonus.BonusKey = "TimeLeftBonusKey";
        // Only a positive bonus is sent, so zero time left or a zero multiplier sends nothing.
        if(respect>0)
            MonoSingleton<PlayerStatsManager>.Instance.ReducePenaltyRespectOverPlayer(bonus);
    }

    private void Init(GameObject player)
    {
        // One random index picks both the position and the rotation, so they always come from the
        // same spawn entry.
        int rand = GetRandomIndex(m_objectivesGroups[GroupSelected()].m_playerSpawnPos2.Length);
        player.transform.position = m_objectivesGroups[GroupSelected()].m_playerSpawnPos2[rand].GetWorldPosition(this.transform);
        player.transform.rotation = m_objectivesGroups[GroupSelected()].m_playerSpawnPos2[rand].GetRotation();
        s_playerTransform = player.transform;

        // The camera is aligned with the car and the follow camera is pointed at it before traffic
        // setup, which needs the player position.
        Camera.main.transform.rotation = player.transform.rotation;
        
        m_carUserControl.PlayInitSFX();
        m_carUserControl.ResetCarInputAngleY();

        SmoothFollowcam.target = s_playerTransform;
        SmoothFollowcam.InitTargetInfoFlag = true;

        #region Get all mission coordinates
        System.Collections.Generic.List<Vector3> allMissionPositions = new System.Collections.Generic.List<Vector3>();

        // Crimerate Block Settings Validation
        if(m_crimeRateBlockConfig != null)
        {
            // Repairs inverted ranges in place by lowering the minimum to the maximum; this
            // changes the shared config asset for later uses too.
            if(m_crimeRateBlockConfig.m_minSoftBlocks > m_crimeRateBlockConfig.m_maxSoftBlocks)
            {
                m_crimeRateBlockConfig.m_minSoftBlocks = m_crimeRateBlockConfig.m_maxSoftBlocks;
            }
            if(m_crimeRateBlockConfig.m_crimeRateForMinBlocks > m_crimeRateBlockConfig.m_crimeRateForMaxBlocks)
            {
                m_crimeRateBlockConfig.m_crimeRateForMinBlocks = m_crimeRateBlockConfig.m_crimeRateForMaxBlocks;
            }
        }

        // Get Current CrimeRate of the mission and calculate the block number
        int blockNumber = 0;
        // The block count grows with the crime rate between the two thresholds and is clamped
        // outside them.
        float crimeRate = MonoSingleton<PlayerStatsManager>.Instance.GetCrimeRate(MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict());
        if(m_crimeRateBlockConfig != null)
        {
            if(crimeRate < m_crimeRateBlockConfig.m_crimeRateForMinBlocks)
            {
                blockNumber = m_crimeRateBlockConfig.m_minSoftBlocks;
            }
            else if(crimeRate > m_crimeRateBlockConfig.m_crimeRateForMaxBlocks)
            {
                blockNumber = m_crimeRateBlockConfig.m_maxSoftBlocks;
            }
            else
            {
                // Linear share of the range, e.g. thresholds 20 and 60 with crime rate 40 give
                // 0.5.
                float crimeRateFraction = (crimeRate - m_crimeRateBlockConfig.m_crimeRateForMinBlocks) / 
                    (m_crimeRateBlockConfig.m_crimeRateForMaxBlocks - m_crimeRateBlockConfig.m_crimeRateForMinBlocks);
                // The cast truncates: with 2 to 10 soft blocks and a fraction of 0.5 this gives 6,
                // and 0.6 gives 6.8, which becomes 6.
                blockNumber = (int)Mathf.Lerp(m_crimeRateBlockConfig.m_minSoftBlocks, m_crimeRateBlockConfig.m_maxSoftBlocks, crimeRateFraction);
            }
        }

        // These calls run before the objective loop, so a training objective further down can
        // still override the vehicle hint with 0.
        if( m_useTrafficVehiclesHint )
        {
            MonoSingleton<TrafficManager>.Instance.SetVehiclesNumberHint( m_numberOfTrafficVehiclesHint );
        }

        if( m_forceCheckBlockedExits )
        {
            MonoSingleton<TrafficManager>.Instance.ForceCheckBlockedExits();
        }

        MonoSingleton<TrafficManager>.Instance.SetCanUseSpecialPaths( m_canUseSpecialPaths);

        if( m_forceNoBlockExpansion )
        {
            MonoSingleton<TrafficManager>.Instance.ForceNoBlockExpansion();
        }

        // Add all available objective positions
        foreach (MissionObjective objective in m_objectivesAvailableList)
        {
            // Collects world positions of every spawn point the objectives will use, plus the
            // player's, and hands them to the random block generator with the count.
            EMissionType missionType = objective.GetObjectiveType();

            switch (missionType)
            {
                case EMissionType.ePursuit:
                    PursuitObjective pursuitObjective = objective as PursuitObjective;
                    Transform suspTrans = pursuitObjective.transform;
                    // Objectives that reuse the previous position add no suspect spawns of their
                    // own.
                    if( !objective.UsePreviousPosition )
                    {
                        // Add suspects positions
                        for (int v = 0, vc = pursuitObjective.m_suspectSpawnerList.Length; v < vc; v++)
                        {
                            for (int z = 0, zc = pursuitObjective.m_suspectSpawnerList[v].m_suspectConfig.Length; z < zc; z++)
                            {
                                Vector3 susPos = pursuitObjective.m_suspectSpawnerList[v].m_suspectConfig[z].m_suspectCoordinates.GetWorldPosition(suspTrans);
                                allMissionPositions.Add(susPos);
                            }
                        }
                    }
                    break;
                case EMissionType.eWaypoint:
                    CheckPointObjective checkPointObjective = objective as CheckPointObjective;
                    Transform waypointsTrans = checkPointObjective.transform;
                    // Add waypoints
                    for (int x = 0, xc = checkPointObjective.m_checkPointConfig.Length; x < xc; x++)
                    {
                        Vector3 waypointPos = checkPointObjective.m_checkPointConfig[x].GetWorldPosition(waypointsTrans);
                        allMissionPositions.Add(waypointPos);
                    }
                    break;
                case EMissionType.eEscort:
                    EscortObjective escort = objective as EscortObjective;
                    Transform escortTrans = escort.transform;
                    if( !objective.UsePreviousPosition )
                    {
                        // Add escort car position
                        for (int c = 0, cc = escort.m_EscortPosition.Length; c < cc; c++)
                        {
                            Vector3 escortPos = escort.m_EscortPosition[c].GetWorldPosition(escortTrans);
                            allMissionPositions.Add(escortPos);
                        }
                    }
                    // Add target car position
                    Vector3 targetPos = escort.m_TargetPosition.GetWorldPosition(escortTrans);
                    allMissionPositions.Add(targetPos);

                    // Add attackers position
                    for (int v = 0, vc = escort.m_attackEscort.Length; v < vc; v++)
                    {
                        for (int z = 0, zc = escort.m_attackEscort[v].m_attackerConfig.Length; z < zc; z++)
                        {
                            Vector3 attackerPos = escort.m_attackEscort[v].m_attackerConfig[z].m_attackerPosition.GetWorldPosition(escortTrans);
                            allMissionPositions.Add(attackerPos);
                        }
                    }
                    break;
                case EMissionType.eCollect:

                    CollectorObjective collectorObjective = objective as CollectorObjective;
                    Transform collectTrans = collectorObjective.transform;
                    // Add collectibles position
                    for (int v = 0, vc = collectorObjective.m_collectibles.Length; v < vc; v++)
                    {
                        Vector3 collectiblePos = collectorObjective.m_collectibles[v].m_collectiblePosition.GetWorldPosition(collectTrans);
                        allMissionPositions.Add(collectiblePos);
                    }
                    break;
                case EMissionType.eTraining:
                    // Training turns off random blocks and asks for zero traffic vehicles,
                    // whatever the crime rate or the configured hint.
                    blockNumber = 0;
                    MonoSingleton<TrafficManager>.Instance.SetVehiclesNumberHint(0);
                    break;
                case EMissionType.eMoveToGoal:
                    break;
            }
        }
        allMissionPositions.Add(s_playerTransform.position);

        // No blocks are generated without a block config or when m_forceNoRandomBlocks is set;
        // EndTrafficSystemInit below runs in every case.
        if (m_crimeRateBlockConfig != null && !m_forceNoRandomBlocks)
        {
            MonoSingleton<TrafficManager>.Instance.GenerateRandomBlocks(blockNumber,m_crimeRateBlockConfig.GetBlockInfoPerCrimeRate(),  allMissionPositions);
        }

        MonoSingleton<TrafficManager>.Instance.EndTrafficSystemInit();

        #endregion

        // Every objective under this object is deactivated first, including objectives outside the
        // selected group; ActivateObjective later starts only the current one.
        MissionObjective[] allobjs = transform.GetComponentsInChildren<MissionObjective>();
        for (int i = 0, count = allobjs.Length; i < count; i++)
        {
            allobjs[i].gameObject.SetActive(false);
        }

        // Completion of any objective advances the mission and any failure ends it, so every
        // objective in the list can end the run.
        foreach (MissionObjective objective in m_objectivesAvailableList)
        {
            objective.OnObjectiveCompleted += GoToNextObjective;
            objective.OnObjectiveFailed += MissionFailed;
        }

        m_vehicleIns = MonoSingleton<GameManager>.Instance.GetSelectedPatrol().PatrolVehicleInstance;
        // Apply Vehicle Default Stats
        CardSystem.VehicleDef vehicleDefinition = m_vehicleIns.GetDefinition();
        // The stat array is read by position: index v is cast to EVehicleStat and its setter is
        // looked up, so the array order must follow the enum and each index needs an entry in the
        // map, or the lookup throws.
        for (int v = 0; v < vehicleDefinition.VehicleStats.Length; v++)
        {
            float vStat = vehicleDefinition.VehicleStats[v];
            m_upgradeVehicleType2Action[(CardSystem.EVehicleStat)v](vStat);
        }

        // A stored health of zero or less leaves the controller's own starting health in place.
        if (m_vehicleIns.GetCurrentHealth() > 0)
        {
            m_healthController.SetCurrentHealth((int)m_vehicleIns.GetCurrentHealth());
            m_healthController.ApplyDamage(0);
        }

        m_currentObjectiveIndex = 0;
        m_isMissionRunning = true;
        // Pre-spawns vehicles for objective 1 while objective 0 is starting; input is blocked now
        // and released by Unblock.
        PreSpawnVehicles();
        m_carUserControl.BlockInput = true;
        m_objectivesAvailableList[m_currentObjectiveIndex].ActivateObjective();
        m_missionRewardCollected = false;
        
        #region Is any powerup pre-active?
        DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
        if (!config.IsFTUEMission())
        {
            MonoSingleton<TrafficManager>.Instance.SpawnRewardTrigger();
        }
        #endregion

        MonoSingleton<TrafficManager>.Instance.SpawnMissionHealthPrefabs(m_numberOfHealthObjects, m_healthObjectsDistance, transform);

        #region Set Pause Button Visible
        // FindIndex returns 0 only for the first FTUE mission id, and -1 when the key is absent,
        // so only that first tutorial hides the pause button for good.
        if (GameConstants.s_FTUEMissionsIDs.FindIndex(s => s == config.GetLocKeyBase()) == 0 )
        {
            MonoSingleton<HUDManager>.Instance.HidePauseButtonGameObject();
            MonoSingleton<HUDManager>.Instance.MustKeepPauseButtonHidden = true;
        }
        #endregion

        #region Register Current Objective
        MonoSingleton<HUDManager>.Instance.RegisterCurrentObjective(GetCurrentObjective());
        #endregion

        MonoSingleton<PauseManager>.Instance.SetPauseStatus(false);

        // Started last, so the delay counts from the end of setup.
        StartCoroutine(Unblock(c_startMissionDelay));
    }

    private System.Collections.IEnumerator Unblock(float delay)
    {
        // After the delay input is freed and available power-up popups are offered.
        yield return RealTime.WaitForSeconds(delay);
        m_carUserControl.BlockInput = false;
        MonoSingleton<GameManager>.Instance.TryDisplayPowerUpAvailablePopups();
    }

    /// <summary>
    /// Goes to the next objective.
    /// </summary>
    private void GoToNextObjective()
    {
        // Runs before the index moves, so the bonus uses the time left on the objective just
        // completed.
        EarnBonusRespect();

        // Post-increment: reads the finished objective and leaves the index on the next one.
        MissionObjective previousObjective = m_objectivesAvailableList[m_currentObjectiveIndex++];

        m_lastPosition = previousObjective.GetNearestTarget();

        if (m_currentObjectiveIndex < m_objectivesAvailableList.Count)
        {
            EMissionType currentMissionType = previousObjective.GetObjectiveType();
            EMissionType nextMissionType = m_objectivesAvailableList[m_currentObjectiveIndex].GetObjectiveType();

            // Reusing the previous car needs both the finished and the next objective to be
            // pursuit or escort types.
            bool usePreviousCar = CanObjectiveUsePreviousPos(currentMissionType) && CanObjectiveUsePreviousPos(nextMissionType);

            // Unfreezes the vehicles pre-spawned for the objective about to start, before that
            // objective is activated.
            RestoreCarsData();

            if (m_objectivesAvailableList[m_currentObjectiveIndex].UsePreviousPosition && usePreviousCar)
            {
                // The last vehicle is deactivated only when the next objective wants the previous
                // position and both types allow it.
                previousObjective.DeactivateLastVehicle();
            }
            // deactivate all used vehicles from the previous objective
            previousObjective.DeactivateObjectiveVehicles();
            previousObjective.gameObject.SetActive(false);
            MonoSingleton<TrafficManager>.Instance.ResetGoalTargetInfo();
            m_objectivesAvailableList[m_currentObjectiveIndex].ActivateObjective();
            PreSpawnVehicles();
            
        }
        else
        {
            // Steps back to the last valid index so GetCurrentObjective still works while the
            // completed mission is shown.
            m_currentObjectiveIndex--;
            MissionCompleted();
        }
    }

    private bool CanObjectiveUsePreviousPos(EMissionType missionType)
    {
        return (missionType == EMissionType.ePursuit || missionType == EMissionType.eEscort); 
    }

	public void SkipToObjective(string goName)
	{
		// Jumps straight to the named child's objective without bonus, vehicle restore or
		// pre-spawn; the index becomes its position in the available list.
		GetCurrentObjective().gameObject.SetActive(false);
		MissionObjective objectiveToSkipTo = transform.FindChild(goName).GetComponent<MissionObjective>();
		m_currentObjectiveIndex = m_objectivesAvailableList.IndexOf(objectiveToSkipTo);
		MonoSingleton<TrafficManager>.Instance.ResetGoalTargetInfo();
		GetCurrentObjective().ActivateObjective();
	}

    private void RestoreCarsData()
    {
        // Undoes the freezing done by PreSpawnVehicles: physics on again and the traffic script
        // re-enabled.
        if( m_carEscortMission != null )
        {
            m_carEscortMission.GetComponent<Rigidbody>().isKinematic = false;
            m_carEscortMission.GetComponent<TrafficGameObject>().enabled = true;
        }
        if (m_listOfSuspects.Count > 0)
        {
            foreach (object obj in m_listOfSuspects)
            {
                GameObject suspect = (GameObject)obj;
                suspect.GetComponent<TrafficGameObject>().enabled = true;
                suspect.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }

    /// <summary>
    /// Pres the spawn vehicles. In this case will be only essential vehicles, the rest of the convoy is spawned by scripts
    /// </summary>
    private void PreSpawnVehicles()
    {
        // First deactivates and forgets whatever was pre-spawned last time, so at most one
        // objective's vehicles are held.
        if( m_carEscortMission != null )
        {
            m_carEscortMission.SetActive(false);
            m_carEscortMission = null;
        }

        System.Collections.ArrayList suspectSpawnerArray = new System.Collections.ArrayList();

        if (m_listOfSuspects.Count > 0)
        {
            foreach (object obj in m_listOfSuspects)
            {
                GameObject suspect = (GameObject)obj;
                suspect.SetActive(false);
            }
        }
        m_listOfSuspects.Clear();

        // Pre-spawning looks one objective ahead; after the last objective it stops once the old
        // vehicles are cleared.
        if (m_objectivesAvailableList.Count > m_currentObjectiveIndex + 1)
        {
            suspectSpawnerArray = m_objectivesAvailableList[m_currentObjectiveIndex + 1].GetAllVehicles();
        }
        else
        {
            return;
        }

        // GetAllVehicles returns a list whose element 0 is the objective's mission type;
        // non-vehicle types and objectives reusing the previous position need nothing spawned.
        if (suspectSpawnerArray[0].Equals(EMissionType.eCheck) ||
            suspectSpawnerArray[0].Equals(EMissionType.eWaypoint) ||
            suspectSpawnerArray[0].Equals(EMissionType.eCollect) ||
            suspectSpawnerArray[0].Equals(EMissionType.eTreasureHunt) ||
            suspectSpawnerArray[0].Equals(EMissionType.eTraining) ||
            suspectSpawnerArray[0].Equals(EMissionType.eMoveToGoal) ||
            m_objectivesAvailableList[m_currentObjectiveIndex + 1].UsePreviousPosition )
        {
            return;
        }
        
        // For an escort, element 1 is the car prefab and element 2 its coordinates, used as stored
        // rather than converted through the objective's transform.
        if (suspectSpawnerArray[0].Equals(EMissionType.eEscort))
        {
            m_carEscortMission = MonoSingleton<PoolSystem.PoolManager>.Instance.GetInstance((GameObject)suspectSpawnerArray[1]);
            HandleCoordinates escortCoordinates = (HandleCoordinates)suspectSpawnerArray[2];
            m_carEscortMission.transform.position = escortCoordinates.HandlePosition;
            m_carEscortMission.transform.rotation = escortCoordinates.HandleRotation;
            m_carEscortMission.GetComponent<TrafficGameObject>().enabled = false;
            m_carEscortMission.GetComponent<Rigidbody>().isKinematic = true;
        }
        else
        {
            // For other types, each spawner takes one pooled instance of its first prefab and
            // places it from its suspect configs relative to the next objective, frozen until
            // RestoreCarsData.
            foreach (PursuitObjective.SuspectSpawnerInfo spawnerInfo in suspectSpawnerArray)
            {
                GameObject suspect = MonoSingleton<PoolSystem.PoolManager>.Instance.GetInstance(spawnerInfo.m_suspectPrefab[0]);

                foreach (PursuitObjective.StructSuspectConfig suspectConfig in spawnerInfo.m_suspectConfig)
                {
                    HandleCoordinates susCoordinates = suspectConfig.m_suspectCoordinates;
                    suspect.transform.position = susCoordinates.GetWorldPosition( m_objectivesAvailableList[m_currentObjectiveIndex + 1].transform );
                    suspect.transform.rotation = susCoordinates.HandleRotation;
                    suspect.GetComponent<TrafficGameObject>().enabled = false;
                    suspect.GetComponent<Rigidbody>().isKinematic = true;
                    m_listOfSuspects.Add(suspect);
                }
            }
        }
    }

    /// <summary>
    /// Missions the ended.
    /// </summary>
    /// <param name="descriptionKey">Description key.</param>
	void MissionEnded(string descriptionKey)
    {
        // Only raises end flags and records the start time; Update performs the finish after
        // popups close and the tally delay passes.
        m_isMissionRunning = false;
        m_finishedMission = true;
        UpdateVehicleInstanceHealth();

        #region Deactivate the powerup
        MonoSingleton<HUDManager>.Instance.SetGoldWatchPowerupButtonOff();

        #endregion

		MonoSingleton<GameManager>.Instance.SetTallyDescriptionText(descriptionKey);

        MonoSingleton<PauseManager>.Instance.SetSlowMotion(true);

		// Stops the player car's looping sounds and the background playlist in the audio library,
		// since the car sits idle under slow motion.
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(MonoSingleton<HUDManager>.Instance.GetUserControl().m_acelerationSFX.name);
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(MonoSingleton<HUDManager>.Instance.GetUserControl().m_decelerationSFX.name);
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(MonoSingleton<HUDManager>.Instance.GetUserControl().m_sirenSFX.name);
		DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(MonoSingleton<HUDManager>.Instance.GetUserControl().m_driftSoundLongSFX.name);
		DarkTonic.MasterAudio.MasterAudio.StopPlaylist("PlaylistControllerBGS");
        // Assumes success; MissionFailed overwrites this with false right after the call returns.
        m_missionStatus = true;
        // The car cannot take damage while the end sequence plays; RestoreMission turns this off
        // again.
        m_carController.m_healthController.SetInvincible(true);

        m_timeCounter = Time.realtimeSinceStartup;

        DeactivatedPowerUps();

        MonoSingleton<HUDManager>.Instance.HidePauseButtonGameObject();
    }

	/// <summary>
	/// Missions the failed.
	/// </summary>
	public void MissionFailed(string descriptionKey)
	{
		// Ignored once the mission has ended, so a late failure cannot replace a completion or end
		// it twice.
		if(m_isMissionRunning == false)
		{
			return;
		}
		
		MissionEnded(descriptionKey);
		m_missionStatus = false;
	}

    /// <summary>
    /// Missions the failed.
    /// </summary>
	public void MissionFailed()
    {
		DriveMissionConfig currentMissionConfig = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		// The tally text key is the mission's loc key base plus "_Fail".
		MissionFailed(currentMissionConfig.GetLocKeyBase() + "_Fail");
    }
    
	/// <summary>
	/// Missions the completed.
	/// </summary>
	public void MissionCompleted(string descriptionKey)
	{
		if(m_isMissionRunning == false)
        {
            return;
        }
		
		MissionEnded(descriptionKey);
	}

    /// <summary>
    /// Missions the completed.
    /// </summary>
	public void MissionCompleted()
    {
		DriveMissionConfig currentMissionConfig = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
        #region CrimeRate earned by completing the mission
        // Completing lowers the district's crime rate by the mission's crime rate bonus, added as
        // a negative amount.
        MonoSingleton<PlayerStatsManager>.Instance.AddCrimerate(MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict(), -(currentMissionConfig.GetCrimeRateBonus()));
        #endregion
        if ( currentMissionConfig.IsFTUEMission() )
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eCompleteAllTutorials, 1);
        }

		// City-damage achievements only count outside FTUE missions: zero damaged objects for one,
		// 15 or more for the other.
		if ( m_damageObjectsCounter == 0.0f && !currentMissionConfig.IsFTUEMission() )
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eCompleteMissionWithoutDamageToTheCity, 1);
        }

        if (m_damageObjectsCounter >= 15.0f && !currentMissionConfig.IsFTUEMission())
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eDestroy15ObjectsOfTheCity1Mission, 1);
        }

        // The tally text key is the mission's loc key base plus "_Succ".
        MissionCompleted(currentMissionConfig.GetLocKeyBase() + "_Succ");
    }

    /// <summary>
    /// Finishes the mission.
    /// </summary>
    private void FinishMission(bool isCompleted )
    {
        if (isCompleted)
        {
            // Raised after the tally delay; the completed mission's key is then recorded once in
            // the static beaten list.
            OnMissionCompleted();

			DriveMissionConfig currentMissionConfig = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
            if (!DriveMissionManager.s_missionsBeaten.Contains(currentMissionConfig.GetLocKeyBase()))
			{
				DriveMissionManager.s_missionsBeaten.Add(currentMissionConfig.GetLocKeyBase());
			}

            // Player stats are told of the end for both outcomes, with the success flag and the
            // current mission config.
            MonoSingleton<PlayerStatsManager>.Instance.OnMissionEnd(isCompleted, currentMissionConfig);
        }
        else
        {
            OnMissionFailed();
            MonoSingleton<PlayerStatsManager>.Instance.OnMissionEnd(isCompleted, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
        }
    }

    /// <summary>
    /// Deactivates the powers ups.
    /// </summary>
    private void DeactivatedPowerUps()
    {
        // Clears every enhancer that Start consumed, so none stays active past this mission.
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuPreCleanUpCrew))
        {
			MonoSingleton<EnhancerItemStateManager>.Instance.SetActive( EEnhancerItemId.PuPreCleanUpCrew, false );
        }
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
        {
			MonoSingleton<EnhancerItemStateManager>.Instance.SetActive( EEnhancerItemId.PuInCallHelicopter, false );
        }
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallTrafficLightHack))
        {
			MonoSingleton<EnhancerItemStateManager>.Instance.SetActive( EEnhancerItemId.PuInCallTrafficLightHack, false );
        }
    }

    /// <summary>
    /// Determines whether this instance is mission running.
    /// </summary>
    /// <returns><c>true</c> if this instance is mission running; otherwise, <c>false</c>.</returns>
    public bool IsMissionRunning()
    {
        return m_isMissionRunning;
    }

    /// <summary>
    /// Gets the current objective.
    /// </summary>
    /// <returns>The current objective.</returns>
    public MissionObjective GetCurrentObjective()
    {
        // Valid as long as the index is kept inside the list, as GoToNextObjective does after the
        // last objective.
        return m_objectivesAvailableList[m_currentObjectiveIndex];
    }

    /// <summary>
    /// Splits the 0-100 rank range evenly across the groups; needs at least one group.
    /// </summary>
    public static int ChooseGroup(int groupsCount)
    {
        // Integer division: with 3 groups each slot is 33 wide, so rank 70 gives group 2 and rank
        // 99 gives 3, which the clamp lowers to 2.
        int groupDivision = 100 / groupsCount;
        int group = MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank() / groupDivision;

        group = Mathf.Clamp(group, 0, groupsCount - 1);

        return group;
    }
    
    private int GroupSelected()
    {
        // Recomputed from the current rank on every call, so all lookups follow a rank change
        // during the mission.
        m_groupSelected = ChooseGroup(m_objectivesGroups.Length);

        return m_groupSelected;
    }
}
