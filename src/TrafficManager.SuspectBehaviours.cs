/*
 * Decides when a suspect vehicle starts a special behaviour: U-turn, fake right turn, ramming,
 * attack, brake stop, turbo boost, shooting, bomb, shot in the air or cross-country. Each Check
 * method casts to SuspectVehicleInfo and tests its enable flag. Most then check the tile, road
 * type, distance and angle to the player before calling StartSpecialBehaviour and returning true.
 * Cross-country movement walks a special path and then hands the vehicle back to a traffic tile.
 * The file also has segment and line geometry helpers and the per-frame broad-phase collision
 * pass, which rebuilds the per-tile car lists that the U-turn, fake-turn and shot-in-the-air
 * checks read.
 */
using UnityEngine;

using System;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
    /// <summary>
    /// Check special behaviour turn U.
    /// </summary>
    private bool CheckUTurn(TrafficVehicleInfo vehicle)
    {
        // The caller must pass a SuspectVehicleInfo: `as` yields null for any other type, and
        // reading useUTurn on the next line would then throw.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useUTurn)
            return false;

        // A vehicle with an active pathfind (pathfindId 0 or more) refuses the U-turn while a goal
        // target or a pathfind target is in use. With no pathfind, those two flags are not
        // consulted.
        if (suspectVehicle.pathfindId >= 0)
        {
            if (m_useGoalTarget || suspectVehicle.usePathfindTarget)
                return false;
        }

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        // Finds the grid cell under the vehicle plus two factors. The code later treats the
        // factors as the position across the cell, accepting only 0.1 to 0.9.
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        // A negative id means the cell holds no traffic tile, so the behaviour cannot start there.
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        // Follows the chain point → path → tile. If the path the vehicle is logically on belongs
        // to a different tile than the cell it physically occupies, the behaviour is refused.
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        // If the tile has more than one car, do not launch the behaviour
        int numCarsInTile = m_trafficNumCarsInTile[xTile, zTile];
        // The count comes from the last CheckVehiclesCollision pass and includes this vehicle if
        // it was active and not a training vehicle. So a value above 1 means another car shares
        // the cell.
        if (numCarsInTile > 1)
        {
            return false;
        }

        // Only plain straight road types qualify; junctions and other types return false.
        TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
        if (!IsNormalStraightType(roadType))
        {
            return false;
        }
        // Keeps the vehicle away from the cell edges. For example, xFactor 0.95 gives |0.5 − 0.95|
        // = 0.45 > 0.4, which is rejected; 0.2 gives 0.3, which passes.
        if (Mathf.Abs(0.5f - xFactor) > 0.4f || Mathf.Abs(0.5f - zFactor) > 0.4f)
        {
            return false;
        }

        // The reference point sits 7.5 units behind the vehicle, and the player must be within 3.5
        // units of it. A player directly behind at 6 units is 1.5 from the point and passes; at 12
        // units they are 4.5 away and fail.
        float startDistance = -7.5f;
        float detectionRadius = 3.5f;
        Vector3 referencePosition = vehicle.position + vehicle.forward * startDistance;
        if ((referencePosition - m_playerTransform.position).sqrMagnitude > detectionRadius * detectionRadius)
        {
            return false;
        }

        // Check the vision angle
        float visionAngle = Vector3.Angle(vehicle.forward, m_playerTransform.forward);
        if (visionAngle > 45.0f)
        {
            return false;
        }

        // Use this behaviour
        int otherExitPathId = m_trafficTileArray[currentTileId].pathId1;
        if (otherExitPathId == currentPathId)
        {
            otherExitPathId = m_trafficTileArray[currentTileId].pathId2;
        }
        int otherExitFirstPointId = m_trafficPathArray[otherExitPathId].firstPointId;
        // A path's points are stored consecutively from firstPointId, so its second point is
        // firstPointId + 1. The vehicle is placed on the first point and aims at the second.
        int otherExitSecondPointId = otherExitFirstPointId + 1;
        // Ids are narrowed to short, so they must stay below 32768.
        vehicle.currentPointId = (short)otherExitFirstPointId;
        vehicle.targetPointId = (short)otherExitSecondPointId;
        vehicle.pathId = (short)otherExitPathId;
        vehicle.targetForward = m_trafficPointGlobalArray[otherExitSecondPointId].forward;
        vehicle.targetPos = m_trafficPointGlobalArray[otherExitSecondPointId].position;

        Vector3 laneOffsetPosition = vehicle.targetPos;
        laneOffsetPosition = GetTargetPosWithLaneOffset(laneOffsetPosition, vehicle.targetForward, 0.0f);
        vehicle.targetPos = laneOffsetPosition;

        // All route fields are written before StartSpecialBehaviour, so the behaviour begins with
        // the new path already assigned.
        StartSpecialBehaviour(SpecialBehaviour.UTurn, vehicle);

        return true;
    }

   /// <summary>
    /// Check special behaviour fake right turns.
    /// </summary>
    private bool CheckFakeRightTurn(TrafficVehicleInfo vehicle)
    {
        // Shares the tile lookup, tile-consistency check and car-count check used by the U-turn,
        // but requires a junction tile instead of a straight one.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useFakeTurn)
            return false;

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        // If the tile has more than one car, do not launch the behaviour
        int numCarsInTile = m_trafficNumCarsInTile[xTile, zTile];
        if (numCarsInTile > 1)
        {
            return false;
        }

        // Check the tile is a junction
        TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
        // Any junction type qualifies except ShorcutJunctionT.
        if (!IsJunctionType(roadType) || roadType == TrafficRoadType.ShorcutJunctionT)
        {
            return false;
        }

        // Check the vision distance
        float visionDistance = 25.0f;
        // The player must be within 25 units of the vehicle; heading is not checked here.
        if ((vehicle.position - m_playerTransform.position).sqrMagnitude > visionDistance * visionDistance)
        {
            return false;
        }

        // Check the vehicle enter to the junction
        int pathFirstPointId = m_trafficPathArray[currentPathId].firstPointId;
        int pathIndex = currentPointId - pathFirstPointId;
        int nextPathIndex = vehicle.targetPointId - pathFirstPointId;

        int pointIndexToFake = -1;
        // Only four pairs (entry offset, target offset) match: 0→5, 2→7, 4→1 and 6→3. In each, the
        // faked offset is the real target's offset minus two, wrapping at 8. For example, 5−2 = 3,
        // and 1−2 wraps to 7.
        switch (pathIndex)
        {
            case 0:
                if (nextPathIndex == 5)
                {
                    pointIndexToFake = 3;
                }
                break;
            case 2:
                if (nextPathIndex == 7)
                {
                    pointIndexToFake = 5;
                }
                break;
            case 4:
                // This entry is accepted only on a JunctionX tile. On any other junction type,
                // pointIndexToFake stays −1 and the check fails below.
                if (nextPathIndex == 1 && roadType == TrafficRoadType.JunctionX)
                {
                    pointIndexToFake = 7;
                }
                break;
            case 6:
                if (nextPathIndex == 3)
                {
                    pointIndexToFake = 1;
                }
                break;
        }

        // Check if there is some point to fake, and if it is not blocked
        if (pointIndexToFake < 0 || m_trafficPointGlobalArray[pathFirstPointId + pointIndexToFake].isBlocked)
        {
            return false;
        }

        // Check the vehicle is in the correct place in the segment
        float distanceToFakeStart = 7.0f;
        // The vehicle must still be within 7 units of the point it is leaving, so the fake is only
        // armed close to where it entered the junction path.
        if ((m_trafficPointGlobalArray[currentPointId].position - vehicle.position).sqrMagnitude > distanceToFakeStart * distanceToFakeStart)
        {
            return false;
        }

        // Only the fake-target fields are set; currentPointId, targetPointId and targetPos are
        // left unchanged, so the vehicle's real route through the junction stays as it was.
        vehicle.fakeTargetPointPos = m_trafficPointGlobalArray[pathFirstPointId + pointIndexToFake].position;
        vehicle.fakeTargetPointTimer = 0.5f;
        vehicle.fakeTargetPointForce = 7.0f;
        vehicle.fakeTargetPointRadius = 15.0f;

        StartSpecialBehaviour(SpecialBehaviour.FakeRightTurn, vehicle);

        return true;
    }

    /// <summary>
    /// Special behaviour for ramming the player.
    /// </summary>
    private bool CheckRammingPlayer(TrafficVehicleInfo vehicle)
    {
        // Unlike the U-turn, this has no car-count limit on the tile; it needs a straight tile,
        // the centre band of the cell and the player in view.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.usePlayerRamming)
        {
            return false;
        }

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        // Check the tile is a straight path
        TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
        if (!IsNormalStraightType(roadType))
        {
            return false;
        }
        if (Mathf.Abs(0.5f - xFactor) > 0.4f || Mathf.Abs(0.5f - zFactor) > 0.4f)
        {
            return false;
        }

        // Visibility is checked last, after the cheaper tile and road-type tests have passed.
        if (!CheckRammingPlayerIsVisible(vehicle))
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.RammingPlayer, vehicle);

        return true;
    }

    /// <summary>
    /// Check if the vehicle has the player in its vision.
    /// </summary>
    private bool CheckRammingPlayerIsVisible(TrafficVehicleInfo vehicle)
    {
        // Check the vision distance
        float visionDistance = 10.0f;
        // The height difference is dropped, so both the distance and the angle tests work in the
        // horizontal plane only.
        Vector3 vectorToPlayer = m_playerTransform.position - vehicle.position;
        vectorToPlayer.y = 0.0f;
        // Horizontal distance must be at most 10. For example, a player 8 ahead and 5 to the side
        // is at √89 ≈ 9.4 and passes.
        if (vectorToPlayer.sqrMagnitude > visionDistance * visionDistance)
        {
            return false;
        }

        // Check the vision angle
        float visionAngle = 40.0f;
        // Measured against the direction to the player, so the player must be in front of the
        // vehicle within a 40° half-cone. The 8-ahead, 5-aside example gives about 32° and passes.
        float angle = Vector3.Angle(vehicle.forward, vectorToPlayer);
        if (angle > visionAngle)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Special behaviour for attacking the player.
    /// </summary>
    private bool CheckAttackPlayer(TrafficVehicleInfo vehicle)
    {
        // Needs only the tile lookup and tile-consistency check; any road type is accepted, then
        // the wider attack vision test decides.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useAttackPlayer)
        {
            return false;
        }

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        if (!CheckAttackPlayerIsVisible(vehicle))
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.AttackPlayer, vehicle);

        return true;
    }

    /// <summary>
    /// Check if the vehicle has the player in its vision.
    /// </summary>
    private bool CheckAttackPlayerIsVisible(TrafficVehicleInfo vehicle)
    {
        // Check the vision distance
        float visionDistance = 15.0f;
        // Same flattened test as the ramming check, but with a 15-unit range and an 85° half-cone,
        // which covers nearly the whole front half.
        Vector3 vectorToPlayer = m_playerTransform.position - vehicle.position;
        vectorToPlayer.y = 0.0f;
        if (vectorToPlayer.sqrMagnitude > visionDistance * visionDistance)
        {
            return false;
        }

        // Check the vision angle
        float visionAngle = 85.0f;
        float angle = Vector3.Angle(vehicle.forward, vectorToPlayer);
        if (angle > visionAngle)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Special behaviour for stopping the vehicle ahead of the player.
    /// </summary>
    private bool CheckBrakeStop(TrafficVehicleInfo vehicle)
    {
        // Combines the straight-tile and centre-band checks with three player tests: within 9
        // units, inside an 80° front half-cone, and heading within 45° of the vehicle.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useBrakeStop)
        {
            return false;
        }

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        // Check the tile is a straight path
        TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
        if (!IsNormalStraightType(roadType))
        {
            return false;
        }
        if (Mathf.Abs(0.5f - xFactor) > 0.4f || Mathf.Abs(0.5f - zFactor) > 0.4f)
        {
            return false;
        }

        // Check the vision distance
        float visionDistance = 9.0f;
        Vector3 vectorToPlayer = m_playerTransform.position - vehicle.position;
        vectorToPlayer.y = 0.0f;
        if (vectorToPlayer.sqrMagnitude > visionDistance * visionDistance)
        {
            return false;
        }

        // Check the vision angle
        float visionAngle = 80.0f;
        // The first angle places the player ahead of the vehicle; the second one below compares
        // headings, so a player crossing at a sharp angle is rejected.
        float angle = Vector3.Angle(vehicle.forward, vectorToPlayer);
        if (angle > visionAngle)
        {
            return false;
        }

        // Check the angle with player is not so sharp
        angle = Vector3.Angle(vehicle.forward, m_playerTransform.forward);
        if (angle > 45.0f)
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.BrakeStop, vehicle);
        return true;
    }

    /// <summary>
    /// Special behaviour for turbo boost.
    /// </summary>
    private bool CheckTurboBoost(TrafficVehicleInfo vehicle)
    {
        // No tile or road checks: only the player's position relative to a point behind the
        // vehicle and the heading difference decide.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useTurboBoost)
        {
            return false;
        }

        // Reference point 8 units behind the vehicle with a 6-unit radius. A player directly
        // behind at 5 units is 3 from it and passes; at 15 units they are 7 away and fail.
        float detectionRadius = 6.0f;
        float startDistance = -8.0f;
        Vector3 referencePosition = vehicle.position + vehicle.forward * startDistance;
        if ((referencePosition - m_playerTransform.position).sqrMagnitude > detectionRadius * detectionRadius)
        {
            return false;
        }

        // Check the vision angle
        float visionAngle = Vector3.Angle(vehicle.forward, m_playerTransform.forward);
        if (visionAngle > 45.0f)
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.TurboBoost, vehicle);

        return true;
    }

    /// <summary>
    /// Special behaviour for shooting.
    /// </summary>
    private bool CheckShotAtPlayer(TrafficVehicleInfo vehicle)
    {
        // Uses the same behind-the-vehicle zone as the turbo boost (8 back, radius 6) but has no
        // heading test, so the player's direction of travel does not matter.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useShotAtPlayer)
        {
            return false;
        }

        float detectionRadius = 6.0f;
        float startDistance = -8.0f;
        Vector3 referencePosition = vehicle.position + vehicle.forward * startDistance;
        if ((referencePosition - m_playerTransform.position).sqrMagnitude > detectionRadius * detectionRadius)
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.ShotAtPlayer, vehicle);

        return true;
    }

    /// <summary>
    /// Special behaviour for throwing a bomb.
    /// </summary>
    private bool CheckBombAtPlayer(TrafficVehicleInfo vehicle)
    {
        // The only condition is a plain 15-unit radius around the vehicle itself, in any direction
        // and including height.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useBombAtPlayer)
        {
            return false;
        }

        float detectionRadius = 15.0f;
        if ((vehicle.position - m_playerTransform.position).sqrMagnitude > detectionRadius * detectionRadius)
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.BombAtPlayer, vehicle);

        return true;
    }

    /// <summary>
    /// Special behaviour for shot in the air.
    /// </summary>
    private bool CheckShotInTheAir(TrafficVehicleInfo vehicle, int vehicleId)
    {
        // Zone is 9 units behind with a 7-unit radius. The behaviour starts only if the effect
        // actually reaches at least one other car.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.useShotInTheAir)
        {
            return false;
        }

        float detectionRadius = 7.0f;
        float startDistance = -9.0f;
        Vector3 referencePosition = vehicle.position + vehicle.forward * startDistance;
        if ((referencePosition - m_playerTransform.position).sqrMagnitude > detectionRadius * detectionRadius)
        {
            return false;
        }

        // The effect is centred halfway between the player and the suspect.
        Vector3 effectPosition = Vector3.Lerp(m_playerTransform.position, vehicle.position, 0.5f);
        if (!ApplyShotInTheAirEffect(vehicle, vehicleId, effectPosition))
        {
            return false;
        }

        StartSpecialBehaviour(SpecialBehaviour.ShotInTheAir, vehicle);

        return true;
    }

    /// <summary>
    /// Apply the effect to all vehicles from player to the vehicle.
    /// </summary>
    private bool ApplyShotInTheAirEffect(TrafficVehicleInfo vehicle, int vehicleId, Vector3 effectPosition)
    {
        // Scans the 3×3 block of cells centred on the cell containing effectPosition. Cells
        // outside the level are skipped, so at an edge or corner fewer than nine cells are
        // visited.
        float maxTravelDistance = 30.0f;
        float maxTravelDistanceSq = maxTravelDistance * maxTravelDistance;
        int numCarsApplied = 0;
        int playerXTile;
        int playerZTile;
        float xFactor;
        float zFactor;
        GetTileInfoAtPosition(effectPosition, out playerXTile, out playerZTile, out xFactor, out zFactor);
        // Decrementing both indices makes the loops below run from centre−1 to centre+1.
        playerXTile--;
        playerZTile--;

        for (int zIndex = playerZTile; zIndex < (playerZTile + 3); zIndex++)
        {
            if (zIndex < 0 || zIndex >= m_levelTilesInZ)
            {
                continue;
            }

            for (int xIndex = playerXTile; xIndex < (playerXTile + 3); xIndex++)
            {
                if (xIndex < 0 || xIndex >= m_levelTilesInX)
                {
                    continue;
                }

                // Reads the per-cell car lists built by the last CheckVehiclesCollision pass, so
                // cars that moved since then may be listed in their previous cell.
                int numCarsInTile = m_trafficNumCarsInTile[xIndex, zIndex];
                for (int vIndex = 0; vIndex < numCarsInTile; vIndex++)
                {
                    int otherVehicleId = m_trafficCarsInTile[xIndex, zIndex, vIndex];
                    // Only active, unblocked, uncrashed cars of type Traffic within 30 units of
                    // the effect centre are affected, and never the shooting vehicle itself.
                    if (!m_trafficVehicleArray[otherVehicleId].isActive || m_trafficVehicleArray[otherVehicleId].isBlocked
                        || m_trafficVehicleArray[otherVehicleId].wasCrashed || m_trafficVehicleArray[otherVehicleId].type != VehicleType.Traffic
                        || (m_trafficVehicleArray[otherVehicleId].position - effectPosition).sqrMagnitude > maxTravelDistanceSq
                        || otherVehicleId == vehicleId)
                    {
                        continue;
                    }

                    // Aply the effect
                    ApplyShotInTheAirEffect(m_trafficVehicleArray[otherVehicleId], otherVehicleId);
                    numCarsApplied++;
                }
            }
        }

        // Returns true only when at least one car was affected; otherwise CheckShotInTheAir does
        // not start the behaviour.
        if (numCarsApplied > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Apply the effect to the given vehicle.
    /// </summary>
    private void ApplyShotInTheAirEffect(TrafficVehicleInfo vehicle, int vehicleId)
    {
        // The forward vector is scaled by a random value in [−100, 100]. That value sets both the
        // sideways length and a forward or backward shift.
        Vector3 perpendicular = vehicle.forward;
        float perpMinChange = 100.0f;
        perpendicular *= UnityEngine.Random.Range(-perpMinChange, perpMinChange);
        // (z, 0, −x) rotates the scaled vector 90° in the horizontal plane, and a coin flip
        // chooses left or right. For forward (0,0,1) and a roll of 50, perpendicular is (0,0,50)
        // and right is (50,0,0) or (−50,0,0).
        Vector3 right = new Vector3(perpendicular.z, 0.0f, -perpendicular.x);
        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            right = -right;
        }

        float forwardDistance = 100.0f;
        // With the example above, the target is position + (5000, 0, 50) or (−5000, 0, 50): far
        // off to one side, since right is multiplied by 100 again.
        vehicle.targetPos = vehicle.position + right * forwardDistance + perpendicular;
        vehicle.targetForward = right;
        // Acceleration is set to twice maxSpeed and braking to maxSpeed. The car then enters
        // PanicStart, which takes it out of its normal control state.
        vehicle.acceleration = vehicle.maxSpeed / 0.5f;
        vehicle.brakeAcceleration = vehicle.maxSpeed / 1.0f;
        vehicle.controlState = VehicleControlState.PanicStart;
    }

    /// <summary>
    /// Special behaviour for cross country.
    /// </summary>
    private bool CheckStartCrossCountry(TrafficVehicleInfo vehicle)
    {
        // Refused when cross-country is disabled or its chance is zero or negative, and also for
        // training vehicles, while a goal target is in use, or when the vehicle has attack-player
        // enabled.
        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (!suspectVehicle.canDoCrossCountry || suspectVehicle.crossCountryChance <= 0.0f)
        {
            return false;
        }

        if (vehicle.isTrainingVehicle || m_useGoalTarget || suspectVehicle.useAttackPlayer)
        {
            return false;
        }

        // Get the road type
        int xTile, zTile;
        float xFactor, zFactor;
        GetTileInfoAtPosition(vehicle.position, out xTile, out zTile, out xFactor, out zFactor);
        int tileId = m_matrixTileId[xTile, zTile];
        if (tileId < 0)
        {
            return false;
        }

        // Check the vehicle is in the correct segment tile
        int currentPointId = vehicle.currentPointId;
        int currentPathId = m_trafficPointGlobalArray[currentPointId].pathId;
        int currentTileId = m_trafficPathArray[currentPathId].trafficTileId;
        if (currentTileId != tileId)
        {
            return false;
        }

        // A quick per-tile flag: a tile with no nearby special paths skips the scan over all
        // special paths.
        if (m_trafficTileArray[tileId].nearSpecialPaths == 0)
        {
            return false;
        }

        // Find close position (to segment init) in all the possible special paths
        int pointIdFound = -1;
        float nearestDistanceToStartSq = Mathf.Infinity;
        // Among the special paths that start on this tile, picks the one whose first point is
        // nearest, but only if it lies within that path's own detectionDistance.
        for (int i = 0; i < m_trafficSpecialPathCounter; i++)
        {
            // Check the path start segment
            if (m_trafficSpecialPathArray[i].startTrafficTileId != tileId)
            {
                continue;
            }

            // Check the nearest point is not too far
            int firstPointId = m_trafficSpecialPathArray[i].firstPointId;
            float maxDetectionDistance = m_trafficSpecialPathArray[i].detectionDistance;
            // Squared in place so it can be compared directly with the squared distance below.
            maxDetectionDistance *= maxDetectionDistance;
            float distanceToStartSq = (m_trafficSpecialPointArray[firstPointId].position - vehicle.position).sqrMagnitude;
            if (distanceToStartSq < nearestDistanceToStartSq && distanceToStartSq < maxDetectionDistance)
            {
                nearestDistanceToStartSq = distanceToStartSq;
                pointIdFound = firstPointId;
            }
        }
        if (pointIdFound < 0)
        {
            return false;
        }

        int pathIdFound = m_trafficSpecialPointArray[pointIdFound].pathId;
        // usedCounter is incremented on start and decremented in ExitCrossCountryPath. Refusing
        // when it exceeds 1 means a start is allowed only while the path has 0 or 1 users, so at
        // most two share it.
        if (m_trafficSpecialPathArray[pathIdFound].usedCounter > 1)
        {
            return false;
        }
        // The start point is recorded before the random roll, so each approach gets only one roll.
        // For example, with chance 0.3 and a roll of 0.6 the check fails, and later frames near
        // the same point stop here until ExitCrossCountryPath clears it to −1.
        if (pointIdFound == suspectVehicle.lastCrossCountryPointId)
        {
            return false;
        }
        suspectVehicle.lastCrossCountryPointId = pointIdFound;

        // Check random chance to happen
        float theChance = UnityEngine.Random.Range(0.0f, 1.0f);
        if (theChance > suspectVehicle.crossCountryChance)
        {
            return false;
        }

        // Remove pathfind if it has one...
        if (vehicle.pathfindId >= 0)
        {
            ClearVehiclePathfind(vehicle);
        }

        // Use the special behaviour
        int index = pointIdFound + 1;
        vehicle.currentPointId = (short)pointIdFound;
        vehicle.targetPointId = (short)index;
        vehicle.pathId = (short)pathIdFound;
        // −1 marks the vehicle as off the traffic tile network while it is on the special path;
        // ResetVehicleToTrafficTile restores a real tile id at the end.
        vehicle.trafficTileId = -1;
        vehicle.inAJunction = false;
        vehicle.turningInAJunction = false;
        vehicle.targetForward = m_trafficSpecialPointArray[index].forward;
        vehicle.targetPos = m_trafficSpecialPointArray[index].position;
        m_trafficSpecialPathArray[pathIdFound].usedCounter++;
        StartSpecialBehaviour(SpecialBehaviour.CrossCountry, vehicle);

        return true;
    }

    /// <summary>
    /// Move a vehicle that is in cross country mode.
    /// </summary>
    private void UpdateCrossCountryMovement(SuspectVehicleInfo suspectVehicle, int vehicleId, float movedDistance)
    {
        // The test uses the front of the car, half the model length ahead of its centre, so a
        // point counts as passed once the bumper reaches it.
        Vector3 frontPosition = suspectVehicle.position + suspectVehicle.forward * suspectVehicle.modelSize.z * 0.5f;

        int targetIndex = suspectVehicle.targetPointId;
        TrafficSpecialPointInfo point = m_trafficSpecialPointArray[targetIndex];
        // A non-negative dot product means the front has reached or crossed the plane through the
        // target point facing along its forward. A front still short of that plane returns without
        // change.
        bool hasPassedPoint = (Vector3.Dot(point.forward, frontPosition - point.position) >= 0.0f);
        if (!hasPassedPoint)
        {
            return;
        }

        // Check if the path is over
        int index = suspectVehicle.targetPointId;
        int pathId = suspectVehicle.pathId;
        // The last point of the path is at firstPointId + numberOfPoints − 1. Reaching it ends the
        // special section; otherwise the vehicle steps to the next point.
        if (index == m_trafficSpecialPathArray[pathId].firstPointId + m_trafficSpecialPathArray[pathId].numberOfPoints - 1)
        {
            // End cross country section
            ExitCrossCountryPath(suspectVehicle);

            int tileId = m_trafficSpecialPathArray[pathId].endTrafficTileId;
            ResetVehicleToTrafficTile(suspectVehicle, tileId);
            ResetPathfindBehaviours(suspectVehicle, vehicleId);
        }
        else
        {
            // Next step in the path
            int currentIndex = suspectVehicle.currentPointId;
            currentIndex++;
            index++;
            suspectVehicle.currentPointId = (short)currentIndex;
            suspectVehicle.targetPointId = (short)index;
            suspectVehicle.targetForward = m_trafficSpecialPointArray[index].forward;
            suspectVehicle.targetPos = m_trafficSpecialPointArray[index].position;
            // Recomputed because the target has just moved, so this value always matches the
            // current target.
            suspectVehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(suspectVehicle.targetPos - suspectVehicle.position);
        }
    }

    /// <summary>
    /// The vehicle exit a cross country path.
    /// </summary>
    private void ExitCrossCountryPath(SuspectVehicleInfo suspectVehicle)
    {
        // Clearing the remembered start point lets the vehicle take the same special path again
        // later.
        suspectVehicle.lastCrossCountryPointId = -1;
        int pathId = suspectVehicle.pathId;
        // Pairs with the increment in CheckStartCrossCountry. pathId must still be the special
        // path id when this runs.
        m_trafficSpecialPathArray[pathId].usedCounter--;
        suspectVehicle.specialBehaviour = SpecialBehaviour.None;
        suspectVehicle.specialActionTimer = 0.0f;
    }

    /// <summary>
    /// Reset all the behaviours related to the pathfinding.
    /// </summary>
    private void ResetPathfindBehaviours(SuspectVehicleInfo suspectVehicle, int vehicleId)
    {
        // Check if the vehicle must to continue its pathfind after this
        if (suspectVehicle.usePathfindTarget && m_pathfindTargetTileId >= 0)
        {
            SetCoordinationTargetPathfind(vehicleId);
        }
    }

    /// <summary>
    /// Finish the special path and the vehicle must get back to the traffic tiles.
    /// </summary>
    private void ResetVehicleToTrafficTile(SuspectVehicleInfo suspectVehicle, int tileId)
    {
        TrafficRoadType exitRoadType = m_trafficTileArray[tileId].roadType;
        int newPathId;
        int newPointId;
        int newIndex;
        int laneIndex;
        // Junction tiles use their own nearest-point search, which also supplies the next index.
        // Other tiles use GetNearestPointInTile and take the next point as point + 1.
        if (IsJunctionType(exitRoadType))
        {
            GetNearestPointInJunctionTile(tileId, exitRoadType, suspectVehicle.position, out newPathId, out newPointId, out newIndex, out laneIndex);
        }
        else
        {
            // If no nearest point is found, the vehicle falls back to the first point of the
            // tile's pathId1. laneIndex is still the value GetNearestPointInTile wrote to its out
            // parameter.
            if (!GetNearestPointInTile(tileId, suspectVehicle.position, out newPathId, out newPointId, out laneIndex, true))
            {
                newPathId = m_trafficTileArray[tileId].pathId1;
                newPointId = m_trafficPathArray[newPathId].firstPointId;
            }
            newIndex = newPointId + 1;
        }

        // All route fields are rewritten together so that the point, target, path, lane and
        // junction flag all refer to the traffic arrays again after the special path.
        suspectVehicle.currentPointId = (short)newPointId;
        suspectVehicle.targetPointId = (short)newIndex;
        suspectVehicle.pathId = (short)newPathId;
        suspectVehicle.targetForward = m_trafficPointGlobalArray[newIndex].forward;
        suspectVehicle.targetPos = m_trafficPointGlobalArray[newIndex].position;
        suspectVehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(suspectVehicle.targetPos - suspectVehicle.position);
        suspectVehicle.laneIndex = (short)laneIndex;
        suspectVehicle.laneOffset = 0.0f;
        suspectVehicle.inAJunction = IsJunctionType(exitRoadType);
        // Restores a real tile id in place of the −1 set when the cross-country section began.
        suspectVehicle.trafficTileId = (short)tileId;
    }

    /// <summary>
    /// Suprise ending a pursuit (another way to finish a level).
    /// </summary>
    /// <param name="triggerPosition"></param>
    /// <param name="vehicleId"></param>
    public void SurpriseEndingDirection(Transform triggerPosition, int vehicleId)
    {
        // Ignored unless the vehicle is a suspect that is active, not crashed and not already in
        // SurpriseEnding. Its special behaviour must be None or Cooldown, and it must not be
        // marked mustBeIntimidated.
        TrafficVehicleInfo vehicle = m_trafficVehicleArray[vehicleId];
        if (vehicle.type != VehicleType.Suspect)
        {
            return;
        }
        if (vehicle.wasCrashed || !vehicle.isActive || vehicle.controlState == VehicleControlState.SurpriseEnding)
        {
            return;
        }
        if (vehicle.specialBehaviour != SpecialBehaviour.None && vehicle.specialBehaviour != SpecialBehaviour.Cooldown)
        {
            return;
        }

        SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
        if (suspectVehicle.mustBeIntimidated)
        {
            return;
        }

        // Switches the vehicle to drive straight at the trigger's position with no lane offset and
        // a turn speed of 540.
        vehicle.controlState = VehicleControlState.SurpriseEnding;
        vehicle.targetPos = triggerPosition.position;
        vehicle.laneOffset = 0.0f;
        vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);
        vehicle.turnSpeedDegrees = 540.0f;
    }

    private Vector3 ClosestPointInSegment(Vector3 point, Vector3 segmentOrigin, Vector3 segmentDirection)
    {
        // The segment runs from segmentOrigin to segmentOrigin + segmentDirection. vProjection is
        // the dot of the offset with the direction, so dividing by the squared length gives the
        // fraction along the segment.
        Vector3 v = point - segmentOrigin;
        float vProjection = Vector3.Dot(v, segmentDirection);
        // Also covers a zero direction: the dot is then 0 and the origin is returned, avoiding the
        // division below.
        if (vProjection <= 0.0f)
        {
            return segmentOrigin;
        }
        float sqrLengthDirection = Vector3.Dot(segmentDirection, segmentDirection);
        if (vProjection >= sqrLengthDirection)
        {
            return segmentOrigin + segmentDirection;
        }
        else
        {
            // For example, origin (0,0,0), direction (10,0,0) and point (4,0,3) give projection 40
            // and squared length 100, so the closest point is (4,0,0).
            return segmentOrigin + (vProjection / sqrLengthDirection) * segmentDirection;
        }
    }

    /// <summary>
    /// Distance from a point p to a segment defines as an origin o and a direction d.
    /// </summary>
    public float SqrDistanceToSegment(Vector3 point, Vector3 segmentOrigin, Vector3 segmentDirection)
    {
        // Returns the squared distance without building the closest point. A zero direction hits
        // the first branch and returns |v|².
        Vector3 v = point - segmentOrigin;
        float vProjection = Vector3.Dot(v, segmentDirection);
        if (vProjection <= 0.0f)
        {
            return Vector3.Dot(v, v);
        }
        float sqrLengthDirection = Vector3.Dot(segmentDirection, segmentDirection);
        if (vProjection >= sqrLengthDirection)
        {
            // Past the end, this is |v − d|² expanded as v·v − 2·v·d + d·d.
            return Vector3.Dot(v, v) - 2.0f * vProjection + sqrLengthDirection;
        }
        else
        {
            // Inside the segment, Pythagoras removes the along-segment part. With the example
            // (4,0,3) against (10,0,0): 25 − 40²/100 = 9, a distance of 3.
            return Vector3.Dot(v, v) - (vProjection * vProjection) / sqrLengthDirection;
        }
    }

    /// <summary>
    /// Distance from a point p to a segment defines as an origin o and a direction d.
    /// </summary>
    private float SqrDistanceToSegment(Vector3 point, Vector3 segmentOrigin, Vector3 segmentDirection, out bool insideSegment, out float segmentFactor)
    {
        // Same cases as the overload above, also reporting whether the projection falls strictly
        // inside. segmentFactor is 0 before the start, 1 past the end, and t/|d|² in between (0.4
        // in the earlier example).
        Vector3 v = point - segmentOrigin;
        float vProjection = Vector3.Dot(v, segmentDirection);
        if (vProjection <= 0.0f)
        {
            insideSegment = false;
            segmentFactor = 0.0f;
            return Vector3.Dot(v, v);
        }
        float sqrLengthDirection = Vector3.Dot(segmentDirection, segmentDirection);
        if (vProjection >= sqrLengthDirection)
        {
            insideSegment = false;
            segmentFactor = 1.0f;
            return Vector3.Dot(v, v) - 2.0f * vProjection + sqrLengthDirection;
        }
        else
        {
            insideSegment = true;
            segmentFactor = vProjection / sqrLengthDirection;
            return Vector3.Dot(v, v) - (vProjection * vProjection) / sqrLengthDirection;
        }
    }

    /// <summary>
    /// Returns the closest point to the point p in the specified line, defines as an origin o and a direction d.
    /// </summary>
    private Vector3 ClosestPointInLine(Vector3 point, Vector3 lineOrigin, Vector3 lineDirection)
    {
        // The line is unbounded, so there is no clamping. lineDirection must be non-zero, because
        // a zero direction makes 0/0 and yields NaN components.
        Vector3 v = point - lineOrigin;
        float vProjection = Vector3.Dot(v, lineDirection);
        float sqrLengthDirection = Vector3.Dot(lineDirection, lineDirection);
        return lineOrigin + (vProjection / sqrLengthDirection) * lineDirection;
    }

    /// <summary>
    /// Distance from a point p to a line defines as an origin o and a direction d.
    /// </summary>
    private float SqrDistanceToLine(Vector3 point, Vector3 lineOrigin, Vector3 lineDirection)
    {
        // Squared distance to the infinite line: |v|² minus the squared projection length. The
        // direction must be non-zero, as in ClosestPointInLine.
        Vector3 v = point - lineOrigin;
        float vProjection = Vector3.Dot(v, lineDirection);
        float sqrLengthDirection = Vector3.Dot(lineDirection, lineDirection);
        return Vector3.Dot(v, v) - (vProjection * vProjection) / sqrLengthDirection;
    }

    private void CheckVehiclesCollision()
    {
        // With no vehicles, the method returns before any per-cell or mega-path counters are
        // reset.
        if (m_trafficVehicleCounter < 1)
        {
            return;
        }

        // Reset the per tile and per path counters
        int numTests = 0;
        for (int i = 0; i < m_trafficVehicleCounter; i++)
        {
            // frontVehicleId is set to −1 for every vehicle at the start of each pass.
            m_trafficVehicleArray[i].frontVehicleId = -1;
        }
        for (int i = 0; i < m_levelTilesInX; i++)
        {
            for (int j = 0; j < m_levelTilesInZ; j++)
            {
                m_trafficNumCarsInTile[i, j] = 0;
            }
        }
        for (int i = 0; i < m_trafficMegaPathCounter; i++)
        {
            m_trafficMegaPathArray[i].numberOfCars = 0;
        }

        //first: count amount of cars per tile
        for (int i = 0; i < m_trafficVehicleCounter; i++)
        {
            if (!m_trafficVehicleArray[i].isActive)
            {
                continue;
            }
            if (m_trafficVehicleArray[i].isTrainingVehicle)
            {
                continue;
            }

            // Get the vehicle in the tile
            int tileIndexX = (int)((m_trafficVehicleArray[i].position.x - m_levelBounds.min.x) / m_trafficTileSizeX);
            int tileIndexZ = (int)((m_trafficVehicleArray[i].position.z - m_levelBounds.min.z) / m_trafficTileSizeZ);
            // Vehicles outside the level bounds are clamped into the edge cells rather than
            // dropped.
            tileIndexX = Mathf.Clamp(tileIndexX, 0, m_levelTilesInX - 1);
            tileIndexZ = Mathf.Clamp(tileIndexZ, 0, m_levelTilesInZ - 1);
            // The current count is the next free slot in that cell's list, so the append and the
            // increment must stay in this order.
            m_trafficCarsInTile[tileIndexX, tileIndexZ, m_trafficNumCarsInTile[tileIndexX, tileIndexZ]] = (short)i;
            m_trafficNumCarsInTile[tileIndexX, tileIndexZ]++;

            // Get the road type - Check that vehicles are not deadlocked
            int tileId = m_matrixTileId[tileIndexX, tileIndexZ];
            // A vehicle on a non-junction tile is counted toward the mega path of that tile's
            // pathId1. Tiles whose path has no mega path (negative id) are not counted.
            if (tileId >= 0 && !IsJunctionType(m_trafficTileArray[tileId].roadType))
            {
                int trafficPathId = m_trafficTileArray[tileId].pathId1;
                int megaPathId = m_trafficPathArray[trafficPathId].megaPathId;
                if (megaPathId < 0)
                {
                    continue;
                }
                m_trafficMegaPathArray[megaPathId].numberOfCars++;
            }
        }

        //second: iterate and check collisions inside each tile
        CheckCollisionsAgainstPlayer();
        for (int xTile = 0; xTile < m_levelTilesInX; xTile++)
        {
            for (int zTile = 0; zTile < m_levelTilesInZ; zTile++)
            {
                // Current tile
                int numCarsInTile = m_trafficNumCarsInTile[xTile, zTile];
                if (numCarsInTile == 0)
                {
                    continue;
                }

                // Check inside the same tile
                if (numCarsInTile > 1)
                {
                    for (int carIndex = 0; carIndex < (numCarsInTile - 1); carIndex++)
                    {
                        int carIndex1 = m_trafficCarsInTile[xTile, zTile, carIndex];
                        for (int carIndex2 = (carIndex + 1); carIndex2 < numCarsInTile; carIndex2++)
                        {
                            CheckCollisionBetweenVehicles(carIndex1, m_trafficCarsInTile[xTile, zTile, carIndex2]);
                        }
                    }
                }

                // Check the column tile (x + 1 , z)
                int columnIndex = xTile + 1;
                if (columnIndex < m_levelTilesInX)
                {
                    int numCarsInColumnTile = m_trafficNumCarsInTile[columnIndex, zTile];
                    if (numCarsInColumnTile > 0)
                    {
                        for (int carIndex = 0; carIndex < numCarsInTile; carIndex++)
                        {
                            int carIndex1 = m_trafficCarsInTile[xTile, zTile, carIndex];
                            for (int carIndex2 = 0; carIndex2 < numCarsInColumnTile; carIndex2++)
                            {
                                CheckCollisionBetweenVehicles(carIndex1, m_trafficCarsInTile[columnIndex, zTile, carIndex2]);
                            }
                        }
                    }
                }

                // Check the row tile (x , z + 1)
                int rowIndex = zTile + 1;
                if (rowIndex < m_levelTilesInZ)
                {
                    int numCarsInRowTile = m_trafficNumCarsInTile[xTile, rowIndex];
                    if (numCarsInRowTile > 0)
                    {
                        for (int carIndex = 0; carIndex < numCarsInTile; carIndex++)
                        {
                            int carIndex1 = m_trafficCarsInTile[xTile, zTile, carIndex];
                            for (int carIndex2 = 0; carIndex2 < numCarsInRowTile; carIndex2++)
                            {
                                CheckCollisionBetweenVehicles(carIndex1, m_trafficCarsInTile[xTile, rowIndex, carIndex2]);
                            }
                        }
                    }
                }

                // Check the diagonal tile (x + 1 , z + 1)
                if (columnIndex < m_levelTilesInX && rowIndex < m_levelTilesInZ)
                {
                    int numCarsInDiagonalTile = m_trafficNumCarsInTile[columnIndex, rowIndex];
                    if (numCarsInDiagonalTile > 0)
                    {
                        for (int carIndex = 0; carIndex < numCarsInTile; carIndex++)
                        {
                            int carIndex1 = m_trafficCarsInTile[xTile, zTile, carIndex];
                            for (int carIndex2 = 0; carIndex2 < numCarsInDiagonalTile; carIndex2++)
                            {
                                CheckCollisionBetweenVehicles(carIndex1, m_trafficCarsInTile[columnIndex, rowIndex, carIndex2]);
                            }
                        }
                    }
                }
            }
        }

        if (numTests > 100 && m_maxCollisionChecks < numTests)
        {
            m_maxCollisionChecks = numTests;
        }
    }
}
