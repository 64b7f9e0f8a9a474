/*
 * Places AI vehicles on lanes, applies the spike power-up to suspects, plans tile routes for
 * vehicles and runs each suspect's special-behaviour state machine, all over the shared point,
 * path, tile and vehicle arrays. Spiking halves a vehicle's default top speed, keeps the original
 * speed in m_spikedCars and parents an effect object to the car in m_spikedCarsVfx. Route planning
 * gives some tiles temporary costs in PathFindManager, runs FindPath, sets those costs back to 0,
 * then reads the father links to build or measure the route. Special behaviours run in a cycle:
 * StartSpecialBehaviour sets a timer and overrides, UpdateSpecialBehaviour restores defaults and
 * enters Cooldown when the timer ends, then returns to None and picks the next enabled behaviour
 * in turn.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

// TrafficManager

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
    /// <summary>
    /// Recomputes the vehicle's laneOffset, targetPos and cached squared distance toward its
    /// current target point. Vehicles in SurpriseEnding or CrossCountry are skipped and keep their
    /// old target.
    /// </summary>
    void UpdateLaneInfo(TrafficVehicleInfo vehicle)
    {
        if (vehicle.controlState == VehicleControlState.SurpriseEnding || vehicle.specialBehaviour == SpecialBehaviour.CrossCountry)
        {
            return;
        }

        int targetPointId = vehicle.targetPointId;

        int pointId;
        bool enteringAJunction = false;
        // A linked target point takes its lane layout from the point it links to. When that point
        // enters a junction, a fixed layout of 2 lanes 4 units apart is used instead of the path's
        // own values.
        if (m_trafficPointGlobalArray[targetPointId].isLinked)
        {
            pointId = m_trafficPointGlobalArray[targetPointId].linkPointId;
            enteringAJunction = m_trafficPointGlobalArray[pointId].pointType == NodeType.EnterJunction;
        }
        else
        {
            pointId = targetPointId;
        }

        int pathId = m_trafficPointGlobalArray[pointId].pathId;

        int numberOfLanes;
        float distanceBetweenLanes;

        if (enteringAJunction)
        {
            numberOfLanes = 2;
            distanceBetweenLanes = 4f;
        }
        else
        {
            numberOfLanes = m_trafficPathArray[pathId].numberOfLanes;
            distanceBetweenLanes = m_trafficPathArray[pathId].distanceBetweenLanes;
        }

        TrafficRoadType tileType = m_trafficTileArray[vehicle.trafficTileId].roadType;

        bool isJunctionTurn = vehicle.inAJunction && vehicle.turningInAJunction;

        float laneLateralOffset;
        float laneVerticalOffset;
        if (isJunctionTurn)
        {
            // Junction turn example with 2 lanes 4 apart: lateral = 0.5*4*1 = 2 and vertical
            // starts at 2, then loses m_distanceToLinkPoints. Unlike the straight branch, this
            // result is not clamped at zero.
            laneLateralOffset = 0.5f * distanceBetweenLanes * (numberOfLanes - 1);
            laneVerticalOffset = laneLateralOffset;
            if (laneVerticalOffset > 0f)
            {
                laneVerticalOffset -= m_distanceToLinkPoints;
            }
        }
        else
        {
            // Straight example with 3 lanes 4 apart: lateral = 0.5*4*3 = 6 and vertical = 0.5*4*2
            // = 4. A single lane gives vertical 0, so the adjustment below is skipped.
            laneLateralOffset = 0.5f * distanceBetweenLanes * numberOfLanes;
            laneVerticalOffset = 0.5f * distanceBetweenLanes * (numberOfLanes - 1);
            if (laneVerticalOffset > 0f)
            {
                // On a StraightBridge tile the vertical extent is set to 0. On other tiles it is
                // reduced by m_distanceToLinkPoints and clamped so it never goes negative.
                if (tileType == TrafficRoadType.StraightBridge)
                {
                    laneVerticalOffset = 0f;
                }
                else
                {
                    laneVerticalOffset -= m_distanceToLinkPoints;
                    if (laneVerticalOffset < 0f)
                    {
                        laneVerticalOffset = 0f;
                    }
                }
            }
        }

        // The two extents are passed with the vehicle to GetLaneOffsetFromPosition, which chooses
        // the offset stored on the vehicle.
        vehicle.laneOffset = GetLaneOffsetFromPosition(vehicle, laneLateralOffset, laneVerticalOffset);

        // The target position comes from the original target point's own position and forward
        // vector, not from the linked point used above for the lane layout.
        Vector3 pointPos = m_trafficPointGlobalArray[targetPointId].position;
        Vector3 pointForward = m_trafficPointGlobalArray[targetPointId].forward;

        vehicle.targetPos = GetTargetPosWithLaneOffset(pointPos, pointForward, vehicle.laneOffset);
        // The distance is cached squared so later comparisons need no square root.
        vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);
    }

    float GetPlayerRaceDistance()
    {
        // Measures the Manhattan distance in the XZ plane and ignores height. Example: goal
        // (10,0,0) and player (4,5,-3) give 6 + 3 = 9.
        return Mathf.Abs(m_goalTargetPos.x - m_playerTransform.position.x) + Mathf.Abs(m_goalTargetPos.z - m_playerTransform.position.z);
    }

    float GetVehicleRaceDistance(TrafficVehicleInfo vehicle)
    {
        // Uses the same XZ Manhattan metric as the player version, so a vehicle's race distance
        // can be compared with the player's.
        return Mathf.Abs(m_goalTargetPos.x - vehicle.position.x) + Mathf.Abs(m_goalTargetPos.z - vehicle.position.z);
    }

    public void SetTopSpeedToHalfToSuspect(int vehicleId, GameObject Vfx)
    {
        // Applies the spike only when the id is set, the vehicle is not already spiked, player
        // data is valid and the vehicle is within the power-up's squared spike range. The
        // WasSpiked check stops the speed from being halved twice.
        if (vehicleId != (-1))
        {
            if (WasSpiked(vehicleId) == false)
            {
                if (m_playerInfoIsValid)
                {
                    if ((m_trafficVehicleArray[vehicleId].position - m_playerTransform.position).sqrMagnitude < MonoSingleton<GameManager>.Instance.m_powerUpConfig.GetPUSpikeSqrDistance())
                    {
                        // Registration happens before halving so the stored speed is the unhalved
                        // one. Example: a default of 40 is recorded as 40, then the default
                        // becomes 20.
                        RegisterCarSpiked(vehicleId, m_trafficVehicleArray[vehicleId].defaultMaxSpeed, Vfx);

                        m_trafficVehicleArray[vehicleId].defaultMaxSpeed = m_trafficVehicleArray[vehicleId].defaultMaxSpeed * 0.5f;

                        // maxSpeed is also lowered right away. Any behaviour that later restores
                        // maxSpeed from defaultMaxSpeed will restore the halved value.
                        m_trafficVehicleArray[vehicleId].maxSpeed = m_trafficVehicleArray[vehicleId].defaultMaxSpeed;
                    }

                }

            }
        }
    }


    void RegisterCarSpiked(int vehicleID, float origMaxSpeed, GameObject Vfx)
    {
        // Records the vehicle's speed before spiking, keyed by vehicle id. Callers check WasSpiked
        // first, so each id is added only once while it is registered.
        m_spikedCars.Add(vehicleID, origMaxSpeed);

        //instanciar efecto sobre el auto! 
        GameObject newVfx = Instantiate(Vfx);

        // The effect copies the vehicle model's world pose. It is then parented with
        // worldPositionStays true, so it keeps that pose and follows the car. This needs the
        // vehicle's instance to exist.
        newVfx.transform.position = m_trafficVehicleArray[vehicleID].vehicleInstance.transform.position;
        newVfx.transform.rotation = m_trafficVehicleArray[vehicleID].vehicleInstance.transform.rotation;

        newVfx.transform.SetParent(m_trafficVehicleArray[vehicleID].vehicleInstance.transform, true);


        m_spikedCarsVfx.Add(vehicleID, newVfx);

    }


    public void UnregisterCarSpiked(int vehicleId)
    {       
        // Removes the spike record and hides the effect rather than destroying it. The vehicle's
        // speed is not changed here.
        m_spikedCars.Remove(vehicleId);

        GameObject go = m_spikedCarsVfx[vehicleId] as GameObject;

        go.SetActive(false);

        m_spikedCarsVfx.Remove(vehicleId);
    }


    //comprueba si se le dispico a un vehiculo
    public bool WasSpiked(int vehicleID)
    {
        // If the spike record has not been created, every vehicle counts as not spiked.
        if (m_spikedCars != null)
        {
            return m_spikedCars.Contains(vehicleID);
        }
        else
        {
            return false;
        }
    }


    public void LaunchSpike()
    {
        // Uses the vehicle whose id is held in m_idVehicleSpikes and consumes one spike item from
        // stock before the trigger is placed.
        TrafficVehicleInfo vehicle = GetVehicleInfo(m_idVehicleSpikes);

        //mira que aqui se consumen
        MonoSingleton<EnhancerItemStock>.Instance.ConsumeOne(EEnhancerItemId.PuInCallSpikeSticks);

        // The trigger object comes from the pool and is activated here, because a pooled instance
        // may come back inactive.
        GameObject Vfx = MonoSingleton<PoolSystem.PoolManager>.Instance.GetInstance(MonoSingleton<HUDManager>.Instance.m_triggerSpikePrefab);
        Vfx.SetActive(true);
        Transform tr = Vfx.transform;

        tr.position = vehicle.targetPos;

        Vector3 dirToTarget = vehicle.targetPos - vehicle.position;
        // Vector3.Angle returns an unsigned angle from 0 to 180 measured in 3D, so any height
        // difference between the two positions also changes it. Example: a direction of (1,0,0)
        // gives 90, which becomes a yaw of -90.
        float rotationAmountAngles = Vector3.Angle(new Vector3(0f, 0f, 1f), dirToTarget);

        tr.rotation = Quaternion.Euler(0f, -rotationAmountAngles, 0f);
    }

    public int GetSpikeEnemyId()
    {
        // Plain accessors for the chosen spiking vehicle and its squared spike distance, which are
        // kept elsewhere in the class.
        return m_idVehicleSpikes;
    }

    public float GetVehicleSpikesSqrDistance()
    {
        return m_vehicleSpikesSqrDistance;
    }

    // PATHFIND =================================================================================

    void TestPathfind(int vehicleId)
    {
        Vector3 startPos, endPos;

        // Plans a route from the vehicle's position to the player's. If the player is not on any
        // tile, nothing changes.
        startPos = m_trafficVehicleArray[vehicleId].position;
        endPos = m_playerTransform.position;

        int startTileId = m_trafficVehicleArray[vehicleId].trafficTileId;
        int endTileId = GetTileAtPos(endPos);
        if (endTileId < 0)
        {
            return;
        }

        SetVehiclePathfind(vehicleId, startTileId, endTileId, startPos, endPos);
    }

    void ClearVehiclePathfind(int vehicleId)
    {
        // Resets the follow index and drops the stored result, then marks the vehicle as having no
        // result with -1. Dictionary.Remove on a missing key, including -1, just returns false.
        m_trafficVehicleArray[vehicleId].pathfindListIndex = 0;

        m_pathfindResultDictionary.Remove(m_trafficVehicleArray[vehicleId].pathfindId);
        m_trafficVehicleArray[vehicleId].pathfindId = -1;
    }

    void ClearVehiclePathfind(TrafficVehicleInfo vehicle)
    {
        // Same reset as the id-based overload, applied through a vehicle reference.
        vehicle.pathfindListIndex = 0;

        m_pathfindResultDictionary.Remove(vehicle.pathfindId);
        vehicle.pathfindId = -1;
    }

    void FillBlockedTilesList(int vehicleId, int startTileId, List<int> blockTileIdList)
    {
        // Appends tile ids that route searches should treat as blocked. Nothing is removed from
        // the list and duplicates are not filtered.
        bool isJunctionTile = IsJunctionType(m_trafficTileArray[startTileId].roadType);

        if (isJunctionTile)
        {
            int targetPointId = m_trafficVehicleArray[vehicleId].targetPointId;

            int pathId = m_trafficTileArray[startTileId].pathId1;
            int firstPointId = m_trafficPathArray[pathId].firstPointId;
            int num = m_trafficPathArray[pathId].numberOfPoints;

            // Walks every point of the junction tile's first path. A point is kept only if it is
            // linked, not blocked, not an EnterJunction point and not the vehicle's current
            // target. It then adds the tile of the path it links to, skipping negative ids at each
            // step.
            for (int i = 0; i < num; ++i)
            {
                int pointId = firstPointId + i;

                if (m_trafficPointGlobalArray[pointId].isLinked)
                {
                    if (!m_trafficPointGlobalArray[pointId].isBlocked)
                    {
                        if (m_trafficPointGlobalArray[pointId].pointType != NodeType.EnterJunction)
                        {
                            if (pointId != targetPointId)
                            {
                                int linkedPoint = m_trafficPointGlobalArray[pointId].linkPointId;
                                if (linkedPoint >= 0)
                                {
                                    int linkedPath = m_trafficPointGlobalArray[linkedPoint].pathId;
                                    if (linkedPath >= 0)
                                    {
                                        if (m_trafficPathArray[linkedPath].trafficTileId >= 0)
                                        {
                                            blockTileIdList.Add(m_trafficPathArray[linkedPath].trafficTileId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        else
        {
            // Off a junction, only the tile of the path before the vehicle's current path is
            // added, when it exists.
            int pathId = m_trafficVehicleArray[vehicleId].pathId;
            int previousPathId = m_trafficPathArray[pathId].previousPathId;
            if (previousPathId >= 0)
            {
                if (m_trafficPathArray[previousPathId].trafficTileId >= 0)
                {
                    blockTileIdList.Add(m_trafficPathArray[previousPathId].trafficTileId);
                }
            }
        }
    }

    void SetVehicleFrontPathfind(int vehicleId, int startTileId, int endTileId, Vector3 startPos, Vector3 endPos, bool useFullBlockList = false)
    {
        // Back tiles get a cost of -1 and, when asked, the tiles in m_fullBlockTileIdList get a
        // cost of 10000, but only for the search. Both sets are reset after SetVehiclePathfind so
        // later searches do not see them.
        List<int> blockTileIdList = new List<int>();

        FillBlockedTilesList(vehicleId, startTileId, blockTileIdList);

        int listSize = blockTileIdList.Count;

        int restListSize = m_fullBlockTileIdList.Count;

        float cost;

        cost = -1f;
        for (int i = 0; i < listSize; ++i)
        {
            MonoSingleton<PathFindManager>.Instance.SetTileCost(blockTileIdList[i], cost);
        }

        if (useFullBlockList)
        {
            cost = 10000f;
            for (int i = 0; i < restListSize; ++i)
            {
                MonoSingleton<PathFindManager>.Instance.SetTileCostIfValid(m_fullBlockTileIdList[i], cost);
            }
        }


        // The route must be built while the overrides are active, because SetVehiclePathfind calls
        // FindPath itself.
        SetVehiclePathfind(vehicleId, startTileId, endTileId, startPos, endPos);

        if (useFullBlockList)
        {
            for (int i = 0; i < restListSize; ++i)
            {
                // Costs are reset to 0, not to earlier values, so any cost these tiles had before
                // this call is lost.
                MonoSingleton<PathFindManager>.Instance.SetTileCostIfValid(m_fullBlockTileIdList[i], 0f);
            }
        }

        for (int i = 0; i < listSize; ++i)
        {
            MonoSingleton<PathFindManager>.Instance.SetTileCost(blockTileIdList[i], 0f);
        }
    }

    void SetVehiclePathfind(int vehicleId, int startTileId, int endTileId, Vector3 startPos, Vector3 endPos)
    {
        // Leaves the vehicle's existing result untouched when either tile is invalid or both tiles
        // are the same. A failed FindPath also leaves it untouched.
        if (startTileId < 0 || endTileId < 0 || startTileId == endTileId)
        {
            return;
        }

        bool res = MonoSingleton<PathFindManager>.Instance.FindPath(startTileId, endTileId, startPos, endPos);

        if (res)
        {
            int pathfindResultIndex = m_trafficVehicleArray[vehicleId].pathfindId;

            // Reuses the vehicle's slot when it still exists: the list is cleared and the slot is
            // marked valid and owned by this vehicle.
            if (pathfindResultIndex >= 0 && m_pathfindResultDictionary.ContainsKey(pathfindResultIndex))
            {
                m_pathfindResultDictionary[pathfindResultIndex].tileIdList.Clear();
                if (!m_pathfindResultDictionary[pathfindResultIndex].isValid)
                {
                    m_pathfindResultDictionary[pathfindResultIndex].isValid = true;
                }

                if (m_pathfindResultDictionary[pathfindResultIndex].vehicleId != vehicleId)
                {
                    m_pathfindResultDictionary[pathfindResultIndex].vehicleId = vehicleId;
                }
            }
            else
            {
                // Otherwise a new slot takes the next value of m_pathfindResultValidId. The
                // counter only grows, so cleared ids are never handed out again.
                pathfindResultIndex = m_pathfindResultValidId;

                m_pathfindResultDictionary[pathfindResultIndex] = new PathfindResult();
                m_pathfindResultDictionary[pathfindResultIndex].isValid = true;
                m_pathfindResultDictionary[pathfindResultIndex].vehicleId = vehicleId;
                // The id is narrowed to short when stored on the vehicle.
                m_trafficVehicleArray[vehicleId].pathfindId = (short)pathfindResultIndex;
                m_pathfindResultValidId++;
            }

            // Following restarts at index 0, which is the start tile once the list below is built.
            m_trafficVehicleArray[vehicleId].pathfindListIndex = 0;

            m_pathfindResultDictionary[pathfindResultIndex].startPos = startPos;
            m_pathfindResultDictionary[pathfindResultIndex].targetPos = endPos;

            // Builds the list backward from the end tile by inserting each father at the front,
            // stopping when the start tile is reached. Example: end 9 with fathers 7 then 5, and
            // start 5, gives [5, 7, 9].
            m_pathfindResultDictionary[pathfindResultIndex].tileIdList.Add(endTileId);
            int stepId = endTileId;
            do
            {
                stepId = MonoSingleton<PathFindManager>.Instance.GetFatherIndex(stepId);
                m_pathfindResultDictionary[pathfindResultIndex].tileIdList.Insert(0, stepId);
            }
            while (stepId != startTileId);
        }
    }

    float GetPathfindDistance(int startTileId, int endTileId, Vector3 startPos, Vector3 endPos, int vehicleId = -1, bool blockBackTiles = false, bool useFullBlockList = false)
    {
        // Returns -1 for an invalid tile or when no path is found. On the same tile it returns the
        // straight-line distance between the two positions.
        if (startTileId < 0 || endTileId < 0)
        {
            return -1f;
        }

        if (startTileId == endTileId)
        {
            return (startPos - endPos).magnitude;
        }

        List<int> blockTileIdList = new List<int>();

        // Back tiles are blocked only when a vehicle id is given and blockBackTiles is set. The
        // overrides follow the same set-search-reset order as SetVehicleFrontPathfind.
        if (vehicleId >= 0 && blockBackTiles)
        {
            FillBlockedTilesList(vehicleId, startTileId, blockTileIdList);
        }

        int listSize = blockTileIdList.Count;

        int restListSize = m_fullBlockTileIdList.Count;

        float cost;

        cost = -1f;
        for (int i = 0; i < listSize; ++i)
        {
            MonoSingleton<PathFindManager>.Instance.SetTileCost(blockTileIdList[i], cost);
        }

        if (useFullBlockList)
        {
            cost = 10000f;
            for (int i = 0; i < restListSize; ++i)
            {
                MonoSingleton<PathFindManager>.Instance.SetTileCostIfValid(m_fullBlockTileIdList[i], cost);
            }
        }


        // Costs are restored before the father links are read. This works because the links come
        // from this FindPath call, and the cost changes do not rebuild them.
        bool res = MonoSingleton<PathFindManager>.Instance.FindPath(startTileId, endTileId, startPos, endPos);

        if (useFullBlockList)
        {
            for (int i = 0; i < restListSize; ++i)
            {
                MonoSingleton<PathFindManager>.Instance.SetTileCostIfValid(m_fullBlockTileIdList[i], 0f);
            }
        }

        for (int i = 0; i < listSize; ++i)
        {
            MonoSingleton<PathFindManager>.Instance.SetTileCost(blockTileIdList[i], 0f);
        }

        if (res)
        {
            float distance = 0;

            // Sums the segments from endPos through the center of each tile between the two ends,
            // then to startPos. Example: end (10,0,5), one middle tile centered at (10,0,0) and
            // start (0,0,0) give 5 + 10 = 15.
            int stepId = endTileId;
            Vector3 prevPos;
            Vector3 pos = endPos;
            do
            {
                stepId = MonoSingleton<PathFindManager>.Instance.GetFatherIndex(stepId);

                prevPos = pos;

                if (stepId == startTileId)
                {
                    pos = startPos;
                }
                else
                {
                    pos = m_trafficTileArray[stepId].bounds.center;
                }

                distance += (pos - prevPos).magnitude;
            }
            while (stepId != startTileId);

            return distance;
        }

        return -1f;
    }
    // SPECIALBEHAVIOUR ======================================================================================
    public void StartSpecialBehaviour(SpecialBehaviour specialBehaviour, TrafficVehicleInfo vehicle)
    {
        // Training vehicles never start a behaviour. Every case except PitManeuverHit reads
        // SuspectVehicleInfo flags through an as cast, so those cases need a suspect vehicle. Each
        // case starts only if that suspect's matching flag is set.
        if (vehicle.isTrainingVehicle)
        {
            return;
        }

        switch (specialBehaviour)
        {
            case SpecialBehaviour.RunAfterHit:
                // RunAfterHit starts only from None. Most other cases overwrite whatever behaviour
                // is running.
                if (vehicle.specialBehaviour == SpecialBehaviour.None)
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useRunAfterHit)
                    {
                        vehicle.specialActionTimer = 3f;
                        vehicle.maxSpeed = suspectVehicle.runAfterHitSpeed;
                        // Dividing by 1.5 lets the vehicle reach the new top speed in 1.5 s from
                        // rest. Example: a speed of 30 gives an acceleration of 20.
                        vehicle.acceleration = vehicle.maxSpeed / 1.5f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.TurboBoost:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useTurboBoost)
                    {
                        vehicle.specialActionTimer = suspectVehicle.turboBoostTime;
                        vehicle.maxSpeed = suspectVehicle.turboBoostSpeed;
                        vehicle.acceleration = vehicle.maxSpeed / 1.5f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.UTurn:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useUTurn)
                    {
                        // UTurn and FakeRightTurn change only the turn rate for 2 s.
                        // UpdateSpecialBehaviour restores defaultTurnSpeedDegrees when they end.
                        vehicle.specialActionTimer = 2f;
                        vehicle.turnSpeedDegrees = 270f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.FakeRightTurn:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useFakeTurn)
                    {
                        vehicle.specialActionTimer = 2f;
                        vehicle.turnSpeedDegrees = m_suspectTurnSpeedDegrees;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.RammingPlayer:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.usePlayerRamming)
                    {
                        vehicle.specialActionTimer = 2f;
                        // The fixed speed of 27 over 0.5 s gives an acceleration of 54. The
                        // ramming radius and factor set here are reset to the class defaults when
                        // the behaviour ends.
                        vehicle.maxSpeed = 27f;
                        vehicle.acceleration = vehicle.maxSpeed / 0.5f;
                        suspectVehicle.playerRammingForceRadius = m_playerDetectionDistance;
                        suspectVehicle.playerRammingForceFactor = -10f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.AttackPlayer:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useAttackPlayer)
                    {
                        vehicle.specialActionTimer = 1.5f;
                        // AttackPlayer uses 30.6 / 0.5 = 61.2 for acceleration and a faster turn
                        // rate of 306 degrees per second, for a 1.5 s burst.
                        vehicle.maxSpeed = 30.6f;
                        vehicle.acceleration = vehicle.maxSpeed / 0.5f;
                        vehicle.turnSpeedDegrees = 306f;

                        suspectVehicle.playerRammingForceRadius = m_playerDetectionDistance;
                        suspectVehicle.playerRammingForceFactor = -10f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.BrakeStop:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useBrakeStop)
                    {
                        vehicle.specialActionTimer = 3f;
                        // Target speed and turn rate drop to 0. A brake rate of defaultMaxSpeed
                        // per second stops a car at its default speed in about 1 s.
                        vehicle.maxSpeed = 0f;
                        vehicle.turnSpeedDegrees = 0f;
                        vehicle.brakeAcceleration = vehicle.defaultMaxSpeed / 1f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.PitManeuverHit:
                // PitManeuverHit needs no suspect flag and may interrupt a Cooldown, but not
                // another running behaviour.
                if (vehicle.specialBehaviour == SpecialBehaviour.None || vehicle.specialBehaviour == SpecialBehaviour.Cooldown)
                {
                    vehicle.specialActionTimer = 4f;
                    vehicle.maxSpeed = 0f;
                    vehicle.turnSpeedDegrees = 90f;
                    vehicle.brakeAcceleration = vehicle.defaultMaxSpeed / 1f;

                    // responder de forma distinta segun izq o der
                    float playerYaw = m_playerCarUserControl.transform.eulerAngles.y;
                    // Mathf.DeltaAngle returns the signed shortest difference from -180 to 180.
                    // Example: player yaw 10 and vehicle yaw 350 give -20, so the car is forced
                    // left.
                    if (Mathf.DeltaAngle(playerYaw, vehicle.angleYDegrees) < 0)
                    {
                        vehicle.controlState = VehicleControlState.ForcedTurnLeft;
                    }
                    else
                    {
                        vehicle.controlState = VehicleControlState.ForcedTurnRight;
                    }

                    m_playerCarUserControl.PitManeuverHit(vehicle.position);
                    vehicle.specialBehaviour = specialBehaviour;
                }
                break;

            case SpecialBehaviour.ShotAtPlayer:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useShotAtPlayer)
                    {
                        // The player's reaction gets the shooter's yaw. The muzzle effect is shown
                        // only when a model exists.
                        m_playerCarUserControl.StartShotAtPlayerReaction(vehicle.angleYDegrees);

                        if (vehicle.hasModel)
                        {
                            vehicle.vehicleInstance.GetComponent<TrafficGameObject>().EnableShotFX(specialBehaviour);
                        }

                        vehicle.specialActionTimer = 0.5f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.BombAtPlayer:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useBombAtPlayer)
                    {
                        // The bomb's impact effect is read from the instance's
                        // SuspectTrafficGameObject before the hasModel check, so this case needs
                        // vehicleInstance to be present.
                        SuspectTrafficGameObject trafficGameObject = vehicle.vehicleInstance.GetComponent<SuspectTrafficGameObject>();
                        m_playerCarUserControl.StartBombAtPlayerReaction(suspectVehicle.bombDamage, trafficGameObject.m_suspectBehavior.m_bombImpactVFX);

                        if (vehicle.hasModel)
                        {
                            vehicle.vehicleInstance.GetComponent<TrafficGameObject>().EnableShotFX(specialBehaviour);
                        }

                        vehicle.specialActionTimer = 0.5f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.ShotInTheAir:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useShotInTheAir)
                    {
                        if (vehicle.hasModel)
                        {
                            // Plays the "Gunshots" sound group following the vehicle's transform,
                            // together with the shot effect.
                            MasterAudio.PlaySound3DFollowTransform("Gunshots", vehicle.vehicleInstance.transform);
                            vehicle.vehicleInstance.GetComponent<TrafficGameObject>().EnableShotFX(specialBehaviour);
                        }

                        vehicle.specialActionTimer = 0.5f;
                        vehicle.specialBehaviour = specialBehaviour;
                    }
                }
                break;

            case SpecialBehaviour.CrossCountry:
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.canDoCrossCountry)
                    {
                        // CrossCountry has no case in UpdateSpecialBehaviour, so it stays until
                        // another behaviour replaces it. UpdateLaneInfo skips these vehicles.
                        vehicle.specialActionTimer = 0;
                        vehicle.specialBehaviour = SpecialBehaviour.CrossCountry;
                    }
                }
                break;
        }
    }

    void UpdateSpecialBehaviour(int vehicleId, TrafficVehicleInfo vehicle)
    {
        // Without valid player data, no state changes happen at all. Each active case waits while
        // specialActionTimer is above 0, then restores defaults and moves to Cooldown.
        if (!m_playerInfoIsValid)
        {
            return;
        }

        switch (vehicle.specialBehaviour)
        {
            case SpecialBehaviour.None:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                {
                    // Collects the suspect's enabled behaviours in a fixed order. Ramming and
                    // attack are left out while the player's patrol vehicle is undercover.
                    // m_dynamicBehaviourList needs room for all nine entries.
                    int numberOfBehaviours = 0;
                    CardSystem.VehicleInstance vehicleInstance = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance;
                    bool isUndercover = vehicleInstance.GetDefinition().IsOfType(CardSystem.EVehicleType.eUndercover);

                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    if (suspectVehicle.useUTurn)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.UTurn;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useFakeTurn)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.FakeRightTurn;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.usePlayerRamming && !isUndercover)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.RammingPlayer;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useAttackPlayer && !isUndercover)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.AttackPlayer;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useBrakeStop)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.BrakeStop;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useTurboBoost)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.TurboBoost;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useShotAtPlayer)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.ShotAtPlayer;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useBombAtPlayer)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.BombAtPlayer;
                        ++numberOfBehaviours;
                    }
                    if (suspectVehicle.useShotInTheAir)
                    {
                        m_dynamicBehaviourList[numberOfBehaviours] = SpecialBehaviour.ShotInTheAir;
                        ++numberOfBehaviours;
                    }

                    if (numberOfBehaviours > 0)
                    {
                        // Picks behaviours in turn. Example: with 3 enabled and a counter of 0,
                        // this pass checks index 1, the next checks 2, then 0. The counter moves
                        // on every None pass, whether or not the check starts the behaviour.
                        ++vehicle.specialActionCounter;
                        vehicle.specialActionCounter %= numberOfBehaviours;
                        CheckBehaviourFromList(m_dynamicBehaviourList[vehicle.specialActionCounter], vehicle, vehicleId);
                    }
                }
                break;

            case SpecialBehaviour.Cooldown:
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                // Once the cooldown timer ends, the vehicle is free to pick its next behaviour.
                vehicle.specialBehaviour = SpecialBehaviour.None;
                break;

            case SpecialBehaviour.RunAfterHit:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                // Restores the default top speed with the normal acceleration rate, then waits a
                // fixed 10 s cooldown.
                vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                vehicle.acceleration = vehicle.defaultMaxSpeed / m_suspectAccelerateTime;
                vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                vehicle.specialActionTimer = 10;
                break;

            case SpecialBehaviour.TurboBoost:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                    vehicle.acceleration = vehicle.defaultMaxSpeed / m_suspectAccelerateTime;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    // Each suspect sets its own cooldown length per behaviour.
                    vehicle.specialActionTimer = suspectVehicle.cooldownTurboBoost;
                }
                break;

            case SpecialBehaviour.UTurn:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.turnSpeedDegrees = vehicle.defaultTurnSpeedDegrees;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownUTurn;
                }
                break;

            case SpecialBehaviour.FakeRightTurn:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.turnSpeedDegrees = vehicle.defaultTurnSpeedDegrees;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownFakeTurn;
                }
                break;

            case SpecialBehaviour.RammingPlayer:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                // Ramming ends early when the player is no longer visible. Visibility is only
                // checked while time remains, because of the && order.
                if (vehicle.specialActionTimer > 0f && CheckRammingPlayerIsVisible(vehicle))
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                    vehicle.acceleration = vehicle.defaultMaxSpeed / m_suspectAccelerateTime;
                    suspectVehicle.playerRammingForceRadius = m_defaultPlayerForceRadius;
                    suspectVehicle.playerRammingForceFactor = m_defaultPlayerForceFactor;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownPlayerRamming;
                }
                break;

            case SpecialBehaviour.AttackPlayer:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                // Same early-exit rule as ramming, using the attack visibility check. Turn rate is
                // restored here as well.
                if (vehicle.specialActionTimer > 0f && CheckAttackPlayerIsVisible(vehicle))
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                    vehicle.acceleration = vehicle.defaultMaxSpeed / m_suspectAccelerateTime;
                    vehicle.turnSpeedDegrees = vehicle.defaultTurnSpeedDegrees;
                    suspectVehicle.playerRammingForceRadius = m_defaultPlayerForceRadius;
                    suspectVehicle.playerRammingForceFactor = m_defaultPlayerForceFactor;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownPlayerAttack;
                }
                break;

            case SpecialBehaviour.BrakeStop:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                    vehicle.turnSpeedDegrees = vehicle.defaultTurnSpeedDegrees;
                    // Braking goes back to the normal rate of defaultMaxSpeed /
                    // m_suspectBrakeTime.
                    vehicle.brakeAcceleration = vehicle.defaultMaxSpeed / m_suspectBrakeTime;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownBrakeStop;
                }
                break;

            case SpecialBehaviour.PitManeuverHit:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    // girar despacio hacia el player
                    float delta = 0f;
                    float startTurnPlayer = 3f;
                    float endTurnPlayer = 2f;
                    // The turn rate fades with the timer, which starts at 4. Above 3 it is a full
                    // 90 degrees per second, between 3 and 2 it falls linearly, and at or below 2
                    // it is 0. Example: a timer of 2.5 gives delta 0.5, so 45 degrees per second.
                    if (vehicle.specialActionTimer > startTurnPlayer)
                    {
                        delta = 1f;
                    }
                    else if (vehicle.specialActionTimer > endTurnPlayer)
                    {
                        delta = (vehicle.specialActionTimer - endTurnPlayer) / (startTurnPlayer - endTurnPlayer);
                    }
                    vehicle.turnSpeedDegrees = 90f * delta;
                }
                else
                {
                    // Ends the forced turn by setting controlState back to Normal, restores speed,
                    // turn rate and braking, then enters a fixed 4 s cooldown.
                    vehicle.maxSpeed = vehicle.defaultMaxSpeed;
                    vehicle.turnSpeedDegrees = vehicle.defaultTurnSpeedDegrees;
                    vehicle.controlState = VehicleControlState.Normal;
                    vehicle.brakeAcceleration = vehicle.defaultMaxSpeed / m_suspectBrakeTime;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = 4;
                }
                break;

            case SpecialBehaviour.ShotAtPlayer:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    // Shots and bombs keep no overrides, so ending them only starts the suspect's
                    // cooldown for that behaviour.
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownShotAtPlayer;
                }
                break;

            case SpecialBehaviour.BombAtPlayer:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownBombAtPlayer;
                }
                break;

            case SpecialBehaviour.ShotInTheAir:
                if (vehicle.type != VehicleType.Suspect)
                {
                    break;
                }
                if (vehicle.specialActionTimer > 0f)
                {
                    break;
                }
                {
                    SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                    vehicle.specialBehaviour = SpecialBehaviour.Cooldown;
                    vehicle.specialActionTimer = suspectVehicle.cooldownShotInTheAir;
                }
                break;

            default:
                break;
        }
    }

    // Check Behaviours -------------------------------------

    void CheckBehaviourFromList(SpecialBehaviour behaviour, TrafficVehicleInfo vehicle, int vehicleId)
    {
        // Sends the chosen behaviour to its own Check method. Only ShotInTheAir also needs the
        // vehicle id, and any behaviour without a case is ignored.
        switch (behaviour)
        {
            case SpecialBehaviour.UTurn:
                CheckUTurn(vehicle);
                break;

            case SpecialBehaviour.FakeRightTurn:
                CheckFakeRightTurn(vehicle);
                break;

            case SpecialBehaviour.RammingPlayer:
                CheckRammingPlayer(vehicle);
                break;

            case SpecialBehaviour.AttackPlayer:
                CheckAttackPlayer(vehicle);
                break;

            case SpecialBehaviour.BrakeStop:
                CheckBrakeStop(vehicle);
                break;

            case SpecialBehaviour.TurboBoost:
                CheckTurboBoost(vehicle);
                break;

            case SpecialBehaviour.ShotAtPlayer:
                CheckShotAtPlayer(vehicle);
                break;

            case SpecialBehaviour.BombAtPlayer:
                CheckBombAtPlayer(vehicle);
                break;

            case SpecialBehaviour.ShotInTheAir:
                CheckShotInTheAir(vehicle, vehicleId);
                break;

            default:
                break;
        }
    }
}
