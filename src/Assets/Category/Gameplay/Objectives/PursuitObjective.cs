/*
 * Runs a pursuit mission in which suspect vehicles are spawned into traffic and the player must
 * stop a set number of them, or in some setups reach a goal point first. SelectConfig picks one
 * prefab and one spawn placement per spawner entry. OnActivateObjective resets the counters, hands
 * the goal settings to TrafficManager, spawns each suspect with callbacks into this class and
 * creates HUD arrows. OnUpdate then moves the arrows and checks the player against the goal. The
 * defeat, escape and target-reached callbacks count outcomes and end the objective through
 * OnObjectiveCompleted or OnObjectiveFailed, while m_isObjectiveEnded and m_isObjectiveLost keep
 * the goal check from firing after a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PursuitObjective : TrackableMissionObjective
{
    /// <summary>
    /// Number of suspect defeats that completes the objective; OnSuspectEscaped also compares the
    /// remaining suspects against it.
    /// </summary>
    [SerializeField] private int m_capturesToSucceed = 1;

    [SerializeField] private bool m_showArrowsToSuspects = true;
    /// <summary>
    /// Passed unchanged to every suspect spawned in OnActivateObjective.
    /// </summary>
    [SerializeField] private bool m_coordinateSuspects;
    /// <summary>
    /// Handed to TrafficManager.SetPathfindTargetTime when the objective activates.
    /// </summary>
    private float m_coordinateSuspectsTime;

    [SerializeField] private bool m_playerWinsInSpecialTarget;
    /// <summary>
    /// How many suspects reaching the goal makes the player lose; 0 turns that loss off, because
    /// OnTargetReached requires a positive value.
    /// </summary>
    [SerializeField] private int m_enemiesToLoseInSpecialTarget;
    /// <summary>
    /// Counts OnTargetReached calls and is reset on activation.
    /// </summary>
    private int m_reachSpecialTargetCounter;

    [SerializeField] private bool m_useSpecialTarget;
    [SerializeField] private bool m_arrowToSpecialTarget;

    [SerializeField] private bool m_pathfindToSpecialTarget;

    [SerializeField] private Vector3 m_specialTargetPos;
    /// <summary>
    /// Zero means the goal is a circle of m_specialTargetRadius around m_specialTargetPos; any
    /// other value makes it a finish line across this direction, flattened to the ground plane and
    /// normalized in OnActivateObjective.
    /// </summary>
    [SerializeField] private Vector3 m_specialTargetForward;
    [SerializeField] private float m_specialTargetRadius;
    /// <summary>
    /// Full length of the finish line, so each end sits half of it, 10 units, from
    /// m_specialTargetPos.
    /// </summary>
    private float m_specialTargetLineLength = 20f;
    /// <summary>
    /// The player must come within this distance of the finish line segment to count as arriving.
    /// </summary>
    private float m_specialTargetLineDist = 2.5f;
    [SerializeField] private bool m_useRubberBanding;
    [SerializeField, Range(0f, 5f)] private float m_rubberBandingPlayerOffset = 4f;
    [SerializeField, Range(0.8f, 1.2f)] private float m_rubberBandingPlayerSpeedFactor = 0.9f;

    /// <summary>
    /// Finish line end points, filled in by OnActivateObjective only when m_specialTargetForward is
    /// non-zero.
    /// </summary>
    private Vector3 m_specialTargetPointLeft;
    private Vector3 m_specialTargetPointRight;

    /// <summary>
    /// Key under which the goal arrow is stored in m_indexArrow, beside the arrows keyed by suspect
    /// vehicle index.
    /// </summary>
    private int m_specialTargetArrowIndex = 12345;

    [SerializeField] private bool m_enemiesStopInSpecialTarget;

    /// <summary>
    /// Traffic vehicle indices of the suspects this objective spawned, released by
    /// DeactivateObjectiveVehicles.
    /// </summary>
    private List<int> m_objectiveSpecialVehicles = new List<int>();

    /// <summary>
    /// One candidate spawn placement for a suspect, with whether the handle's rotation is applied
    /// to the spawned vehicle.
    /// </summary>
    [Serializable]
    public struct StructSuspectConfig
    {
        public HandleCoordinates m_suspectCoordinates;
        [Tooltip("2 long blocks are like 300 of radius aprox")]
        public bool m_useHandleRotation;
    }

    /// <summary>
    /// Candidate prefabs and placements for one suspect; SelectConfig picks one of each at random.
    /// </summary>
    [Serializable]
    public struct SuspectSpawnerInfo
    {
        public GameObject[] m_suspectPrefab;
        public Color m_handleColor;
        public StructSuspectConfig[] m_suspectConfig;
    }

    private bool m_isObjectiveLost;
    private int m_defeatedSuspects;
    private Vector3 m_retSuspectPos;
    /// <summary>
    /// Suspects spawned and not yet escaped; defeats do not lower it.
    /// </summary>
    private int m_suspectCount;

    /// <summary>
    /// Designer-set spawner entries; each entry yields one suspect.
    /// </summary>
    public SuspectSpawnerInfo[] m_suspectSpawnerList;
    /// <summary>
    /// One chosen prefab and config per entry; stays null until SelectConfig runs, after which
    /// GetAllVehicles and OnActivateObjective reuse the same choice.
    /// </summary>
    private SuspectSpawnerInfo[] m_suspectSpawnerRandom;
    private int[] m_ListRandomPositionIndex;
    private int m_sizeSuspectConfig;
    private int m_indexSuspectConfigSpawn;
    private int m_sizePrefab;
    private int m_indexPrefabSpawn;
    private bool m_isObjectiveEnded;
    /// <summary>
    /// Traffic index of the suspect whose defeat completed the objective, read by GetNearestTarget
    /// and DeactivateLastVehicle.
    /// </summary>
    private int m_lastSuspectIndex;

    public override EMissionType GetObjectiveType()
    {
        return EMissionType.ePursuit;
    }

    public override void ShowObjectiveDescription()
    {
        // Shows the capture counter at zero before any suspect exists.
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_capturesToSucceed, 0, m_playerWinsInSpecialTarget);
        
        // Keys for the eNone subtype; the branches below replace them for the other subtypes.
        string title = "OBJ1_Titl";
        string description = "OBJ1_Desc";
        
        var objectiveSubType = GetObjectiveSubType();
        if (objectiveSubType == EMissionSubType.eIntimidate)
        {
            title = "OBJ2_Titl";
            description = "OBJ2_Desc";
        }
        else if (objectiveSubType == EMissionSubType.eRacing)
        {
            title = "OBJ9_Titl";
            description = "OBJ9_Desc";
        }
        else if (objectiveSubType == EMissionSubType.eIllegalRacing)
        {
            title = "OBJ10_Titl";
            description = "OBJ10_Desc";
        }
        
        MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowObjectivePopup(title, description, EMissionType.ePursuit, objectiveSubType);
    }

    /// <summary>
    /// Makes the random selection on first call, so callers before activation see the suspects that
    /// will be spawned; the ArrayList holds boxed copies of the selected entries.
    /// </summary>
    public override ArrayList GetAllVehicles()
    {
        if (m_suspectSpawnerRandom == null)
            SelectConfig();
        return new ArrayList(m_suspectSpawnerRandom);
    }

    public override EMissionSubType GetObjectiveSubType()
    {
        try
        {
            // Classifies the mission from the behaviour of the first prefab of the first spawner
            // entry only.
            var behaviourConfig = m_suspectSpawnerList[0].m_suspectPrefab[0].GetComponent<SuspectTrafficGameObject>().m_suspectBehavior;
            // A non-zero intimidate radius takes precedence over the racer flag.
            if (behaviourConfig.m_intimidateRadius != 0.0f)
            {
                return EMissionSubType.eIntimidate;
            }
            
            if (behaviourConfig.m_useRacerBehaviour)
            {
                // Racer suspects give eRacing when the player wins by reaching the goal, and
                // eIllegalRacing otherwise.
                return m_playerWinsInSpecialTarget ? EMissionSubType.eRacing : EMissionSubType.eIllegalRacing;
            }            

            return EMissionSubType.eNone;
        }
        catch (Exception)
        {
            // Empty spawner or prefab arrays, a missing component or a null behaviour end here and
            // give eNone.
            return EMissionSubType.eNone;
        }
    }
    
    /// <summary>
    /// Expects every spawner entry to have at least one prefab and one config. Random.Range with
    /// ints excludes the upper bound, so with 3 prefabs and 2 configs the indices fall in 0..2 and
    /// 0..1, drawn independently.
    /// </summary>
    public void SelectConfig()
    {
        m_suspectSpawnerRandom = new SuspectSpawnerInfo[m_suspectSpawnerList.Length]; //Array with one position per sector;

        for (int suspectIndex = 0; suspectIndex < m_suspectSpawnerList.Length; suspectIndex++)
        {
            m_suspectSpawnerRandom[suspectIndex].m_suspectPrefab = new GameObject[1];
            m_suspectSpawnerRandom[suspectIndex].m_suspectConfig = new StructSuspectConfig[1];

            m_indexSuspectConfigSpawn = UnityEngine.Random.Range(0, m_suspectSpawnerList[suspectIndex].m_suspectConfig.Length);
            m_indexPrefabSpawn = UnityEngine.Random.Range(0, m_suspectSpawnerList[suspectIndex].m_suspectPrefab.Length);

            if (m_suspectSpawnerList[suspectIndex].m_suspectPrefab[m_indexPrefabSpawn] != null)
            {
                m_suspectSpawnerRandom[suspectIndex].m_suspectPrefab[0] = m_suspectSpawnerList[suspectIndex].m_suspectPrefab[m_indexPrefabSpawn];
            }
            else
            {
                // When the drawn prefab slot is empty, the first non-empty slot is used instead;
                // if all are empty the selected prefab stays null.
                foreach (var prefab in m_suspectSpawnerList[suspectIndex].m_suspectPrefab)
                {
                    if (prefab != null)
                    {
                        m_suspectSpawnerRandom[suspectIndex].m_suspectPrefab[0] = prefab;
                        break;
                    }
                }
            }

            // The placement is taken as drawn, with no fallback.
            m_suspectSpawnerRandom[suspectIndex].m_suspectConfig[0] = m_suspectSpawnerList[suspectIndex].m_suspectConfig[m_indexSuspectConfigSpawn];
        }
    }

    public override void OnActivateObjective()
    {
        // Selecting only when nothing is chosen yet keeps an earlier GetAllVehicles choice instead
        // of re-rolling it.
        if (m_suspectSpawnerRandom == null)
            SelectConfig();

        m_suspectCount = 0;
        m_defeatedSuspects = 0;
        m_reachSpecialTargetCounter = 0;
        MonoSingleton<TrafficManager>.Instance.SetPathfindTargetTime(m_coordinateSuspectsTime);

        // The goal is kept on the ground plane; OnUpdate also zeroes the player's height before
        // comparing.
        m_specialTargetPos.y = 0.0f;
        if (m_specialTargetForward != Vector3.zero)
        {
            m_specialTargetForward.y = 0.0f;
            m_specialTargetForward.Normalize();
            // Rotates the forward direction 90 degrees about the vertical axis; for forward
            // (0,0,1) this gives (1,0,0), scaled by 10, so the end points are the goal position
            // minus and plus (10,0,0).
            var lineDir = new Vector3(m_specialTargetForward.z, 0.0f, -m_specialTargetForward.x);
            lineDir *= m_specialTargetLineLength * 0.5f;
            m_specialTargetPointLeft = m_specialTargetPos - lineDir;
            m_specialTargetPointRight = m_specialTargetPos + lineDir;
        }
        // TrafficManager receives the goal before any suspect is spawned below.
        MonoSingleton<TrafficManager>.Instance.SetGoalTargetInfo(
            m_useSpecialTarget, 
            m_pathfindToSpecialTarget, 
            m_playerWinsInSpecialTarget, 
            m_enemiesToLoseInSpecialTarget, 
            m_enemiesStopInSpecialTarget, 
            m_specialTargetPos, 
            m_specialTargetForward, 
            m_specialTargetRadius,
            m_specialTargetLineDist,
            m_specialTargetPointRight,
            m_specialTargetPointLeft,
            m_useRubberBanding,
            m_rubberBandingPlayerOffset,
            m_rubberBandingPlayerSpeedFactor
            );

        foreach (var suspect in m_suspectSpawnerRandom)
        {
            Vector3 pos = Vector3.zero;

            // With m_usePreviousPosition set, every suspect starts at the last mission position,
            // so several entries spawn at the same point.
            if (m_usePreviousPosition)
            {
                pos = MonoSingleton<MissionHandler>.Instance.LastPosition;
            }
            else
            {
                //We get the specific object position
                pos = suspect.m_suspectConfig[0].m_suspectCoordinates.GetWorldPosition(transform);
            }

            var suspectBehaviour = suspect.m_suspectPrefab[0].GetComponent<SuspectTrafficGameObject>().m_suspectBehavior;

            // Prefabs without a behaviour asset get a fresh default config with 15 max speed and
            // 100 health.
            if (suspectBehaviour == null)
            {
                suspectBehaviour = SuspectBehaviourConfig.DefaultValue();
            }
            
            var coordinate = m_coordinateSuspects;

            MonoSingleton<TrafficManager>.Instance.CreateSuspectVehicle(
                pos,
                suspect.m_suspectConfig[0].m_suspectCoordinates.GetRotation(),
                suspect.m_suspectConfig[0].m_useHandleRotation,
                VehicleType.Suspect, // 1
                suspectBehaviour.m_maxSpeed, // 2
                suspectBehaviour.m_startingHealth, // 3
                suspectBehaviour.m_useUTurn, // 4
                suspectBehaviour.m_cooldownUTurn, // 5
                suspectBehaviour.m_useFakeTurn, //6
                suspectBehaviour.m_cooldownFakeTurn, //7
                suspectBehaviour.m_usePlayerRamming, // 8
                suspectBehaviour.m_cooldownPlayerRamming, // 9
                suspectBehaviour.m_useReverseMove, // 10
                suspectBehaviour.m_cooldownReverseMove, // 11
                suspectBehaviour.m_useTurboBoost, // 12
                suspectBehaviour.m_cooldownTurboBoost, // 13
                suspectBehaviour.m_turboBoostSpeed, // 14
                suspectBehaviour.m_turboBoostTime, // 15
                suspectBehaviour.m_useShotAtPlayer, // 16
                suspectBehaviour.m_cooldownShotAtPlayer, // 17
                suspectBehaviour.m_useBombAtPlayer, // 18
                suspectBehaviour.m_cooldownBombAtPlayer, // 19
                suspectBehaviour.m_bombDamage, //20
                suspectBehaviour.m_useShotInTheAir, // 21
                suspectBehaviour.m_cooldownShotInTheAir, // 22
                suspectBehaviour.m_useRunAfterHit, // 23
                suspectBehaviour.m_runAfterHitSpeed, // 24
                suspectBehaviour.m_useWeaving, // 25
                suspectBehaviour.m_useRacerBehaviour, // 26
                suspectBehaviour.m_canDoCrossCountry, // 27
                suspectBehaviour.m_crossCountryChance, // 28
                suspect.m_suspectPrefab[0], // 29
                (bool specialEnding, int index) => OnSuspectDefeated(specialEnding, index), // 30
                suspectBehaviour.m_escapeRadius, // 31
                () => OnSuspectEscaped(), // 32
                suspectBehaviour.m_intimidateRadius, // 33
                suspectBehaviour.m_intimidateTime, // 34
                suspectBehaviour.m_stopTime, // 35
                suspectBehaviour.m_nearPlayerRadius, // 36
                false, //37
                null, //38
                coordinate, // 39
                false,    //40
                suspectBehaviour.m_damageToPlayer,
                suspectBehaviour.m_startingHealthPercentage, 
                () => OnTargetReached(),
                suspectBehaviour.m_rankHealthFactor,
                suspectBehaviour.m_rankSpeedFactor,
                suspectBehaviour.m_rankDamageFactor,
                suspectBehaviour.m_rankBombFactor
                );

            // The new suspect's index is taken as the vehicle count minus one, so no vehicle may
            // be added between the create call and this line.
            int vehicleIndex = MonoSingleton<TrafficManager>.Instance.GetNumberOfVehicles() - 1;
            m_objectiveSpecialVehicles.Add(vehicleIndex);
            m_suspectCount++;
        }
        if (m_showArrowsToSuspects)
        {
            // Arrows are keyed by traffic vehicle index so OnUpdate and OnSuspectDefeated can find
            // them.
            foreach (int idx in MonoSingleton<TrafficManager>.Instance.GetSuspectsIndex())
            {
                m_indexArrow[idx] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(VehicleType.Suspect);
            }
        }
        if (m_useSpecialTarget && m_arrowToSpecialTarget)
        {
            m_indexArrow[m_specialTargetArrowIndex] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(VehicleType.EscortMe);
        }
        // Refreshes the counter with the reset defeat count.
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_capturesToSucceed, m_defeatedSuspects, m_playerWinsInSpecialTarget);
    }

    public override Vector3 GetNearestTarget()
    {
        // Once the objective has ended, points at the suspect recorded as last defeated instead of
        // searching for the nearest one.
        return m_isObjectiveEnded ? MonoSingleton<TrafficManager>.Instance.getVehiclePosition (m_lastSuspectIndex) : MonoSingleton<TrafficManager>.Instance.GetNearestSuspectPos();
    }

    public override void OnUpdate()
    {
        if (m_showArrowsToSuspects)
        {
            foreach (int idx in MonoSingleton<TrafficManager>.Instance.GetSuspectsIndex())
            {
                // Repositions each suspect's arrow every frame.
                MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(MonoSingleton<TrafficManager>.Instance.getVehiclePosition(idx), m_indexArrow[idx]);

                // Unity's Vector3 equality is approximate, so this matches the suspect at the
                // nearest-suspect position; with the helicopter enhancer active a route to it is
                // requested, and GetPath reuses its cached route while it still fits.
                if (GetNearestTarget() == MonoSingleton<TrafficManager>.Instance.getVehiclePosition(idx) && MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
                {
                    GetPath(idx);
                }
            }
        }

        if (m_useSpecialTarget && m_arrowToSpecialTarget)
        {
            MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(m_specialTargetPos, m_indexArrow[m_specialTargetArrowIndex]);
        }
        // Skipped after a win or a loss, so completion through the goal fires at most once.
        if (m_useSpecialTarget && m_playerWinsInSpecialTarget && !m_isObjectiveEnded && !m_isObjectiveLost)
        {
            var playerPos = MissionHandler.s_playerTransform.position;
            playerPos.y = 0.0f;
            bool inTarget;
            float d;
            if (m_specialTargetForward == Vector3.zero)
            {
                // Compares squared values to avoid a square root; with radius 10 the player wins
                // when the squared distance is under 100.
                d = (playerPos - m_specialTargetPos).sqrMagnitude;
                inTarget = d < m_specialTargetRadius * m_specialTargetRadius;
            }
            else
            {
                // The third argument is the direction from the left end point to the right one,
                // not the right end point itself; with line distance 2.5 the limit is 6.25.
                d = MonoSingleton<TrafficManager>.Instance.SqrDistanceToSegment(playerPos, m_specialTargetPointLeft, m_specialTargetPointRight - m_specialTargetPointLeft);
                inTarget = d < m_specialTargetLineDist * m_specialTargetLineDist;
            }
            
            if (inTarget)
            {
                m_isObjectiveEnded = true;
                OnObjectiveCompleted();
            }
        }
    }

    /// <summary>
    /// Called back by TrafficManager for each suspect stopped, with that suspect's vehicle index.
    /// </summary>
    void OnSuspectDefeated(bool specialEnding, int index)
    {
        m_defeatedSuspects++;

        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_capturesToSucceed, m_defeatedSuspects, m_playerWinsInSpecialTarget);


        // Only a crashed suspect loses its arrow here; its dictionary entry stays until the
        // objective completes.
        if (MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(index).wasCrashed)
        {
            if (m_indexArrow.ContainsKey(index))
            {
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[index]);
            }
        }

        // Reaching the required count removes every arrow, goal arrow included, and records this
        // suspect for GetNearestTarget and DeactivateLastVehicle.
        if (m_defeatedSuspects >= m_capturesToSucceed)
        {
            foreach (var arrow in m_indexArrow.Values)
            {
                MonoSingleton<HUDManager>.Instance.DeleteArrow(arrow);
            }

            m_indexArrow.Clear();

            m_isObjectiveEnded = true;
            m_lastSuspectIndex = index;
            OnObjectiveCompleted();
        }
    }

    void OnSuspectEscaped()
    {
        // Fails once the suspects left drop below the captures still needed; with 3 spawned, 2
        // required and none defeated, the first escape leaves 2, which is not below 2, and the
        // second leaves 1, which fails.
        m_suspectCount--;
        //We check if you lost the objective hard
        if (m_suspectCount < m_capturesToSucceed - m_defeatedSuspects)
        {
            m_isObjectiveLost = true;
            OnObjectiveFailed();
        }
    }

    /// <summary>
    /// Called back each time a suspect reaches the goal.
    /// </summary>
    void OnTargetReached()
    {
        m_reachSpecialTargetCounter++;
        // The exact equality fires the loss once, on the suspect that reaches the threshold; a
        // threshold of 0 never fires.
        if (m_useSpecialTarget && m_enemiesToLoseInSpecialTarget > 0 &&
            m_reachSpecialTargetCounter == m_enemiesToLoseInSpecialTarget)
        {
            m_isObjectiveLost = true;
            // Set before OnObjectiveFailed so the failure is recorded as a lost race.
            MonoSingleton<MissionHandler>.Instance.FinishStatus = EFinishStatus.eLoseByRace;
            OnObjectiveFailed();
        }
    }

    public override void DeactivateLastVehicle()
    {
        // Uses the index stored when the final defeat completed the objective.
        TrafficManager.TrafficVehicleInfo vehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(m_lastSuspectIndex);
        MonoSingleton<TrafficManager>.Instance.DeactivateVehicle(vehicleInfo, true);
    }
    
    public override void DeactivateObjectiveVehicles()
    {
        // Hands each spawned suspect to TrafficManager for a delayed ending rather than removing
        // it at once.
        for (int i = 0; i < m_objectiveSpecialVehicles.Count; i++)
        {
            var idx = m_objectiveSpecialVehicles[i];
            MonoSingleton<TrafficManager>.Instance.SetVehicleDelayedEnding(idx);
        }
        // Clearing makes a second call do nothing.
        m_objectiveSpecialVehicles.Clear();
    }

    /// <summary>
    /// Editor drawing of every candidate placement, not only the selected ones, plus the goal.
    /// </summary>
    private void OnDrawGizmos()
    {
        //////////////////////////////
        //SUSPECTS SPAWN POSITIONS   // <-- PINTO EL HANDLECOORDINATES DELOS POSIBLES PERIMSUSPECTS
        /////////////////////////////
        foreach(var spawnerInfo in m_suspectSpawnerList)
        {
            for (int i = 0; i < spawnerInfo.m_suspectConfig.Length; i++) // --> Numero total de spawners de este tipo
            {
                

                // A red cube marks the placement, a red sphere the escape radius and a yellow
                // sphere the intimidate radius.
                Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.6f);
                Gizmos.DrawCube(spawnerInfo.m_suspectConfig[i].m_suspectCoordinates.GetWorldPosition(transform), Vector3.one * 6);

                // Radii come from the first prefab of the entry, falling back to defaults as in
                // OnActivateObjective.
                var suspectBehaviour = spawnerInfo.m_suspectPrefab[0].GetComponent<SuspectTrafficGameObject>().m_suspectBehavior;

                if (suspectBehaviour == null)
                {
                    suspectBehaviour = SuspectBehaviourConfig.DefaultValue();
                }

                Gizmos.DrawWireSphere(spawnerInfo.m_suspectConfig[i].m_suspectCoordinates.GetWorldPosition(transform), suspectBehaviour.m_escapeRadius);
                Gizmos.color = new Color(1.0f, 0.92f, 0.016f, 0.6f);
                Gizmos.DrawWireSphere(spawnerInfo.m_suspectConfig[i].m_suspectCoordinates.GetWorldPosition(transform), suspectBehaviour.m_intimidateRadius);
            }
        }

        if (m_useSpecialTarget)
        {
            Gizmos.color = new Color (0.1f, 1.0f, 0.1f, 0.6f);
            // A circle for a point goal, matching the test in OnUpdate.
            if (m_specialTargetForward == Vector3.zero)
            {
                var targetPoint = m_specialTargetPos;
                targetPoint.y = 0.0f;
                Gizmos.DrawWireSphere(targetPoint, m_specialTargetRadius);
            }
            else
            {
                // Repeats the finish line computation of OnActivateObjective on local copies, so
                // drawing leaves the serialized fields untouched.
                var dir = m_specialTargetForward;
                dir.y = 0.0f;
                dir.Normalize();
                Vector3 targetPoint = m_specialTargetPos;
                var targetLineDir = new Vector3(dir.z, 0.0f, -dir.x);
                targetLineDir *= m_specialTargetLineLength * 0.5f;
                // The same line is drawn at three heights, 0.05, 0.5 and 1.
                targetPoint.y = 0.05f;
                Gizmos.DrawLine(targetPoint - targetLineDir, targetPoint + targetLineDir);
                targetPoint.y = 0.5f;
                Gizmos.DrawLine(targetPoint - targetLineDir, targetPoint + targetLineDir);
                targetPoint.y = 1.0f;
                Gizmos.DrawLine(targetPoint - targetLineDir, targetPoint + targetLineDir);
            }
        }
    }
}
