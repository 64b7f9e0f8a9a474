/*
 * Runs a training mission built from TrainingElements in the scene. On activation, each element is
 * recorded as a TrainingElementInfo and counted by type, and suspect vehicles are spawned for
 * destroy and intimidate elements. Each frame, OnUpdate counts the time limit down and steers a
 * HUD arrow to the nearest outstanding target. Touches arrive through OnElementTouched and
 * defeated vehicles through OnSuspectDefeated; both advance progress counters that
 * CheckObjectiveCompleted compares with the type totals. Running out of time, or touching a fail
 * element, starts a restart wait, after which DoRestart puts elements, vehicles and the player
 * back in their starting state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingObjective : TrackableMissionObjective
{
		private const string m_popupTitleText = "OBJ6_Titl"; //Training
		private const string m_popupDescriptionText = "OBJ6_Desc"; //Complete all training tasks to win the mission
    public TrainingElement[] m_trainingObjects = null;
    public DialogPopupTrigger[] m_dialogTriggers = null;
    public GameObject m_pursuitCarPrefab;
    public GameObject m_intimidateCarPrefab;

    /// <summary>
    /// Set only when at least one finish, collect, destroy or intimidate element exists. While it
    /// is false, OnUpdate and DoRestart do nothing.
    /// </summary>
    private bool m_trainingMissionDefined = false;

    /// <summary>
    /// Mission time read once in Init; each start and restart copies it into m_trainingTimer.
    /// </summary>
    private float m_trainingLimitTime;
    /// <summary>
    /// Counts down while training runs, and reaching zero calls SetFailState.
    /// </summary>
    private float m_trainingTimer = 0.0f;
    /// <summary>
    /// Nonzero only during the wait between a failure and DoRestart. While it is positive, touches
    /// are ignored and the training timer is stopped.
    /// </summary>
    private float m_restartTimer = 0.0f;

    public bool m_arrowPointToFinish = false;
    /// <summary>
    /// Average of the start positions of all finish elements, computed in Init. The arrow aims here
    /// once every collect, destroy and intimidate target is done.
    /// </summary>
    private Vector3 m_finishPosition;

    /// <summary>
    /// Scales the hit points that DoRestart gives spawned vehicles. For example, 50 with 200
    /// starting hit points gives 100. It is also passed to CreateSuspectVehicle.
    /// </summary>
    [Range(0, 100)]
    public int m_specialVehiclesInitialHealthPercentage = 100;

    public DialogPopupType m_startTrainingDialogPopup = DialogPopupType.None;
    public DialogPopupType m_restartTrainingDialogPopup = DialogPopupType.None;
    public float m_restartWaitTime = 1.0f;

    /// <summary>
    /// Player pose captured at activation and restored by DoRestart.
    /// </summary>
    private Vector3 m_startingPlayerPosition;
    private Quaternion m_startingPlayerRotation;

    /// <summary>
    /// Per-element record. Because it is a struct, code reads a copy from m_trainingElementList,
    /// changes it, and writes it back by index.
    /// </summary>
    public struct TrainingElementInfo
    {
        public GameObject trainingObject;
        public TrainingElement trainingElement;
        public Animation animationComponent;
        public TrainingElementType type;
        /// <summary>
        /// Traffic index of the spawned vehicle, or -1 when no vehicle belongs to this element.
        /// </summary>
        public int trafficId;
        public bool doRestart;
        public bool isActive;
        public int startingHitPoints;
        /// <summary>
        /// Stored squared; CreateVehicles takes the square root again before passing the radius on.
        /// </summary>
        public float actionRadiusSquared;
        public float actionRadiusTargetTime;
        public float actionRadiusTimer;

        public Vector3 startPosition;
        public Quaternion startRotation;
    };

    /// <summary>
    /// Totals per element type, fixed by Init.
    /// </summary>
    private int m_finishElements = 0;
    private int m_collectElements = 0;

    private Vector3 m_nearestTargetPos;

    /// <summary>
    /// The index in this list equals the id that Init gives the element through SetElementId, and
    /// OnElementTouched uses that id to find the record.
    /// </summary>
    private List<TrainingElementInfo> m_trainingElementList = new List<TrainingElementInfo>();

    private int m_touchElements = 0;
    private int m_failElements = 0;
    private int m_destroyElements = 0;
    private int m_intimidateElements = 0;

    /// <summary>
    /// Progress counters, reset to zero by CommonInit on every start and restart.
    /// </summary>
    private int m_collectedElements = 0;
    private int m_touchedElements = 0;
    private int m_destroyedElements = 0;
    private int m_intimidatedElements = 0;

    /// <summary>
    /// Once set it stays set, so later touches are ignored and CheckObjectiveCompleted returns at
    /// once.
    /// </summary>
    private bool m_objectiveComplete = false;
		
		void Start()
		{

		}
    
  	public override EMissionType GetObjectiveType()
    {
        return EMissionType.eTraining;
    }

    public override void ShowObjectiveDescription()
    {
        // Progress is shown as zero out of the collect count only; touch, destroy and intimidate
        // targets are not included.
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_collectElements,0, false);
        MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowObjectivePopup(m_popupTitleText, 
                                                                              m_popupDescriptionText,
                                                                              EMissionType.eTraining,
                                                                              EMissionSubType.eNone);
    }

		public override System.Collections.ArrayList GetAllVehicles()
    {
      return new System.Collections.ArrayList() {
                               EMissionType.eTraining,
      };
    }

    /// <summary>
    /// Registers every non-null training element. Each one gets a sequential id that matches its
    /// list index, subscribes OnElementTouched, has its start pose and settings copied into a
    /// record, and is counted by type. Null entries are skipped without using up an id, which keeps
    /// ids and list indices aligned.
    /// </summary>
    private void Init()
    {
        if(m_trainingObjects == null || m_trainingObjects.Length <= 0)
        {
            return;
        }
 
        m_trainingLimitTime = GetMissionTime();
        SetFakeMissionUseTime(false);

        int elementId = 0;

        m_finishElements = 0;
        m_collectElements = 0;

        m_touchElements = 0;
        m_failElements = 0;
        m_destroyElements = 0;
        m_intimidateElements = 0;

        m_finishPosition = Vector3.zero;

        bool activateArrow = false;

        for(int i = 0; i < m_trainingObjects.Length; i++)
        {
            if(m_trainingObjects[i] == null)
            {
                continue;
            }

            m_trainingObjects[i].SetElementId(elementId++);
            m_trainingObjects[i].m_touchedFunction += OnElementTouched;

            TrainingElementInfo trainingElementInfo;

            trainingElementInfo.trainingObject = m_trainingObjects[i].gameObject;
            trainingElementInfo.trainingElement = m_trainingObjects[i];
            trainingElementInfo.animationComponent = m_trainingObjects[i].m_animationComponent;
            trainingElementInfo.trafficId = -1;
            trainingElementInfo.startPosition = m_trainingObjects[i].transform.position;
            trainingElementInfo.startRotation = m_trainingObjects[i].transform.rotation;
            trainingElementInfo.type = m_trainingObjects[i].m_elementType;
            trainingElementInfo.doRestart = m_trainingObjects[i].m_restartElement;
            trainingElementInfo.actionRadiusSquared = m_trainingObjects[i].m_actionRadius * m_trainingObjects[i].m_actionRadius;
            trainingElementInfo.actionRadiusTargetTime = m_trainingObjects[i].m_actionRadiusTime;
            // The action-radius timer starts full, and DoRestart refills it from the target time.
            trainingElementInfo.actionRadiusTimer = m_trainingObjects[i].m_actionRadiusTime;
            trainingElementInfo.startingHitPoints = m_trainingObjects[i].m_hitPoints;
            trainingElementInfo.isActive = true;

            m_trainingElementList.Add(trainingElementInfo);

            if(trainingElementInfo.type == TrainingElementType.finishElement)
            {
                ++m_finishElements;
                m_finishPosition += trainingElementInfo.startPosition;
                activateArrow = true;
            }
            else if(trainingElementInfo.type == TrainingElementType.collectElement)
            {
                ++m_collectElements;
                activateArrow = true;
            }
            else if(trainingElementInfo.type == TrainingElementType.touchElement)
            {
                ++m_touchElements;
            }
            else if(trainingElementInfo.type == TrainingElementType.failElement)
            {
                ++m_failElements;
            }
            else if(trainingElementInfo.type == TrainingElementType.destroyElement)
            {
                ++m_destroyElements;
                activateArrow = true;
            }
            else if(trainingElementInfo.type == TrainingElementType.intimidateElement)
            {
                ++m_intimidateElements;
                activateArrow = true;
            }
        }

        // Touch and fail elements alone do not define a training mission; with only those, the
        // mission never updates.
        if(activateArrow)
        {
            m_trainingMissionDefined = true;

            if(m_finishElements > 0)
            {
                // Averages the finish points. Two finishes at x=0 and x=10 give an arrow target at
                // x=5.
                m_finishPosition /= m_finishElements;
            }
            else
            {
                // With no finish element there is nothing to point at, so the inspector setting is
                // overridden.
                m_arrowPointToFinish = false;
            }
        }
    }

    /// <summary>
    /// Shared by activation and restart. It queues the start dialog, refills the timer from the
    /// limit, and clears all progress counters while keeping the type totals from Init.
    /// </summary>
    private void CommonInit()
    {
        if(m_startTrainingDialogPopup != DialogPopupType.None)
        {
            MonoSingleton<DialogPopupManager>.Instance.AddPopup((int) m_startTrainingDialogPopup);
        }

        m_trainingTimer = m_trainingLimitTime;
        SetFakeTimeLeft(m_trainingLimitTime);

        m_collectedElements = 0;
        m_touchedElements = 0;
        m_destroyedElements = 0;
        m_intimidatedElements = 0;
    }

    /// <summary>
    /// Called from OnUpdate when the restart wait reaches zero.
    /// </summary>
    private void DoRestart()
    {
        if(!m_trainingMissionDefined)
        {
            return;
        }

        CommonInit();

        for(int i = 0; i < m_trainingElementList.Count; i++)
        {
		    TrainingElementInfo trainingElementInfo = m_trainingElementList[i];
            // Elements not flagged for restart keep their current position and active state.
            if(!trainingElementInfo.doRestart)
            {
                continue;
            }

            trainingElementInfo.trainingObject.transform.position = trainingElementInfo.startPosition;
            trainingElementInfo.trainingObject.transform.rotation = trainingElementInfo.startRotation;
            trainingElementInfo.actionRadiusTimer = trainingElementInfo.actionRadiusTargetTime;
            trainingElementInfo.isActive = true;
            trainingElementInfo.trainingObject.SetActive(true);

            switch(trainingElementInfo.type)
            {
                case TrainingElementType.destroyElement:
                case TrainingElementType.intimidateElement:
                {
                    if(trainingElementInfo.trafficId >= 0)
                    {
                        // The last ResetVehicle argument is true only when the element has no
                        // Animation component.
                        bool resetAnimation = (trainingElementInfo.animationComponent == null);

                        int startingHitPoints = trainingElementInfo.startingHitPoints;
                        int vehicleHitPoints;
                        // At 100 percent the hit points are used unchanged. Otherwise they are
                        // scaled and truncated: 75 percent of 30 gives 22.5, stored as 22.
                        if(m_specialVehiclesInitialHealthPercentage == 100)
                        {
                            vehicleHitPoints = startingHitPoints;
                        }
                        else
                        {
                            vehicleHitPoints = (int)(((float)m_specialVehiclesInitialHealthPercentage) * startingHitPoints / 100.0f);
                        }

                        MonoSingleton<TrafficManager>.Instance.ResetVehicle(trainingElementInfo.trafficId, vehicleHitPoints, trainingElementInfo.startPosition, trainingElementInfo.startRotation, resetAnimation);
                    }
                }
                break;
            }
            
            trainingElementInfo.trainingElement.DoRestart();

            // Writes the changed copy back, since the struct was taken by value.
            m_trainingElementList[i] = trainingElementInfo;
        }

        ResetDialogPopupTriggers();

        MissionHandler.s_playerTransform.position = m_startingPlayerPosition;
        MissionHandler.s_playerTransform.rotation = m_startingPlayerRotation;

        // Clears the failure flag set by SetFailState, then resets the car's input angle, velocity
        // and camera.
        CarUserControl userControl = MissionHandler.s_playerTransform.GetComponent<CarUserControl>();
        if(userControl)
        {
            userControl.TrainingFailedFlag = false;
            userControl.ResetCarInputAngleY();
            userControl.ResetVelocity();
            userControl.ResetCameraToPlayer();
        }

        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_collectElements, 0, false);

        if(IsArrowUsed())
        {
            // Re-enables the arrow that CheckHideArrow may have hidden.
            m_indexArrow[0].SetActive(true);
        }

        // Reverses the SetCameraMovementStatus(true) call made in SetFailState.
        MonoSingleton<PauseManager>.Instance.SetCameraMovementStatus(false);
    }

    private void ResetDialogPopupTriggers()
    {
        if(m_dialogTriggers == null)
        {
            return;
        }

        for(int i = 0; i < m_dialogTriggers.Length; i++)
        {
            if(m_dialogTriggers[i] == null)
            {
                continue;
            }

            m_dialogTriggers[i].RestartTrigger();
        }
    }

    /// <summary>
    /// Init must run first, because it fills the element list and decides whether a mission is
    /// defined. When none is defined, nothing else is set up.
    /// </summary>
    public override void OnActivateObjective()
    {
        Init();
        if(!m_trainingMissionDefined)
        {
            return;
        }

        MonoSingleton<DialogPopupManager>.Instance.DontUpdateShownState = true;

        CommonInit();

        // Captured so that DoRestart can return the player to this pose.
        m_startingPlayerPosition = MissionHandler.s_playerTransform.position;
        m_startingPlayerRotation = MissionHandler.s_playerTransform.rotation;

        if (IsArrowUsed())
        {
            // Only slot 0 of the inherited arrow array is used by this objective.
            m_indexArrow[0] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(VehicleType.EscortMe);
        }

        CreateVehicles();
    }

    /// <summary>
    /// Spawns a suspect vehicle for each destroy element when a pursuit prefab is set, and for each
    /// intimidate element when an intimidate prefab is set. All other elements keep trafficId -1,
    /// so DoRestart and OnElementTouched skip their vehicle handling.
    /// </summary>
    private void CreateVehicles()
    {
        int trainingObjectsCount = m_trainingElementList.Count;
        TrainingElementInfo trainingElementInfo;

        bool pursuitIsAssigned = m_pursuitCarPrefab != null;
        bool intimidateIsAssigned = m_intimidateCarPrefab != null;
        for(int i = 0; i < trainingObjectsCount; i++)
        {
            trainingElementInfo = m_trainingElementList[i];

            bool vehicleCreated = false;

            if(pursuitIsAssigned && trainingElementInfo.type == TrainingElementType.destroyElement)
            {
                Transform trainingElementTransform = trainingElementInfo.trainingObject.transform;
                vehicleCreated = CreateVehicle(m_pursuitCarPrefab, trainingElementInfo.startPosition, trainingElementInfo.startRotation, trainingElementInfo.startingHitPoints, 0.0f, 0.0f, trainingElementTransform);
            }
            else if(intimidateIsAssigned && trainingElementInfo.type == TrainingElementType.intimidateElement)
            {
                Transform trainingElementTransform = trainingElementInfo.trainingObject.transform;
                // Undoes the squaring from Init: a stored 25 gives a radius of 5.
                float actionRadius = Mathf.Sqrt(trainingElementInfo.actionRadiusSquared);
                vehicleCreated = CreateVehicle(m_intimidateCarPrefab, trainingElementInfo.startPosition, trainingElementInfo.startRotation, trainingElementInfo.startingHitPoints, actionRadius, trainingElementInfo.actionRadiusTargetTime, trainingElementTransform);
            }

            if(vehicleCreated)
            {
                // The new vehicle's id is taken as the last traffic index, one less than the
                // traffic manager's vehicle count.
                trainingElementInfo.trafficId = MonoSingleton<TrafficManager>.Instance.GetNumberOfVehicles() - 1;

                m_trainingElementList[i] = trainingElementInfo;
            }
        }
    }

    /// <summary>
    /// Builds a suspect vehicle from the prefab's SuspectBehaviourConfig, or from the default
    /// config when the prefab has none. OnSuspectDefeated is registered as its defeat callback, the
    /// element's transform is passed as parent, and the health percentage is passed through.
    /// Returns the traffic manager's success flag.
    /// </summary>
    private bool CreateVehicle(GameObject carPrefab, Vector3 startPosition, Quaternion startRotation, int hitPoints, float actionRadius, float actionTime, Transform parent)
    {
        SuspectTrafficGameObject suspectTrafficGameObject = carPrefab.GetComponent<SuspectTrafficGameObject>();
        SuspectBehaviourConfig suspectBehaviourConfig = suspectTrafficGameObject.m_suspectBehavior;
        if(suspectBehaviourConfig == null)
        {
          suspectBehaviourConfig = SuspectBehaviourConfig.DefaultValue();
        }

        bool ret = MonoSingleton<TrafficManager>.Instance.CreateSuspectVehicle(
                      startPosition, startRotation,
                      true,
                      VehicleType.Suspect,
                      0.0f,
                      hitPoints,
                      false,
                      suspectBehaviourConfig.m_cooldownUTurn,
                      false,
                      suspectBehaviourConfig.m_cooldownFakeTurn,
                      false,
                      suspectBehaviourConfig.m_cooldownPlayerRamming,
                      false,
                      suspectBehaviourConfig.m_cooldownReverseMove,
                      false,
                      suspectBehaviourConfig.m_cooldownTurboBoost,
                      suspectBehaviourConfig.m_turboBoostSpeed,
                      suspectBehaviourConfig.m_turboBoostTime,
                      false,
                      suspectBehaviourConfig.m_cooldownShotAtPlayer,
                      false,
                      suspectBehaviourConfig.m_cooldownBombAtPlayer,
                      suspectBehaviourConfig.m_bombDamage,
                      false,
                      suspectBehaviourConfig.m_cooldownShotInTheAir,
                      false,
                      suspectBehaviourConfig.m_runAfterHitSpeed,
                      false,
                      false,
                      false,
                      0.0f,
                      carPrefab, OnSuspectDefeated,
                      0.0f,
                      null, actionRadius, actionTime,
                      0.0f,0.0f,
                      true,
                      parent,
                      false,
                      false,
                      0,
                      m_specialVehiclesInitialHealthPercentage,
                      null, 1.0f, 1.0f, 1.0f, 1.0f);

        return ret;
    }

    /// <summary>
    /// The training timer and the restart timer never run together. SetFailState zeroes the first
    /// before setting the second, and DoRestart, through CommonInit, refills the first once the
    /// second reaches zero.
    /// </summary>
    public override void OnUpdate()
    {
        if(!m_trainingMissionDefined)
        {
            return;
        }

        float dt = Time.deltaTime;

        UpdateArrows();

        if(m_trainingTimer > 0.0f)
        {
            m_trainingTimer -= dt;
            // Clamped to exactly zero so the equality test below fires once, on the frame the time
            // runs out; after that this branch is no longer entered.
            if(m_trainingTimer <= 0.0f)
            {
                m_trainingTimer = 0.0f;
            }

            SetFakeTimeLeft(m_trainingTimer);
            if(m_trainingTimer == 0.0f)
            {
                SetFailState();
            }
        }
        else if(m_restartTimer > 0.0f)
        {
            m_restartTimer -= dt;
            if(m_restartTimer <= 0.0f)
            {
                m_restartTimer = 0.0f;
                DoRestart();
            }
        }
    }

    /// <summary>
    /// Runs while any collect, destroy or intimidate target is outstanding, and always when the
    /// arrow points to the finish. With targets outstanding, it aims at the nearest active one of
    /// those types; once all are done, it aims at the averaged finish position.
    /// </summary>
    private void UpdateArrows()
    {
        if( (m_collectedElements < m_collectElements) || 
            (m_destroyedElements < m_destroyElements) ||
            (m_intimidatedElements < m_intimidateElements) ||
            m_arrowPointToFinish)
        {
            if( (m_collectedElements == m_collectElements) && 
                (m_destroyedElements == m_destroyElements) &&
                (m_intimidatedElements == m_intimidateElements))
            {
                //all elements collected, show objective finish point
                m_nearestTargetPos = m_finishPosition;
            }
            else
            {
                Vector3 playerPosition = MissionHandler.s_playerTransform.position;
                int listCount = m_trainingElementList.Count;
                float distanceToTarget;
                // Squared distances pick the same nearest element as true distances would.
                float minorDistance = Mathf.Infinity;
                for(int i = 0; i < listCount; i++)
                {
                    // Collected and touched elements are deactivated, so this check drops them
                    // from the search.
                    if(!m_trainingElementList[i].trainingObject.activeSelf)
                    {
                        continue;
                    }

                    if( (m_trainingElementList[i].type == TrainingElementType.finishElement) ||
                        (m_trainingElementList[i].type == TrainingElementType.failElement) ||
                        (m_trainingElementList[i].type == TrainingElementType.touchElement))
                    {
                        continue;
                    }

                    Vector3 trainingElementPosition = m_trainingElementList[i].trainingObject.transform.position;
                    distanceToTarget = Vector3.SqrMagnitude(playerPosition - trainingElementPosition);
                    if(distanceToTarget < minorDistance)
                    {
                        minorDistance = distanceToTarget;
                        m_nearestTargetPos = trainingElementPosition;
                    }
                }
            }

            MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(m_nearestTargetPos, m_indexArrow[0]);

            // With the helicopter enhancer active, a path to the same target is also requested.
            if(MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
            {
                GetPath(MissionHandler.s_playerTransform.position, m_nearestTargetPos, 0);
            }
        }
    }

    /// <summary>
    /// The guard stops a second failure during the restart wait from resetting the wait or queuing
    /// the dialog again. The method stops the training timer, starts the restart wait and flags the
    /// player's car as failed; OnUpdate calls DoRestart when the wait ends.
    /// </summary>
    private void SetFailState()
    {
        if(m_restartTimer > 0.0f)
        {
            return;
        }

        MonoSingleton<PauseManager>.Instance.SetCameraMovementStatus(true);

        m_trainingTimer = 0.0f;
        m_restartTimer = m_restartWaitTime;

        if(m_restartTrainingDialogPopup != DialogPopupType.None)
        {
            MonoSingleton<DialogPopupManager>.Instance.AddPopup((int) m_restartTrainingDialogPopup);
        }

        CarUserControl userControl = MissionHandler.s_playerTransform.GetComponent<CarUserControl>();
        if(userControl)
        {
            userControl.TrainingFailedFlag = true;
        }
    }

    /// <summary>
    /// Completion needs every touch, collect, destroy and intimidate target done and, when finish
    /// elements exist, a finish touch (touchFinish true). For example, with 3 collect elements and
    /// 1 finish element, collecting all 3 does not complete the mission; touching the finish
    /// afterwards does. Touching the finish early returns false.
    /// </summary>
    private bool CheckObjectiveCompleted(bool touchFinish = false)
    {
        if(m_objectiveComplete)
        {
            return true;
        }

        // Fail elements are not targets, and finish elements are checked separately below.
        int targetElements = m_touchElements + m_collectElements + m_destroyElements + m_intimidateElements;
        int currentElements = m_touchedElements + m_collectedElements + m_destroyedElements + m_intimidatedElements;

        // With zero targets, only the finish condition decides.
        if( (targetElements == 0) ||
            (currentElements >= targetElements))
        {
            if((m_finishElements == 0) || touchFinish)
            {
                m_objectiveComplete = true;
                if (IsArrowUsed())
                {
                    MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[0]);
                }

                MonoSingleton<DialogPopupManager>.Instance.ClosePopup();

                OnObjectiveCompleted();
                return true;
            }
        }

        // Finish touches skip the hide check, so the arrow is left as it is.
        if(!touchFinish)
        {
            CheckHideArrow();
        }

        return false;
    }

    /// <summary>
    /// The same test that OnActivateObjective uses before creating the arrow in slot 0.
    /// </summary>
    private bool IsArrowUsed()
    {
        return((m_collectElements > 0) || (m_destroyElements > 0) || (m_intimidateElements > 0) || m_arrowPointToFinish);
    }
    
    /// <summary>
    /// Hides the arrow rather than deleting it once all collect, destroy and intimidate targets are
    /// done and the arrow is not meant to lead to the finish; DoRestart shows it again.
    /// </summary>
    private void CheckHideArrow()
    {
        if( (m_collectedElements >= m_collectElements) && 
            (m_destroyedElements >= m_destroyElements) &&
            (m_intimidatedElements >= m_intimidateElements) &&
            !m_arrowPointToFinish)
        {
            m_indexArrow[0].SetActive(false);
        }
    }

    public override Vector3 GetNearestTarget()
    {
        return m_nearestTargetPos;
    }

    /// <summary>
    /// Callback registered on each element in Init, with the element id indexing
    /// m_trainingElementList. Touches are ignored for ids out of range, during the restart wait,
    /// after completion, and for inactive elements. Returns true for consumed collect, touch and
    /// fail touches and for a finish touch that completes the objective; destroy and intimidate
    /// touches return false.
    /// </summary>
    private bool OnElementTouched(TrainingElement touched, int elementId)
    {
        bool ret = false;

        if(elementId < 0 || elementId >= m_trainingElementList.Count)
        {
            return ret;
        }

        if(m_restartTimer > 0.0f)
        {
            return ret;
        }

        if (m_objectiveComplete)
        {
          return ret;
        }

        TrainingElementInfo trainingElementInfo = m_trainingElementList[elementId];
        if(!trainingElementInfo.isActive)
        {
            return ret;
        }

        switch(trainingElementInfo.type)
        {
            case TrainingElementType.finishElement:
            {
                ret = CheckObjectiveCompleted(true);
            }
            break;
            case TrainingElementType.failElement:
            {
                // When destroy or intimidate targets exist, a fail element is only deactivated and
                // does not fail the training.
                if ((m_destroyElements > 0) || (m_intimidateElements > 0))
                {
                    ret = true;
                    trainingElementInfo.isActive = false;
                }
                else
                {
                    ret = true;
                    trainingElementInfo.isActive = false;
                    SetFailState();
                }
            }
            break;
            case TrainingElementType.collectElement:
            {
                ret = true;

                // Hiding the object also removes it from the arrow search in UpdateArrows.
                touched.gameObject.SetActive(false);
                trainingElementInfo.isActive = false;

                ++m_collectedElements;
                CheckObjectiveCompleted(false);
                    
                // The HUD shows collected items out of the collect total only.
                MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_collectElements,m_collectedElements, false);
            }
            break;
            case TrainingElementType.touchElement:
            {
                ret = true;

                touched.gameObject.SetActive(false);
                trainingElementInfo.isActive = false;

                ++m_touchedElements;
                CheckObjectiveCompleted(false);
            }
            break;
            case TrainingElementType.destroyElement:
            {
                // The element is deactivated once its vehicle has crashed; the counters advance in
                // OnSuspectDefeated, not here.
                if((trainingElementInfo.trafficId >= 0) && MonoSingleton<TrafficManager>.Instance.IsVehicleCrashed(trainingElementInfo.trafficId))
                {
                    trainingElementInfo.isActive = false;
                }
            }
            break;
            case TrainingElementType.intimidateElement:
            {
                if((trainingElementInfo.trafficId >= 0) && MonoSingleton<TrafficManager>.Instance.IsVehicleCrashed(trainingElementInfo.trafficId))
                {
                    trainingElementInfo.isActive = false;
                }
            }
            break;
        }

        // Written back for every type, since the record is a struct copy.
        m_trainingElementList[elementId] = trainingElementInfo;

        return ret;
    }

    /// <summary>
    /// Defeat callback passed to CreateSuspectVehicle. CanVehicleBeIntimidated decides whether the
    /// defeat counts as an intimidation or as a destruction, and exactly one counter advances per
    /// call. Afterwards, the first element owning that vehicle has its animation stopped, if it has
    /// one.
    /// </summary>
    private void OnSuspectDefeated(bool specialEnding, int vehicleId)
    {

        bool intimidatedElement = MonoSingleton<TrafficManager>.Instance.CanVehicleBeIntimidated(vehicleId);
        if(intimidatedElement)
        {
            ++m_intimidatedElements;
            CheckObjectiveCompleted(false);
        }
        else
        {
            ++m_destroyedElements;
            CheckObjectiveCompleted(false);
        }

        if(vehicleId >= 0)
        {
            int elementsCount = m_trainingElementList.Count;
            for(int i = 0; i < elementsCount; i++)
            {
                if(m_trainingElementList[i].trafficId == vehicleId)
                {
                    if(m_trainingElementList[i].animationComponent != null)
                    {
                        m_trainingElementList[i].animationComponent.Stop();
                    }
                    break;
                }
            }
        }
    }
}
