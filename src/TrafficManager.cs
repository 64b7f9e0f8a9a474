/*
 * Holds the traffic system's state as one singleton component and advances it each physics step.
 * Fixed-size arrays, each paired with a counter, hold tiles, lights, paths, points and vehicles.
 * Tables for T, short-T and X junctions give each light state's duration, the entries it blocks,
 * and its rule and unsafe point lists. FixedUpdate does nothing while the system is inactive or
 * the game is paused. Otherwise it resolves the player car once and refreshes the player's speed,
 * then runs the spike, light, vehicle and instance updates in that order. Public helpers spawn
 * reward and health objects at random path points and test whether the spiked vehicle is close and
 * ahead of the player.
 */
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
    /// <summary>
    /// Kept squared so it can be compared with sqrMagnitude without a square root; 65 squared is
    /// 4225.
    /// </summary>
    private const float c_enteringScreenSqrDistance = 65 * 65;
    /// <summary>
    /// 70 squared is 4900, larger than the entering value, which leaves a 65 to 70 unit band
    /// between the two thresholds.
    /// </summary>
    private const float c_exitingScreenSqrDistance = 70 * 70;
    private const float m_trafficTileSizeX = 20;
    private const float m_trafficTileSizeZ = 20;
    /// <summary>
    /// 10000 is beyond every index of the 500-slot vehicle array, so this id cannot equal a real
    /// vehicle slot.
    /// </summary>
    private const int m_playerCarFakeId = 10000;
    private const int m_maxNumberOfVehicles = 300;
    private const float m_distanceToLinkPoints = 0.1f;
    private const int m_maxNumberOfLanes = 10;
    private const float m_minTopSpeed = 10;
    private const float m_maxTopSpeed = 18;
    private const float m_trafficTimeToAccelerate = 2;
    private const float m_trafficTimeToBrake = 0.2f;
    private const float m_suspectAccelerateTime = 2;
    private const float m_suspectBrakeTime = 0.5f;
    private const float m_reachTargetDistance = 2.5f;
    private const float m_stopDistance = 5;
    private const float m_turnSpeedDegrees = 160;
    private const float m_suspectTurnSpeedDegrees = 180;
    private const float m_trafficLightSoftBlockTime = 2;
    private const float m_vehicleBroadDistance = 11;
    private const float m_vehicleVisionAngle = 21;
    private const float m_playerDetectionDistance = 12f;
    private const float m_visionAngleToSeePlayer = 25.0f;
    private const float m_defaultPlayerForceFactor = 2.5f;
    private const float m_defaultPlayerForceRadius = 10f;
    /// <summary>
    /// Starts at -1 and is not set anywhere in this file.
    /// </summary>
    private int m_numberOfVehiclesHint = -1;

    /// <summary>
    /// Each array below is allocated once at its declared capacity, and its paired counter tracks
    /// how many leading slots are in use.
    /// </summary>
    private TrafficTileInfo[] m_trafficTileArray = new TrafficTileInfo[1000];
    private int m_trafficTileCounter;

    private PFTrafficTileInfo[] m_pathfindTileArray = new PFTrafficTileInfo[1000];

    private TrafficLightInfo[] m_trafficLightArray = new TrafficLightInfo[250];
    private int m_trafficLightCounter;

    private TrafficPathInfo[] m_trafficPathArray = new TrafficPathInfo[2000];
    private int m_trafficPathCounter;

    private TrafficMegaPathInfo[] m_trafficMegaPathArray = new TrafficMegaPathInfo[500];
    private int m_trafficMegaPathCounter;

    private TrafficPointInfo[] m_trafficPointGlobalArray = new TrafficPointInfo[6000];
    private int m_trafficPointCounter;

    private TrafficLinkPointInfo[] m_trafficLinkPointGlobalArray = new TrafficLinkPointInfo[4000];
    private int m_linkPointArrayCounter;

    private Dictionary<int, PathfindResult> m_pathfindResultDictionary = new Dictionary<int, PathfindResult>();
    private int m_pathfindResultValidId = 0;
    private int m_playerLastValidTileId = -1;
    private List<int> m_pathfindTargetVehicles = new List<int>();
    private int m_pathfindTargetTileId = -1;
    private float m_pathfindTargetTimer;

    private TrafficSpecialPathInfo[] m_trafficSpecialPathArray = new TrafficSpecialPathInfo[100];
    private int m_trafficSpecialPathCounter;

    private TrafficSpecialPointInfo[] m_trafficSpecialPointArray = new TrafficSpecialPointInfo[300];
    private int m_trafficSpecialPointCounter;

    private TrafficVehicleInfo[] m_trafficVehicleArray = new TrafficVehicleInfo[500];
    private int m_trafficVehicleCounter;

    private SpecialBehaviour[] m_dynamicBehaviourList = new SpecialBehaviour[10];

    private Transform m_targetTriggerInstaKill;

    public GameObject m_missionReward;
    public GameObject m_missionHealthObject;
    public float m_invincibleTime = 1f;
    
    public GameObject[] m_NpcPrefabs;
    public GameObject m_pursuitHealthBarPrefab;
    public GameObject m_intimidateHealthBarPrefab;
    public GameObject m_escortHealthBarPrefab;
    public GameObject m_suspectIndicatorDecalPrefab;
    public GameObject m_escortIndicatorDecalPrefab;
    public GameObject m_attackerIndicatorDecalPrefab;
    public GameObject m_intimidateDecalPrefab;

    public Mesh m_vehicleGizmoMesh;
    public Vector3 m_vehicleGizmoScale;
    public bool m_showTargetGizmo;
    public bool m_showBlockZoneGizmo;
    public bool m_showTileInfoGizmo;
    public bool m_showCarIdGizmo;
    public bool m_showPathfindGizmo;
    public bool m_showSpecialPathGizmo;

    public float m_maxPlayerAirTime = 8.0f;
    public float m_minSpeedHitNormalTraffic = 3.5f;
    public float m_minSpeedHitSpecialTraffic = 3.5f;

    [SerializeField] private int m_maxSuspectEvolRank = 99;
    [SerializeField] private float m_suspectEvolHealthFactor = 2f;
    [SerializeField] private float m_suspectEvolSpeedFactor = 1.25f;
    [SerializeField] private float m_suspectEvolDamageFactor = 1.5f;
    [SerializeField] private float m_suspectEvolBombFactor = 1.5f;

    int m_trafficPrefabIndex;

    private bool m_trafficSystemIsActive;
    private bool m_trafficSmoothing = true;

    /// <summary>
    /// The default corners span 20000 units on each axis, centered on the origin.
    /// </summary>
    private Vector2 m_areaBLCorner = new Vector2(-10000, -10000);
    private Vector2 m_areaURCorner = new Vector2(10000, 10000);

    private Bounds m_levelBounds;
    private int m_levelTilesInX;
    private int m_levelTilesInZ;

    /// <summary>
    /// Per-cell grids of 100 by 70: a tile id as a short, a car count as a byte, and up to 20 car
    /// ids per cell in the third dimension.
    /// </summary>
    private short[,] m_matrixTileId = new short[100, 70];
    private byte[,] m_trafficNumCarsInTile = new byte[100, 70];
    /// <summary>
    /// A byte count can reach 255, but each cell has only 20 id slots.
    /// </summary>
    private short[,,] m_trafficCarsInTile = new short[100, 70, 20];
    private int m_validEscortId = -1;
    private Vector3 m_escortPosition;

    private bool m_playerInfoIsValid;
    private Transform m_playerTransform;
    private CarController m_playerCarController;
    private CarUserControl m_playerCarUserControl;
    private float m_playerCarSpeed;
    private float m_pitManeuverNearestVehicleSqrDistance;

    /// <summary>
    /// Up to 50 bounds and 150 path ids, with counters giving how many leading entries are filled.
    /// </summary>
    private Bounds[] m_blockZoneArray = new Bounds[50];
    private int m_blockZoneCounter;
    private int[] m_blockedPathsArray = new int[150];
    private int m_blockedPathsCounter;
    private bool m_forceCheckBlockedExits;
    private bool m_forceNoBlockExpansion;
    private List<int> m_fullBlockTileIdList = new List<int>();
    /// <summary>
    /// A single instance created once and kept for reuse, not allocated per call.
    /// </summary>
    private TrafficVehicleInfo m_vehicleInfoBuffer = new TrafficVehicleInfo();
    private List<int> m_checkVehiclesCollisionList = new List<int>();

    private bool m_playerWinsInGoalTarget;
    public bool PlayerWinsInGoalTarget { get { return m_playerWinsInGoalTarget; } }
    private bool m_useGoalTarget;
    private bool m_pathfindToGoalTarget;
    private Vector3 m_goalTargetPos;
    private Vector3 m_goalTargetForward;
    private float m_goalTargetRadius;

    private Vector3 m_goalTargetPointLeft;
    private Vector3 m_goalTargetPointRight;
    private float m_goalTargetLineDist;

    private bool m_useRubberBanding;
    private float m_rubberBandingPlayerOffset;
    private float m_rubberBandingPlayerSpeedFactor;

    private bool m_enemiesStopInGoalTarget;

    private bool m_canUseSpecialPaths = true;

    private int m_maxCollisionChecks;

    /// <summary>
    /// Non-generic ArrayLists, so anything read from them must be cast back to its element type.
    /// </summary>
    private ArrayList m_suspectIndex = new ArrayList();
    private ArrayList m_attackersIndex = new ArrayList();

    private int m_escortId = 0;

    private bool m_puStopTraffic;

    private int m_idVehicleSpikes = -1;
    private float m_vehicleSpikesSqrDistance;
    private Vector3 m_vehiclePositionSpikes;

    /// <summary>
    /// Non-generic hashtables that accept keys and values of any type.
    /// </summary>
    private Hashtable m_spikedCars = new Hashtable();
    private Hashtable m_spikedCarsVfx = new Hashtable();

    private float m_respectTime = 0f;
    [SerializeField][Tooltip("Time delta needed to grant Escorting Bonus")] private float m_respectIntervale = 1f;
    private float m_respectInitialValue = 0f;

    /// <summary>
    /// One entry per junction point: six for both T layouts and eight for X, matching the column
    /// counts of the block tables below.
    /// </summary>
    int[] m_laneNumberJunctionT = {2, 2, 2, 2, 2, 2};
    int[] m_laneNumberJunctionTShort = {2, 2, 1, 1, 2, 2};
    int[] m_laneNumberJunctionX = {2, 2, 2, 2, 2, 2, 2, 2};

    float[] m_laneDistanceJunctionT = {4, 4, 4, 4, 4, 4};
    float[] m_laneDistanceJunctionTShort = {4, 4, 4, 4, 4, 4};
    float[] m_laneDistanceJunctionX = {4, 4, 4, 4, 4, 4, 4, 4};

    /// <summary>
    /// One duration per light state, with as many entries as the block and rule tables have rows. T
    /// states total 8+2+8+2+8+2 = 30 and X states total 8+2+8+2 = 20. The short T has a single
    /// state of 100000.
    /// </summary>
    float[] m_stateTimeJunctionT = {8, 2, 8, 2, 8, 2};
    float[] m_stateTimeJunctionTShort = {100000};
    float[] m_stateTimeJunctionX = {8, 2, 8, 2};

    /// <summary>
    /// Rows follow the six T states and columns follow the six T junction points. True marks a
    /// point as blocked in that state.
    /// </summary>
    bool[,] m_stateBlockJunctionT =
    {
        {false, false, true, false, false, false},
        {true, false, true, false, true, false},
        {false, false, false, false, true, false},
        {true, false, true, false, true, false},
        {true, false, false, false, false, false},
        {true, false, true, false, true, false},
    };

    bool[,] m_stateBlockJunctionTShort =
    {
        {false, false, true, false, false, false},
    };

    /// <summary>
    /// Four rows for the four X states, eight columns for the eight X points.
    /// </summary>
    bool[,] m_stateBlockJunctionX =
    {
        {false, false, true, false, false, false, true, false},
        {true, false, true, false, true, false, true, false},
        {true, false, false, false, true, false, false, false},
        {true, false, true, false, true, false, true, false},
    };

    /// <summary>
    /// Indexed by T state (six rows) and a second index of two. Rows holding only -1 carry no point
    /// ids for that state.
    /// </summary>
    int[,][] m_junctionTRulePoint0 =
    {
        {new[] {50}, new[] {51, 31}},
        {new[] {-1}, new[] {-1}},
        {new[] {30}, new[] {31}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
    };

    int[,][] m_junctionTRulePoint2 =
    {
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {10}, new[] {11, 51}},
        {new[] {-1}, new[] {-1}},
        {new[] {50}, new[] {51}},
        {new[] {-1}, new[] {-1}},
    };

    int[,][] m_junctionTRulePoint4 =
    {
        {new[] {10}, new[] {11}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {30}, new[] {31, 11}},
        {new[] {-1}, new[] {-1}},
    };

    /// <summary>
    /// The short T has one state, so each of these tables has a single row.
    /// </summary>
    int[,][] m_junctionTShortRulePoint0 =
    {
        {new[] {50}, new[] {51}},
    };

    int[,][] m_junctionTShortRulePoint2 =
    {
        {new[] {-1}},
    };

    int[,][] m_junctionTShortRulePoint4 =
    {
        {new[] {10}, new[] {11}},
    };

    /// <summary>
    /// X tables have four rows, one per X light state.
    /// </summary>
    int[,][] m_junctionXRulePoint0 =
    {
        {new[] {50}, new[] {51, 31}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
    };

    int[,][] m_junctionXRulePoint2 =
    {
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {70}, new[] {71, 51}},
        {new[] {-1}, new[] {-1}},
    };

    int[,][] m_junctionXRulePoint4 =
    {
        {new[] {10}, new[] {11, 71}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
    };

    int[,][] m_junctionXRulePoint6 =
    {
        {new[] {-1}, new[] {-1}},
        {new[] {-1}, new[] {-1}},
        {new[] {30}, new[] {31, 11}},
        {new[] {-1}, new[] {-1}},
    };

    /// <summary>
    /// Point id lists per state. In every row shown the two columns hold the same list, and the
    /// longer lists fall on the short states (rows 1, 3 and 5).
    /// </summary>
    int[,][] m_junctionTRuleUnsafeP0 =
    {
        {new[] {50, 51}, new[] {50, 51}},
        {new[] {30, 31, 50, 51}, new[] {30, 31, 50, 51}},
        {new[] {30, 31}, new[] {30, 31}},
        {new[] {30, 31, 50, 51}, new[] {30, 31, 50, 51}},
        {new[] {30, 31}, new[] {30, 31}},
        {new[] {30, 31, 50, 51}, new[] {30, 31, 50, 51}},
    };

    int[,][] m_junctionTRuleUnsafeP2 =
    {
        {new[] {50, 51}, new[] {50, 51}},
        {new[] {10, 11, 50, 51}, new[] {10, 11, 50, 51}},
        {new[] {50, 51}, new[] {50, 51}},
        {new[] {10, 11, 50, 51}, new[] {10, 11, 50, 51}},
        {new[] {50, 51}, new[] {50, 51}},
        {new[] {10, 11, 50, 51}, new[] {10, 11, 50, 51}},
    };

    int[,][] m_junctionTRuleUnsafeP4 =
    {
        {new[] {10, 11}, new[] {10, 11}},
        {new[] {10, 11, 30, 31}, new[] {10, 11, 30, 31}},
        {new[] {10, 11}, new[] {10, 11}},
        {new[] {10, 11, 30, 31}, new[] {10, 11, 30, 31}},
        {new[] {30, 31}, new[] {30, 31}},
        {new[] {10, 11, 30, 31}, new[] {10, 11, 30, 31}},
    };

    int[,][] m_junctionTShortRuleUnsafeP0 =
    {
        {new[] {50, 51, 30}, new[] {50, 51, 30}},
    };

    int[,][] m_junctionTShortRuleUnsafeP2 =
    {
        {new[] {50, 51}},
    };

    int[,][] m_junctionTShortRuleUnsafeP4 =
    {
        {new[] {10, 11}, new[] {10, 11}},
    };

    /// <summary>
    /// X counterpart of the unsafe lists, with four rows. The odd rows list the ids of three other
    /// approaches, where the even rows list only one pair.
    /// </summary>
    int[,][] m_junctionXRuleUnsafeP0 =
    {
        {new[] {50, 51}, new[] {50, 51}},
        {new[] {30, 31, 50, 51, 70, 71}, new[] {30, 31, 50, 51, 70, 71}},
        {new[] {30, 31}, new[] {30, 31}},
        {new[] {30, 31, 50, 51, 70, 71}, new[] {30, 31, 50, 51, 70, 71}},
    };

    int[,][] m_junctionXRuleUnsafeP2 =
    {
        {new[] {50, 51}, new[] {50, 51}},
        {
            new[] {10, 11, 50, 51, 70, 71},
            new[] {10, 11, 50, 51, 70, 71}
        },
        {new[] {70, 71}, new[] {70, 71}},
        {
            new[] {10, 11, 50, 51, 70, 71},
            new[] {10, 11, 50, 51, 70, 71}
        },
    };

    int[,][] m_junctionXRuleUnsafeP4 =
    {
        {new[] {10, 11}, new[] {10, 11}},
        {new[] {10, 11, 30, 31, 70, 71}, new[] {10, 11, 30, 31, 70, 71}},
        {new[] {70, 71}, new[] {70, 71}},
        {new[] {10, 11, 30, 31, 70, 71}, new[] {10, 11, 30, 31, 70, 71}},
    };

    int[,][] m_junctionXRuleUnsafeP6 =
    {
        {new[] {10, 11}, new[] {10, 11}},
        {new[] {10, 11, 30, 31, 50, 51}, new[] {10, 11, 30, 31, 50, 51}},
        {new[] {30, 31}, new[] {30, 31}},
        {new[] {10, 11, 30, 31, 50, 51}, new[] {10, 11, 30, 31, 50, 51}},
    };

    protected override void OnAwake()
    {

    }

    /// <summary>
    /// Only stores the flag. Nothing in this file reads it.
    /// </summary>
    public void StopTraffic(bool status)
    {
        m_puStopTraffic = status;
    }

    private void FixedUpdate()
    {
        // Nothing moves while the system is off or the game is paused, and player lookup is also
        // skipped then.
        if (!m_trafficSystemIsActive || MonoSingleton<PauseManager>.Instance.IsPaused)
        {
            return;
        }

        // Retried each step until a player transform exists with both car components. Once set,
        // this file never clears the flag.
        if (!m_playerInfoIsValid)
        {
            if (MissionHandler.s_playerTransform != null)
            {
                // The transform is stored even if the component checks below fail, so it may be
                // assigned while the flag stays false.
                m_playerTransform = MissionHandler.s_playerTransform;
                m_playerCarController = MissionHandler.s_playerTransform.GetComponent<CarController>();
                m_playerCarUserControl = MissionHandler.s_playerTransform.GetComponent<CarUserControl>();

                // ReferenceEquals tests for a true null reference and skips Unity's overloaded
                // null check, which also treats destroyed objects as null.
                if (!ReferenceEquals(m_playerCarController, null) && !ReferenceEquals(m_playerCarUserControl, null))
                {
                    m_playerInfoIsValid = true;
                }
            }
        }

        float timeDelta = Time.fixedDeltaTime;

        // Refreshed before the update calls below, so it holds this step's speed. Without valid
        // player info, the last value is kept and the updates still run.
        if (m_playerInfoIsValid)
        {
            m_playerCarSpeed = m_playerCarController.CurrentVelocity.magnitude;
        }

        // The four updates always run in this order within one physics step, each with the fixed
        // step length.
        UpdateSpikeTarget();
        UpdateTrafficLightState(timeDelta);
        UpdateTrafficVehicles(timeDelta);
        UpdateVehiclesInstances();
    }

    // Aditional Suspect functionalities
    public bool SpikesPlayerToSuspect()
    {
        float Player_vehicle_distance_check = 20f;
        // Offset from the player to the spiked vehicle, flattened to the ground plane so height
        // differences do not count. This needs m_playerTransform, which FixedUpdate fills once a
        // player transform exists.
        Vector3 SpikedVehicle = GetSpikeVehiclePosition() - m_playerTransform.position;
        SpikedVehicle.y = 0;
        // Compares squared lengths, against 400. For an offset of (12, 0, 16), sqrMagnitude is
        // 400, which is not greater, so the check passes.
        if (SpikedVehicle.sqrMagnitude > Player_vehicle_distance_check * Player_vehicle_distance_check)
        {
            return false;
        }

        float Player_vehicle_angle_check = 50f;
        // Angle between the player's forward vector and the flattened offset, in degrees from 0 to
        // 180. With forward along +z, the offset (12, 0, 16) gives about 36.9 degrees, under 50,
        // so the method returns true. Forward itself is not flattened.
        float AngleFrontPlayer = Vector3.Angle(m_playerTransform.forward, SpikedVehicle);
        if (AngleFrontPlayer < Player_vehicle_angle_check)
        {
            return true;
        }
        return false;
    }

    public void SpawnRewardTrigger()
    {
        GameObject clone = Instantiate(m_missionReward);
        List<Vector3> randomPositionList = new List<Vector3>();
        // Asks for one point with zero separation and places the clone at the first one returned.
        GetRandomPathPoints(1, randomPositionList, 0);
        clone.transform.position = randomPositionList[0];
    }

    public void SpawnMissionHealthPrefabs( int numberOfObjects, float separationDistance ,Transform mission)
    {
        // A zero or negative count, or no prefab assigned, exits before any path points are
        // requested.
        if ( numberOfObjects <= 0 )
        {
            return;
        }

        if ( m_missionHealthObject == null )
        {
            return;
        }
        List<Vector3> randomPositionList = new List<Vector3>();
        // The returned count can be lower than the number requested. For example, asking for 5 and
        // getting 3 back creates only 3 objects.
        int totalAdded = GetRandomPathPoints(numberOfObjects, randomPositionList, separationDistance);

        if ( totalAdded <= 0 )
        {
            return;
        }

        for ( int i = 0; i < totalAdded; i++ )
        {
            GameObject clone = Instantiate(m_missionHealthObject);
            clone.transform.position = randomPositionList[i];
            // Parenting makes each clone follow the mission transform, and Unity destroys children
            // along with their parent.
            clone.transform.SetParent( mission );
        }
    }
}
