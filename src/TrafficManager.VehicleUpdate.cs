/*
 * Simulates traffic vehicles stored by id in m_trafficVehicleArray, where slots below
 * m_trafficVehicleCounter are in use. UpdateTrafficVehicles first reads positions back from
 * vehicle rigidbodies and checks collisions. It then handles each Normal vehicle: it picks a speed
 * cap from the panic state, traffic lights, the vehicle ahead or a junction, then integrates speed
 * and heading. When a target point is reached, GetNextPointAndTarget picks the next point pair,
 * possibly through a junction exit or along a pathfind tile list. UpdateVehiclesInstances attaches
 * pooled models near the player and drops them farther away, while DeactivateVehicle,
 * SetVehicleDelayedEnding and DisableVehicleForever decide whether a vehicle is only hidden or
 * ended for good.
 */
using System.Collections.Generic;
using UnityEngine;
using PoolSystem;

public partial class TrafficManager : MonoSingleton<TrafficManager> {

    /// <summary>
    /// Hack function to pass the not-working-dirty-dirty kill finisher for wheels.
    /// </summary>
    public void PlayerHitKillTrigger()
    {
        // Does nothing unless the player info flag is set; the kill itself goes through the player
        // car's health controller.
        if (!m_playerInfoIsValid)
        {
            return;
        }

        m_playerCarController.m_healthController.KillPlayer();
    }

    /// <summary>
    /// Makes the user lose control on the steering vehicle briefly.
    /// </summary>
    public void PlayerLoseControl()
    {
        m_playerCarUserControl.SetInputEndMission(false);
    }

    /// <summary>
    /// Shows the normal hit effect on the player's car, and is skipped while the player info flag
    /// is not set.
    /// </summary>
    public void DoPlayerHitEffect()
    {
        if (!m_playerInfoIsValid)
        {
            return;
        }
        m_playerCarUserControl.ShowNormalHitEffect();
    }

    /// <summary>
    /// Creates vehicle at straight road tile id
    /// </summary>
    /// <param name="tileId">Index of the straight road tile</param>
    private bool CreateStraightRoadVehicle(TrafficRoadType roadType, int tileId) {
        // Only straight tiles spawn here; a false result means no slot was used and the counter is
        // unchanged.
        if (roadType != TrafficRoadType.Straight) {
            return false;
        }

        // We get the road path id
        int pathId1 = m_trafficTileArray[tileId].pathId1;
        int pathId2 = m_trafficTileArray[tileId].pathId2;
        // A straight tile has two paths and the vehicle only uses pathId1, but a block on either
        // path cancels the spawn.
        if (m_trafficPathArray[pathId1].isBlocked || m_trafficPathArray[pathId2].isBlocked) {
            return false;
        }

        // The vehicle array has a fixed capacity; once every slot is handed out, spawning fails
        // instead of reusing one.
        if (m_trafficVehicleCounter >= m_trafficVehicleArray.Length) {
            return false;
        }

        // We use the current vehicle
        int vehicleId = m_trafficVehicleCounter;
        // Slots are handed out in sequence, so the new vehicle's id is the counter value before
        // the increment.
        m_trafficVehicleCounter++;

        // The vehicle starts on the second point of pathId1, and its first target is firstPointId
        // + 2.
        int pointId = m_trafficPathArray[pathId1].firstPointId + 1;

        // Lane


        int laneIndex = (vehicleId % 3 == 0) ? 0 : 1;

        // Every third id (0, 3, 6...) takes lane 0 and the others take lane 1. Example: with 2
        // lanes 3.5 apart, lane 0 sits at -1.75 and lane 1 at +1.75 from the path line.
        float laneOffset = GetLaneSideOffset(laneIndex, m_trafficPathArray[pathId1].numberOfLanes,
                                              m_trafficPathArray[pathId1].distanceBetweenLanes);

        // Position
        Vector3 position = m_trafficPointGlobalArray[pointId].position;
        Vector3 forward = m_trafficPointGlobalArray[pointId].forward;
        // (z, 0, -x) is forward turned 90 degrees clockwise seen from above, which is the
        // right-hand side in Unity's Y-up frame. For forward (0,0,1) it gives (1,0,0), so a
        // positive lane offset moves the vehicle to the right.
        Vector3 right = new Vector3(forward.z, 0f, -forward.x);

        position = position + right * laneOffset;

        Quaternion rotation = Quaternion.identity;
        rotation.SetLookRotation(forward, Vector3.up);

        // Vehicle Info

        m_trafficVehicleArray[vehicleId] = new TrafficVehicleInfo();

        // TrafficVehicleInfo is a class (it is cast to subclasses elsewhere), so writing through
        // this local fills the array element in place.
        TrafficVehicleInfo trafficVehicleInfo = m_trafficVehicleArray[vehicleId];

        trafficVehicleInfo.currentPointId = (short)pointId;
        // The first target is the next point on the same path, shifted by the same lane offset
        // along the start point's forward, so the opening segment runs parallel to the path line.
        int targetPointId = pointId + 1;
        trafficVehicleInfo.targetPointId = (short)targetPointId;
        trafficVehicleInfo.laneIndex = (short)laneIndex;
        trafficVehicleInfo.laneOffset = laneOffset;

        trafficVehicleInfo.position = position;
        trafficVehicleInfo.oldPosition = position;
        trafficVehicleInfo.forward = forward;
        // Heading is measured about Y from +Z toward +X: forward (1,0,0) gives 90 and (0,0,-1)
        // gives 180.
        trafficVehicleInfo.angleYDegrees = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;

        Vector3 targetPos = m_trafficPointGlobalArray[targetPointId].position;
        targetPos = GetTargetPosWithLaneOffset(targetPos, forward, laneOffset);
        trafficVehicleInfo.targetPos = targetPos;
        trafficVehicleInfo.targetForward = forward;
        // The distance is kept squared to avoid a square root; the later checks compare it against
        // squared thresholds.
        trafficVehicleInfo.squaredDistanceToTarget = Vector3.SqrMagnitude(targetPos - position);

        trafficVehicleInfo.currentSpeed = 0f;
        // The top speed is random within the configured range. Acceleration and braking are set so
        // that going from rest to maxSpeed takes m_trafficTimeToAccelerate seconds and stopping
        // takes m_trafficTimeToBrake. Example: maxSpeed 12 with 4 seconds to accelerate gives 3
        // per second.
        float maxSpeed = UnityEngine.Random.Range(m_minTopSpeed, m_maxTopSpeed);
        trafficVehicleInfo.maxSpeed = maxSpeed;
        // defaultMaxSpeed keeps the spawn value while maxSpeed can change; the fallback turn-rate
        // factor divides by defaultMaxSpeed.
        trafficVehicleInfo.defaultMaxSpeed = maxSpeed;
        trafficVehicleInfo.acceleration = maxSpeed / m_trafficTimeToAccelerate;
        trafficVehicleInfo.brakeAcceleration = maxSpeed / m_trafficTimeToBrake;
        trafficVehicleInfo.turnSpeedDegrees = m_turnSpeedDegrees;
        trafficVehicleInfo.inAJunction = false;

        trafficVehicleInfo.pathId = m_trafficPointGlobalArray[pointId].pathId;
        trafficVehicleInfo.trafficTileId = m_trafficPathArray[pathId1].trafficTileId;
        // -1 means no vehicle ahead, and pathfindId -1 means no pathfind; both are tested with >=
        // 0 elsewhere.
        trafficVehicleInfo.frontVehicleId = -1;
        trafficVehicleInfo.isBlocked = false;
        trafficVehicleInfo.wasCrashed = false;
        trafficVehicleInfo.isActive = true;

        trafficVehicleInfo.pathfindId = -1;

        trafficVehicleInfo.type = VehicleType.Normal;
        trafficVehicleInfo.specialBehaviour = SpecialBehaviour.None;
        trafficVehicleInfo.specialActionTimer = 0f;
        trafficVehicleInfo.vehicleHealth = 1;
        trafficVehicleInfo.vehicleInitialHealth = trafficVehicleInfo.vehicleHealth;

        // Model size
        trafficVehicleInfo.modelSize = new Vector3(2f, 2f, 4.5f);
        // The 2 x 2 x 4.5 model size set above is a default; UpdateVehiclesInstances replaces it
        // with the prefab's BoxCollider size, and its z value limits the turn rate while moving.
        return true;
    }

    /// <summary>
    /// Spreads the lanes evenly about the path centre line: offset = (laneIndex - (n - 1) / 2) *
    /// spacing. Example: 3 lanes 3 apart give -3, 0 and 3. One lane, or zero lanes, gives 0;
    /// negative values are left of forward.
    /// </summary>
    private float GetLaneSideOffset(int laneIndex, int numberOfLanes, float distanceBetweenLanes) {
        float offset = 0f;
        if (numberOfLanes > 1) {
            offset = (-0.5f * (numberOfLanes - 1) + laneIndex) * distanceBetweenLanes;
        }
        return offset;
    }

    /// <summary>
    /// Shifts a point sideways along forward's right-hand perpendicular; only forward's x and z are
    /// used, so the shift is horizontal.
    /// </summary>
    private Vector3 GetTargetPosWithLaneOffset(Vector3 position, Vector3 forward, float laneOffset) {
        Vector3 right = new Vector3(forward.z, 0f, -forward.x);
        return position + right * laneOffset;
    }

    /// <summary>
    /// Returns the vehicle's signed sideways distance from the line through its current and target
    /// points, clamped to the range -maxOffsetLeft to +maxOffsetRight, with right positive. It
    /// returns 0 when either point id is negative.
    /// </summary>
    private float GetLaneOffsetFromPosition(TrafficVehicleInfo vehicle, float maxOffsetLeft, float maxOffsetRight) {
        int pointIndex1 = vehicle.currentPointId;
        int pointIndex2 = vehicle.targetPointId;
        if (pointIndex1 >= 0 && pointIndex2 >= 0) {
            Vector3 position = vehicle.position;
            Vector3 firstPointPos = m_trafficPointGlobalArray[pointIndex1].position;
            Vector3 direction = m_trafficPointGlobalArray[pointIndex2].position - firstPointPos;
            float distance = Mathf.Sqrt(SqrDistanceToLine(position, firstPointPos, direction));
            // Dot product of the offset from the first point with the direction's right-hand
            // perpendicular (z, -x). Example: direction (0,0,1) and a vehicle 2 units along +x
            // give 2, so it is on the right. This is the same test as
            // IsPointAtTheRightOfSegmentXZ.
            float dotValue = direction.z * (position.x - firstPointPos.x) + -direction.x * (position.z - firstPointPos.z);

            if (dotValue >= 0f) {
                // Right case
                if (distance > maxOffsetRight) {
                    return maxOffsetRight;
                } else {
                    return distance;
                }
            } else {
                // Left case
                if (distance > maxOffsetLeft) {
                    return -maxOffsetLeft;
                } else {
                    return -distance;
                }
            }
        }
        return 0f;
    }

    /// <summary>
    /// Side test in the XZ plane with Y ignored; a point exactly on the line counts as right.
    /// </summary>
    public bool IsPointAtTheRightOfSegmentXZ(Vector3 pointPosition, Vector3 segmentStartPos, Vector3 segmentDirection) {
        float dotValue = segmentDirection.z * (pointPosition.x - segmentStartPos.x) + -segmentDirection.x * (pointPosition.z - segmentStartPos.z);
        return dotValue >= 0f;
    }

    /// <summary>
    /// Copies model transforms back into the simulation state before movement is worked out,
    /// flattening position and forward to y = 0 so later distances are in the XZ plane. Vehicles
    /// without a model keep their simulated values.
    /// </summary>
    private void UpdateVehiclesPhysicsInfo() {
        TrafficVehicleInfo vehicle;
        Transform vehicleTransform;
        float minSpeedDiff = 5f;     //SPEED
        float checkSpeed = 6f;
        for (int vehicleId = 0; vehicleId < m_trafficVehicleCounter; vehicleId++) {
            vehicle = m_trafficVehicleArray[vehicleId];
            if (!vehicle.isActive) {
                continue;
            }
            if (vehicle.hasModel) {
                vehicleTransform = vehicle.vehicleInstance.transform;
                vehicle.position = vehicleTransform.position;
                vehicle.position.y = 0f;
                vehicle.forward = vehicleTransform.forward;
                vehicle.forward.y = 0f;
                vehicle.angleYDegrees = Mathf.Atan2(vehicle.forward.x, vehicle.forward.z) * Mathf.Rad2Deg;
                // We apply physics if the vehicle is allowed to move using its velocity
                if (!vehicle.isBlocked && !vehicle.wasCrashed && !vehicle.waitForTrafficLight && vehicle.currentSpeed > checkSpeed && vehicle.type != VehicleType.Normal) {
                    // Only non-Normal vehicles moving freely above 6 are checked. If the
                    // rigidbody's real speed is more than 5 below currentSpeed while still above
                    // 6, currentSpeed drops to it. Example: currentSpeed 20 with a velocity of 12
                    // gives 12 < 15, so it becomes 12; a velocity of 16 leaves it unchanged.
                    float velocityMagnitude = vehicle.rigidbody.velocity.magnitude;
                    if (velocityMagnitude < vehicle.currentSpeed - minSpeedDiff && velocityMagnitude > checkSpeed) {
                        vehicle.currentSpeed = velocityMagnitude;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order matters: physics state is read back first, then collisions are checked, and only
    /// then does each vehicle pick its speed and move.
    /// </summary>
    private void UpdateTrafficVehicles(float dt) {

        UpdateVehiclesPhysicsInfo();
        CheckVehiclesCollision();

        // Vehicle
        float stopUmbral = 25f;
        TrafficVehicleInfo vehicle;
        for (int vehicleId = 0; vehicleId < m_trafficVehicleCounter; vehicleId++) {
            vehicle = m_trafficVehicleArray[vehicleId];

            // Old position
            vehicle.oldPosition = vehicle.position;

            // Vehicles placed by level design
            if (vehicle.isTrainingVehicle) {
                // Training vehicles are handled entirely by UpdateTrainingVehicle and skip the
                // timers and movement below.
                UpdateTrainingVehicle(dt, vehicleId);
                continue;
            }

            // Vehicle is waiting for a certain time
            if (vehicle.stopTimer > 0f) {
                // The stop timer counts down and is clamped to exactly 0. Each wait clears its own
                // condition and unblocks only if the other is also clear. Example: with stopTimer
                // 2 and a radius of 30, the timer ending leaves the vehicle blocked; the player
                // later coming within 30 clears the radius and, since stopTimer is 0, unblocks it.
                vehicle.stopTimer -= dt;
                if (vehicle.stopTimer <= 0f) {
                    vehicle.stopTimer = 0f;
                    if (vehicle.waitForPlayerRadius <= 0f) {
                        vehicle.isBlocked = false;
                    }
                }
            }

            // Vehicle has to wait for the user
            if (vehicle.waitForPlayerRadius > 0f && m_playerInfoIsValid) {
                if ((vehicle.position - m_playerTransform.position).sqrMagnitude < vehicle.waitForPlayerRadius * vehicle.waitForPlayerRadius) {
                    vehicle.waitForPlayerRadius = 0f;
                    if (vehicle.stopTimer == 0f) {
                        vehicle.isBlocked = false;
                    }
                }
            }

            // Blocked, crashed or inactive vehicles do not move, though their stop and
            // player-radius waits above still update.
            if (vehicle.isBlocked || vehicle.wasCrashed || !vehicle.isActive) {
                continue;
            }

            // Special action timer will allow cooldown between different action to avoid them
            // to happen continuously.
            if (vehicle.specialActionTimer > 0f) {
                // Cooldown counts down and is clamped at 0.
                vehicle.specialActionTimer -= dt;
                if (vehicle.specialActionTimer < 0f) {
                    vehicle.specialActionTimer = 0f;
                }
            }

            // Vehicle is active so we manage it's movement
            if (vehicle.type != VehicleType.Normal) {
                // Every non-Normal type gets all its movement from UpdateSpecialVehicle; the rest
                // of this branch applies to Normal vehicles only.
                UpdateSpecialVehicle(dt, vehicleId);
            } else {
                float maxSpeed = vehicle.maxSpeed;

                // Set when the junction rule picked the cap; braking then runs at half rate.
                bool useJunctionSlow = false;

                // Panic runs in two phases: PanicStart accelerates up to maxSpeed, then PanicEnd
                // caps speed at 0. Once stopped, the vehicle is marked crashed with health 0, so
                // the crashed check above keeps it still afterwards.
                if (vehicle.controlState == VehicleControlState.PanicStart) {
                    maxSpeed = vehicle.maxSpeed;
                    if (vehicle.currentSpeed >= maxSpeed) {
                        vehicle.controlState = VehicleControlState.PanicEnd;
                    }
                } else if (vehicle.controlState == VehicleControlState.PanicEnd) {
                    maxSpeed = 0f;
                    if (vehicle.currentSpeed <= 0f) {
                        vehicle.controlState = VehicleControlState.Normal;
                        vehicle.vehicleHealth = 0;
                        vehicle.wasCrashed = true;
                    }
                } else {
                    // Check traffic lights
                    if (CheckTrafficLightBlockState(vehicle.targetPointId) && vehicle.squaredDistanceToTarget <= stopUmbral) {
                        vehicle.waitForTrafficLight = true;
                        maxSpeed = 0f;
                    } else {
                        vehicle.waitForTrafficLight = false;
                        if (vehicle.frontVehicleId >= 0) {
                            if (vehicle.frontVehicleSpeed <= vehicle.maxSpeed) {
                                // The player car's id is checked first, so it is never used to
                                // index m_trafficVehicleArray.
                                if (vehicle.frontVehicleId == m_playerCarFakeId) {
                                    maxSpeed = vehicle.frontVehicleSpeed;
                                } else {
                                    // A closer vehicle ahead halves the cap. Example: at a front
                                    // speed of 8, a gap of 4 (16 squared, below 25) gives a cap of
                                    // 4, while a gap of 6 gives 8.
                                    float squaredDistanceToFrontVehicle = Vector3.SqrMagnitude(vehicle.position - m_trafficVehicleArray[vehicle.frontVehicleId].position);
                                    if (squaredDistanceToFrontVehicle < 25f) {
                                        maxSpeed = vehicle.frontVehicleSpeed * 0.5f;
                                    } else {
                                        maxSpeed = vehicle.frontVehicleSpeed;
                                    }
                                }
                            }
                        } else {
                            // With nothing ahead and the current point in a junction, the cap is
                            // 80% of maxSpeed but at least 10. Example: maxSpeed 20 gives 16, and
                            // maxSpeed 10 gives 10.
                            if (IsJunctionType(vehicle.currentPointId)) {
                                maxSpeed = Mathf.Max(10f, vehicle.maxSpeed * 0.8f);
                                useJunctionSlow = true;
                            }
                        }
                    }
                }

                // Vehicle movement speed
                if (vehicle.currentSpeed < maxSpeed) {
                    // Speed rises at the acceleration rate and is clamped so it never overshoots
                    // the cap. Example: 3 per second at dt 0.02 adds 0.06 per frame.
                    vehicle.currentSpeed += vehicle.acceleration * dt;
                    if (vehicle.currentSpeed > maxSpeed) {
                        vehicle.currentSpeed = maxSpeed;
                    }
                } else if (vehicle.currentSpeed > maxSpeed) {
                    // Braking runs at half rate when the junction rule set the cap, and is clamped
                    // so speed never drops below the cap.
                    if (useJunctionSlow) {
                        vehicle.currentSpeed -= vehicle.brakeAcceleration * 0.5f * dt;
                    } else {
                        vehicle.currentSpeed -= vehicle.brakeAcceleration * dt;
                    }
                    if (vehicle.currentSpeed < maxSpeed) {
                        vehicle.currentSpeed = maxSpeed;
                    }
                }

                // Vehicle movement
                float maxRotationSpeedValue;
                // Smoothed turning applies only with a model, positive speed, Normal control and
                // smoothing enabled. The turn rate is the remaining heading change divided by the
                // time to reach the target, times 2.5, with a floor of 5 degrees per second.
                // Example: 45 degrees left, 10 units away at speed 10 gives 1 s, so 112.5 degrees
                // per second.
                if (vehicle.hasModel && vehicle.currentSpeed > 0f && m_trafficSmoothing && vehicle.controlState == VehicleControlState.Normal) {
                    float fixedTurnSpeedDegrees = 2.5f;
                    float minTurnSpeedDegrees = 5f;
                    float targetAngleY = Mathf.Atan2(vehicle.targetForward.x, vehicle.targetForward.z) * Mathf.Rad2Deg;
                    float turnAngleDiff = Mathf.Abs(Mathf.DeltaAngle(vehicle.angleYDegrees, targetAngleY));
                    float turnRemainingTime = Mathf.Sqrt(vehicle.squaredDistanceToTarget) / vehicle.currentSpeed;
                    float turnSpeedDegrees = (turnAngleDiff / turnRemainingTime) * fixedTurnSpeedDegrees;
                    if (turnSpeedDegrees < minTurnSpeedDegrees) {
                        turnSpeedDegrees = minTurnSpeedDegrees;
                    }
                    maxRotationSpeedValue = turnSpeedDegrees * Mathf.Deg2Rad * dt;
                    // 2 * asin(d / L) is the angle a chord of length d cuts on a circle of
                    // diameter L, so turning is limited to a circle sized by the model length.
                    // Example: speed 10, dt 0.02 and length 4.5 give about 0.089 rad per frame.
                    float rotationSpeedToDisplacement = 2f * Mathf.Asin(vehicle.currentSpeed * dt / vehicle.modelSize.z);
                    if (maxRotationSpeedValue > rotationSpeedToDisplacement) {
                        maxRotationSpeedValue = rotationSpeedToDisplacement;
                    }
                } else {
                    // Otherwise the fixed turn rate is scaled by speed over defaultMaxSpeed,
                    // clamped to 0..1. A stopped vehicle does not turn; at half speed, 90 degrees
                    // per second becomes 45.
                    float rotationSpeed = vehicle.turnSpeedDegrees * Mathf.Deg2Rad * dt;
                    float rotationSpeedFactor = Mathf.Clamp01(vehicle.currentSpeed / vehicle.defaultMaxSpeed);
                    maxRotationSpeedValue = rotationSpeed * rotationSpeedFactor;
                }
                // The aim is recomputed toward the lane-shifted target each frame. RotateTowards
                // with a magnitude delta of 0 keeps forward's current length, and the lines below
                // flatten and normalise it so displacement equals speed * dt.
                vehicle.targetForward = vehicle.targetPos - vehicle.position;
                if (maxRotationSpeedValue > 0f) {
                    vehicle.forward = Vector3.RotateTowards(vehicle.forward, vehicle.targetForward, maxRotationSpeedValue, 0f);
                }
                vehicle.forward.y = 0f;
                if (!Mathf.Approximately(vehicle.forward.sqrMagnitude, 1f)) {
                    vehicle.forward.Normalize();
                }
                vehicle.angleYDegrees = Mathf.Atan2(vehicle.forward.x, vehicle.forward.z) * Mathf.Rad2Deg;
                float displacement = vehicle.currentSpeed * dt;
                vehicle.position += vehicle.forward * displacement;

                // The previous squared distance is kept for the diagonal reach test below.
                float oldSquaredDistanceToTarget = vehicle.squaredDistanceToTarget;
                vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);
                // The vehicle advances to a new point only while its cap is above zero, so a
                // vehicle held by a light or in PanicEnd keeps its current points.
                if (maxSpeed > 0f) {
                    bool targetPointXZReached = false;
                    Vector3 targetForward = m_trafficPointGlobalArray[vehicle.targetPointId].forward;
                    // On axis-aligned segments, the target counts as reached once the vehicle
                    // passes its coordinate minus m_reachTargetDistance along the travel axis,
                    // whatever its sideways lane offset. Example: forward (1,0,0), target x 100
                    // and reach distance 1 mean reached once x >= 99.
                    if (targetForward.x != 0f && targetForward.z == 0f) {
                        // Move through X-Axis
                        if (targetForward.x > 0f) {
                            targetPointXZReached = vehicle.position.x >= m_trafficPointGlobalArray[vehicle.targetPointId].position.x - m_reachTargetDistance;
                        } else {
                            targetPointXZReached = vehicle.position.x <= m_trafficPointGlobalArray[vehicle.targetPointId].position.x + m_reachTargetDistance;
                        }
                    } else if (targetForward.x == 0f && targetForward.z != 0f) {
                        // Move through Z-Axis
                        if (targetForward.z > 0f) {
                            targetPointXZReached = vehicle.position.z >= m_trafficPointGlobalArray[vehicle.targetPointId].position.z - m_reachTargetDistance;
                        } else {
                            targetPointXZReached = vehicle.position.z <= m_trafficPointGlobalArray[vehicle.targetPointId].position.z + m_reachTargetDistance;
                        }
                    } else {
                        // On diagonal segments, the target counts as reached when the previous
                        // distance was within one frame's displacement plus the reach distance.
                        // Example: 0.3 + 1 means reached once the old squared distance is at most
                        // 1.69.
                        float epsilonDistance = displacement + m_reachTargetDistance;
                        targetPointXZReached = epsilonDistance * epsilonDistance >= oldSquaredDistanceToTarget;
                    }

                    // If we move between points we have to change our internal state
                    if (targetPointXZReached) {
                        int nextPointId;
                        int nextTargetPointId;
                        int nextLaneIndex;
                        bool pathfindReachedEnd;
                        // A result of -1 (dead end) or 1 (no usable junction exit) blocks and
                        // stops the vehicle and skips its model update this frame. A result of 0
                        // supplies the new point ids.
                        int nextPointResult = GetNextPointAndTarget(vehicle.currentPointId, vehicle.targetPointId, vehicle.laneIndex, out nextPointId, out nextTargetPointId, out nextLaneIndex, true, vehicleId, out pathfindReachedEnd);
                        if (nextPointResult < 0) {
                            // Road ends
                            vehicle.isBlocked = true;
                            vehicle.currentSpeed = 0f;
                            continue;
                        } else if (nextPointResult > 0) {
                            vehicle.isBlocked = true;
                            vehicle.currentSpeed = 0f;
                            continue;
                        } else {
                            // Road/junction contines we set the new internal points data
                            vehicle.currentPointId = (short)nextPointId;
                            vehicle.targetPointId = (short)nextTargetPointId;
                            vehicle.pathId = m_trafficPointGlobalArray[nextPointId].pathId;
                            vehicle.trafficTileId = m_trafficPathArray[vehicle.pathId].trafficTileId;

                            // A lane index comes back only when a junction exit was chosen through
                            // the traffic-light logic; the offset is then recomputed from the
                            // junction's lane count and spacing. A pathfind-chosen exit and road
                            // tiles return -1, so the previous laneOffset carries over.
                            if (nextLaneIndex >= 0) {
                                vehicle.inAJunction = true;
                                vehicle.laneIndex = (short)nextLaneIndex;

                                TrafficRoadType trafficRoadType = m_trafficTileArray[vehicle.trafficTileId].roadType;
                                // Index of the target point within the junction path; it selects
                                // the lane count and spacing for that exit.
                                int targetPathId = vehicle.targetPointId - m_trafficPathArray[vehicle.pathId].firstPointId;
                                int junctionNumberOfLanes = GetJunctionNumberOfLanes(trafficRoadType, targetPathId);
                                float junctionLaneDistance = GetJunctionLaneDistance(trafficRoadType, targetPathId);
                                float laneOffset = GetLaneSideOffset(vehicle.laneIndex, junctionNumberOfLanes, junctionLaneDistance);
                                vehicle.laneOffset = laneOffset;
                            } else {
                                vehicle.inAJunction = false;
                            }

                            // The new target is shifted along its own forward by the lane offset.
                            // Aim and squared distance are reset so the next reach test measures
                            // from this target.
                            vehicle.targetPos = m_trafficPointGlobalArray[nextTargetPointId].position;
                            Vector3 nextTargetForward = m_trafficPointGlobalArray[nextTargetPointId].forward;
                            vehicle.targetPos = GetTargetPosWithLaneOffset(vehicle.targetPos, nextTargetForward, vehicle.laneOffset);
                            vehicle.targetForward = vehicle.targetPos - vehicle.position;
                            vehicle.targetForward.Normalize();

                            vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);
                        }
                    }
                }

                if (vehicle.hasModel) {
                    // Only vehicles with a model push state to a rigidbody; vehicles without a
                    // model move purely by the integration above.
                    UpdateNormalVehicleModel(vehicle);
                }
            }
        }
    }

    /// <summary>
    /// Sets the yaw and a velocity along forward; after the physics step, UpdateVehiclesPhysicsInfo
    /// reads the result back at the start of the next traffic update.
    /// </summary>
    private void UpdateNormalVehicleModel(TrafficVehicleInfo vehicle)
    {
        vehicle.rigidbody.MoveRotation(Quaternion.Euler(0f, vehicle.angleYDegrees, 0f));
        vehicle.rigidbody.velocity = vehicle.forward * vehicle.currentSpeed;
    }

    /// <summary>
    /// Attaches a model inside c_enteringScreenSqrDistance of the player and removes it at or
    /// beyond c_exitingScreenSqrDistance; when the exit distance is larger, vehicles in between
    /// keep their current state. Training vehicles keep their models, and nothing runs without
    /// valid player info.
    /// </summary>
    private void UpdateVehiclesInstances() {
        if (!m_playerInfoIsValid) {
            return;
        }
        TrafficVehicleInfo vehicle;
        Vector3 playerPosition = m_playerTransform.position;
        for (int vehicleId = 0; vehicleId < m_trafficVehicleCounter; vehicleId++) {
            vehicle = m_trafficVehicleArray[vehicleId];
            float squaredDistanceToPlayer = Vector3.SqrMagnitude(vehicle.position - playerPosition);
            if (squaredDistanceToPlayer < c_enteringScreenSqrDistance && !vehicle.hasModel) {
                // Crashed or inactive vehicles never receive a new model.
                if (vehicle.wasCrashed || !vehicle.isActive) {
                    continue;
                }
                // A Normal vehicle picks a prefab once, going round-robin through m_NpcPrefabs;
                // with 3 prefabs the order is 0, 1, 2, 0 and so on. Other types use whatever
                // vehiclePrefab they already hold.
                if (vehicle.type == VehicleType.Normal) {
                    // ReferenceEquals skips Unity's overloaded ==, so only a true null reference
                    // counts here.
                    if (ReferenceEquals(vehicle.vehiclePrefab, null)) {
                        vehicle.vehiclePrefab = m_NpcPrefabs[m_trafficPrefabIndex];
                        m_trafficPrefabIndex++;
                        if (m_trafficPrefabIndex >= m_NpcPrefabs.Length) {
                            m_trafficPrefabIndex = 0;
                        }
                        BoxCollider vehicleBoxCollider = vehicle.vehiclePrefab.GetComponent<BoxCollider>();
                        if (!ReferenceEquals(vehicleBoxCollider, null)) {
                            vehicle.modelSize = vehicleBoxCollider.size;
                        }
                    }
                }
                // Activate model
                vehicle.vehicleInstance = PoolManager.Instance.GetInstance(vehicle.vehiclePrefab);
                // The pooled instance is placed at the simulated position and heading, so the
                // model continues from where the simulation left off.
                vehicle.vehicleInstance.transform.position = vehicle.position;
                vehicle.vehicleInstance.transform.forward = vehicle.forward;
                vehicle.hasModel = true;

                if (vehicle.isTrainingVehicle && vehicle.trainingTransformParent != null) {
                    vehicle.vehicleInstance.transform.parent = vehicle.trainingTransformParent;
                }

                // The TrafficGameObject component ties the instance back to this slot id through
                // SetInfoId, and is added when the instance lacks one.
                TrafficGameObject trafficGameObject = vehicle.vehicleInstance.GetComponent<TrafficGameObject>();
                if (ReferenceEquals(trafficGameObject, null)) {
                    trafficGameObject = vehicle.vehicleInstance.AddComponent<TrafficGameObject>();
                }
                trafficGameObject.SetInfoId(vehicleId);

                // The cached rigidbody is what UpdateVehiclesPhysicsInfo and
                // UpdateNormalVehicleModel read and drive.
                vehicle.rigidbody = vehicle.vehicleInstance.GetComponent<Rigidbody>();

            } else if (squaredDistanceToPlayer >= c_exitingScreenSqrDistance && vehicle.hasModel && !vehicle.isTrainingVehicle) {
                // Passing false keeps isActive set for a live vehicle, so it keeps simulating
                // without a model and can get one back on approach.
                DeactivateVehicle(vehicle, false);
            }
        }
    }

    /// <summary>
    /// Hides the model, clears model references and, for special types, destroys the decal and
    /// health bar. The vehicle becomes inactive when crashed, when clearIsActive is true, or when
    /// delayedEnding is set; of those, only non-crashed vehicles also go through
    /// DisableVehicleForever.
    /// </summary>
    public void DeactivateVehicle(TrafficVehicleInfo vehicle, bool clearIsActive = true)
    {
        // The shown callers reach this only for vehicles with hasModel set, so vehicleInstance is
        // non-null here.
        vehicle.vehicleInstance.SetActive(false);
        
        if (vehicle.type != VehicleType.Normal)
        {
            // The direct cast requires every non-Normal vehicle to be a SpecialTrafficVehicleInfo;
            // otherwise it throws InvalidCastException.
            SpecialTrafficVehicleInfo specialInfo = (SpecialTrafficVehicleInfo)vehicle;
            if (specialInfo.indicatorDecalInstance != null)
            {
                Destroy(specialInfo.indicatorDecalInstance);
                specialInfo.indicatorDecalInstance = null;
            }

            Destroy(specialInfo.m_healthBarInstance);
            specialInfo.m_healthBarInstance = null;
        }

        vehicle.vehicleInstance = null;
        vehicle.rigidbody = null;
        vehicle.hasModel = false;
        if (vehicle.wasCrashed || clearIsActive || vehicle.delayedEnding) {
            vehicle.isActive = false;

            if (!vehicle.wasCrashed)
            {
                if (clearIsActive || vehicle.delayedEnding)
                {
                    DisableVehicleForever(vehicle);
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range ids and vehicles that are crashed, inactive or already ending are ignored. A
    /// vehicle with a model keeps running without its special behaviours until DeactivateVehicle
    /// removes it; without a model it ends at once.
    /// </summary>
    public void SetVehicleDelayedEnding(int vehicleId) {
        if (vehicleId < 0 || vehicleId >= m_trafficVehicleCounter) {
            return;
        }
        TrafficVehicleInfo vehicle = m_trafficVehicleArray[vehicleId];
        if (vehicle.wasCrashed || !vehicle.isActive || vehicle.delayedEnding) {
            return;
        }
        if (vehicle.hasModel) {
            vehicle.delayedEnding = true;
            // The as cast yields null for Normal vehicles, so the decal step only touches special
            // types.
            SpecialTrafficVehicleInfo specialInfo = vehicle as SpecialTrafficVehicleInfo;
            if (specialInfo != null && specialInfo.indicatorDecalInstance != null)
            {
                Destroy(specialInfo.indicatorDecalInstance);
                specialInfo.indicatorDecalInstance = null;
            }
            DisableSpecialBehaviours(vehicle);
        } else {
            vehicle.isActive = false;
            DisableVehicleForever(vehicle);
        }
    }

    /// <summary>
    /// Turns off pathfind and player targeting and every type-specific behaviour flag, so the
    /// vehicle falls back to plain movement, and releases any pathfind it holds.
    /// </summary>
    private void DisableSpecialBehaviours(TrafficVehicleInfo vehicle) {
        vehicle.usePathfindTarget = false;
        vehicle.targetPlayer = false;
        if (vehicle.type == VehicleType.Suspect) {
            SuspectVehicleInfo suspect = (SuspectVehicleInfo)vehicle;
            suspect.canEscapePlayer = false;
            // The intimidation countdown is restored to its full time.
            suspect.intimidateTimeLeft = suspect.intimidateTime;
            suspect.useRunAfterHit = false;
            suspect.useWeaving = false;
            suspect.useUTurn = false;
            suspect.usePlayerRamming = false;
            suspect.useFakeTurn = false;
            suspect.useBrakeStop = false;
            suspect.useTurboBoost = false;
            suspect.useShotAtPlayer = false;
            suspect.useBombAtPlayer = false;
            suspect.useShotInTheAir = false;
            suspect.useAttackPlayer = false;
        } else if (vehicle.type == VehicleType.EscortMe) {
            EscortVehicleInfo escortMe = (EscortVehicleInfo)vehicle;
            escortMe.reachTargetRadius = 0f;
            // The escort's reach radius is zeroed and its near-player radius set very large.
            escortMe.nearPlayerRadius = 1000000f;
        } else if (vehicle.type == VehicleType.AttackEscort) {
            EscortAttackerVehicleInfo attackEscort = (EscortAttackerVehicleInfo)vehicle;
            attackEscort.escortToAttackId = -1;
            attackEscort.attackEscortRadius = 0f;
            attackEscort.hitEscortDamage = 0;
        }

        if (vehicle.pathfindId >= 0) {
            ClearVehiclePathfind(vehicle);
        }
    }

    /// <summary>
    /// Zeroes health and speed and releases any pathfind; it leaves isActive alone, so callers
    /// clear it themselves.
    /// </summary>
    private void DisableVehicleForever(TrafficVehicleInfo vehicle) {

        vehicle.vehicleHealth = 0;
        vehicle.currentSpeed = 0f;

        if (vehicle.pathfindId >= 0) {
            ClearVehiclePathfind(vehicle);
        }
    }

    /// <summary>
    /// Returns 0 with the next point and target set, -1 at a dead end (unlinked target or a
    /// junction without a traffic light), or 1 when no junction exit can be found. On a road tile
    /// it steps one point along the same path; at a path end or inside a junction it follows the
    /// target point's link into the next tile.
    /// </summary>
    private int GetNextPointAndTarget(int pointId, int targetPointId, int laneIndex,
                                       out int nextPointId, out int nextTargetPointId, out int nextLaneIndex,
                                       bool checkTrafficLight, int vehicleId,
                                       out bool pathfindPathEnd) {
        // Outputs start at -1, so anything not chosen reads as unset, and callers rely on
        // nextLaneIndex -1 meaning no junction lane.
        nextPointId = -1;
        nextTargetPointId = -1;
        nextLaneIndex = -1;
        pathfindPathEnd = false;

        int pathId = m_trafficPointGlobalArray[pointId].pathId;
        int tileId = m_trafficPathArray[pathId].trafficTileId;
        TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
        bool isJunctionTile = IsJunctionType(roadType);

        bool reachedEnd = false;

        // A vehicle on a junction tile is on its way to an exit, so it has to link onward.
        if (isJunctionTile) {
            // We are in a junction
            reachedEnd = true;
        } else {
            // We are in a road tile
            int numberOfPoints = m_trafficPathArray[pathId].numberOfPoints;
            int pathFirstPoint = m_trafficPathArray[pathId].firstPointId;
            int roadLastPoint = pathFirstPoint + numberOfPoints - 1;
            // Example: a path starting at 40 with 5 points ends at 44; target 43 gives point 43
            // with target 44, while target 44 reaches the end.
            if (targetPointId < roadLastPoint) {
                nextPointId = targetPointId;
                nextTargetPointId = nextPointId + 1;
            } else {
                reachedEnd = true;
            }
        }

        // If we reached the end we have to look for a new tile to connect
        if (reachedEnd) {
            // Check connectivity
            if (!m_trafficPointGlobalArray[targetPointId].isLinked) {
                // An unlinked end point is a dead end.
                return -1;
            }
            // On the same pathway
            int linkedPointId = m_trafficPointGlobalArray[targetPointId].linkPointId;
            int linkedPathId = m_trafficPointGlobalArray[linkedPointId].pathId;
            int linkedTileId = m_trafficPathArray[linkedPathId].trafficTileId;
            TrafficRoadType linkedRoadType = m_trafficTileArray[linkedTileId].roadType;
            bool isJunction = IsJunctionType(linkedRoadType);

            // TrafficVehicle has pathfind...
            int pathfindResultId = m_trafficVehicleArray[vehicleId].pathfindId;
            // A pathfind counts only when its entry exists and lists more than one tile, so there
            // is a next tile to steer toward.
            bool hasPathfind = pathfindResultId >= 0 && m_pathfindResultDictionary.ContainsKey(pathfindResultId)
                               && m_pathfindResultDictionary[pathfindResultId].tileIdList.Count > 1;

            if (isJunction) {
                // If vehicle has pathfind we check the junction and try to keep it on the path
                if (hasPathfind) {
                    int localVehicleId = vehicleId;
                    int localIndex = m_trafficVehicleArray[localVehicleId].pathfindListIndex;
                    int pathfindListSize = m_pathfindResultDictionary[pathfindResultId].tileIdList.Count;
                    // Scans forward from the stored progress index for the junction being entered.
                    // Reaching the last list entry fires the end event. On a match it stores the
                    // index and picks the exit at an odd offset whose link leads to the next
                    // listed tile, returning 0 with no lane and without the traffic-light check;
                    // if none leads there, the pathfind ends and the light logic below runs.
                    for (int i = localIndex; i < pathfindListSize; i++) {
                        if (i == pathfindListSize - 1) {
                            ReachPathfindEndEvent(localVehicleId);
                            pathfindPathEnd = true;
                            break;
                        }
                        int tileIdInList = m_pathfindResultDictionary[pathfindResultId].tileIdList[i];
                        if (tileIdInList == linkedTileId) {
                            m_trafficVehicleArray[localVehicleId].pathfindListIndex = (short)i;
                            int nextTileId = m_pathfindResultDictionary[pathfindResultId].tileIdList[i + 1];
                            int junctionFirstPoint = m_trafficPathArray[linkedPathId].firstPointId;
                            for (int j = 1; j < m_trafficPathArray[linkedPathId].numberOfPoints; j += 2) {
                                int junctionExitPointId = junctionFirstPoint + j;
                                // We will select a closest exit of the junction according to our path
                                // for example we could come from the top of the junction and go right, instead of
                                // continuing forward to make a U-Turn
                                if (m_trafficPointGlobalArray[junctionExitPointId].isLinked) {
                                    int junctionExitLinkedId = m_trafficPointGlobalArray[junctionExitPointId].linkPointId;
                                    int junctionExitPathId = m_trafficPointGlobalArray[junctionExitLinkedId].pathId;
                                    int junctionLinkedTileId = m_trafficPathArray[junctionExitPathId].trafficTileId;
                                    if (junctionLinkedTileId == nextTileId) {
                                        // We found a new path we will set the target to the linked point
                                        // and the selected junction exit
                                        nextPointId = linkedPointId;
                                        nextTargetPointId = junctionExitPointId;
                                        return 0;
                                    }
                                }
                            }
                            ReachPathfindEndEvent(localVehicleId);
                            pathfindPathEnd = true;
                            break;
                        }
                    }
                }

                // Check junction traffic light
                int trafficLightId = m_trafficPointGlobalArray[linkedPointId].trafficLightId;
                if (trafficLightId < 0) {
                    return -1;
                }
                int trafficLightStateIndex = m_trafficLightArray[trafficLightId].stateIndex;
                int junctionEntranceIndex = linkedPointId - m_trafficPathArray[linkedPathId].firstPointId;
                int junctionExitPoint;
                if (checkTrafficLight) {
                    // The light-aware exit is tried first when asked for; failing that, the unsafe
                    // search runs with the other flag set. Only when both find nothing does the
                    // vehicle wait with result 1.
                    junctionExitPoint = GetJunctionExitPoint(linkedTileId, linkedRoadType, trafficLightStateIndex, laneIndex, junctionEntranceIndex);
                } else {
                    junctionExitPoint = GetUnsafeJunctionExitPoint(linkedTileId, linkedRoadType, trafficLightStateIndex, laneIndex, junctionEntranceIndex,
                                                             true, true, m_forceCheckBlockedExits);
                }
                if (junctionExitPoint < 0) {
                    junctionExitPoint = GetUnsafeJunctionExitPoint(linkedTileId, linkedRoadType, trafficLightStateIndex, laneIndex, junctionEntranceIndex,
                                                             false, false, true);
                    if (junctionExitPoint < 0) {
                        return 1;
                    }
                }
                nextPointId = linkedPointId;
                // The exit value packs the point offset and the lane as offset *
                // m_maxNumberOfLanes + lane. Example: with 2 lanes, 7 gives offset 3 and lane 1.
                int junctionExitTargetIndex = junctionExitPoint / (m_maxNumberOfLanes);
                nextTargetPointId = m_trafficPathArray[linkedPathId].firstPointId + junctionExitTargetIndex;
                nextLaneIndex = junctionExitPoint - junctionExitTargetIndex * (m_maxNumberOfLanes);
            } else {
                // Next tile will be a road tile
                // If vehicle has pathfind we check the junction and try to keep it on the path
                if (hasPathfind) {
                    // On a road link, the pathfind ends when the linked tile is the list's final
                    // tile; either way the vehicle continues onto the linked point.
                    int pathfindListSize = m_pathfindResultDictionary[pathfindResultId].tileIdList.Count;
                    int pathfindListTarget = m_pathfindResultDictionary[pathfindResultId].tileIdList[pathfindListSize - 1];
                    if (linkedTileId == pathfindListTarget) {
                        ReachPathfindEndEvent(vehicleId);
                        pathfindPathEnd = true;
                    }
                }
                nextPointId = linkedPointId;
                nextTargetPointId = nextPointId + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Keeps active, uncrashed Suspect vehicles with valid ids that use pathfind targets and are
    /// not CrossCountry. Only when at least two qualify and none yet has a pathfind are they all
    /// sent toward one new shared target tile; with one candidate, or once any has a path, nothing
    /// changes.
    /// </summary>
    private void UpdatePathfindTarget() {
        int numObjects = m_pathfindTargetVehicles.Count;
        TrafficVehicleInfo vehicle;

        // Re-check candidates
        List<int> trustedCandidates = new List<int>();
        int trustedCandidateCount = 0;
        for (int i = 0; i < numObjects; i++) {
            int vehicleId = m_pathfindTargetVehicles[i];
            if (vehicleId < 0 || vehicleId >= m_trafficVehicleCounter) {
                continue;
            }
            vehicle = m_trafficVehicleArray[vehicleId];
            if (vehicle.wasCrashed || !vehicle.isActive || !vehicle.usePathfindTarget
                || vehicle.type != VehicleType.Suspect || vehicle.specialBehaviour == SpecialBehaviour.CrossCountry) {
                continue;
            }
            trustedCandidates.Add(vehicleId);
            if (vehicle.pathfindId >= 0) {
                trustedCandidateCount++;
            }
        }
        numObjects = trustedCandidates.Count;

        // We will work with this list now...
        if (numObjects > 1 && trustedCandidateCount == 0) {
            m_pathfindTargetTileId = GetPathfindTargetTileId();

            if (m_pathfindTargetTileId >= 0) {
                for (int listId = 0; listId < numObjects; listId++) {
                    int vehicleId = trustedCandidates[listId];
                    // We update the pathfind target
                    SetCoordinationTargetPathfind(vehicleId);
                }
            }
        }
    }

    /// <summary>
    /// Picks a random tile in [0, m_trafficTileCounter) and returns -1 when there are no tiles.
    /// With a previous target, it redraws until the tile is within 16 grid cells of it on both X
    /// and Z; the previous target itself qualifies. Example: from (10,10), (30,12) is redrawn and
    /// (20,25) is kept.
    /// </summary>
    private int GetPathfindTargetTileId() {
        if (m_trafficTileCounter <= 0) {
            return -1;
        }
        int resultTileId;
        int localCounter = 0;
        if (m_pathfindTargetTileId >= 0) {
            int x0 = m_trafficTileArray[m_pathfindTargetTileId].mapX;
            int z0 = m_trafficTileArray[m_pathfindTargetTileId].mapZ;
            bool checkLimits = false;
            int minGridDistance = 16;
            bool farFromLimits = false;
            do {
                resultTileId = UnityEngine.Random.Range(0, m_trafficTileCounter);
                int x1 = m_trafficTileArray[resultTileId].mapX;
                int z1 = m_trafficTileArray[resultTileId].mapZ;
                farFromLimits = (Mathf.Abs(x1 - x0) > minGridDistance || Mathf.Abs(z1 - z0) > minGridDistance);
                localCounter++;
            } while (checkLimits || farFromLimits);
        } else {
            bool checkLimits = false;
            do {
                resultTileId = UnityEngine.Random.Range(0, m_trafficTileCounter);
                localCounter++;
            } while (checkLimits);
        }
        return resultTileId;
    }

    public void SetPathfindTargetTime(float targetTime) {
    }

    /// <summary>
    /// A junction tile counts as blocked only when every even-offset point of its path is blocked;
    /// a road tile counts as blocked when either of its two paths is.
    /// </summary>
    private bool CheckTileBlocked(int tileId) {
        bool isJunctionTile = IsJunctionType(m_trafficTileArray[tileId].roadType);
        if (isJunctionTile) {
            int pathId = m_trafficTileArray[tileId].pathId1;
            for (int pointIndex = 0; pointIndex < m_trafficPathArray[pathId].numberOfPoints; pointIndex += 2) {
                int linkPointId = m_trafficPathArray[pathId].firstPointId + pointIndex;
                if (!m_trafficPointGlobalArray[linkPointId].isBlocked) {
                    return false;
                }
            }
            return true;
        }

        int globalPathId = m_trafficTileArray[tileId].pathId1;
        if (m_trafficPathArray[globalPathId].isBlocked) {
            return true;
        }
        globalPathId = m_trafficTileArray[tileId].pathId2;
        if (m_trafficPathArray[globalPathId].isBlocked) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Routes the vehicle from its current tile to the shared target tile, aiming at that tile's
    /// bounds centre.
    /// </summary>
    private void SetCoordinationTargetPathfind(int vehicleId) {
        int currentTileIndex = m_trafficVehicleArray[vehicleId].trafficTileId;
        int targetTileIndex = m_pathfindTargetTileId;
        Vector3 currentPosition = m_trafficVehicleArray[vehicleId].position;
        Vector3 targetPosition = m_trafficTileArray[targetTileIndex].bounds.center;
        SetVehicleFrontPathfind(vehicleId, currentTileIndex, targetTileIndex,
                                currentPosition, targetPosition, false);
    }

    /// <summary>
    /// Clears the vehicle's pathfind through the id-based overload; GetNextPointAndTarget calls it
    /// when the tile list runs out.
    /// </summary>
    private void ReachPathfindEndEvent(int vehicleId) {
        ClearVehiclePathfind(vehicleId);
    }

    /// <summary>
    /// Targets the tile under the player. When the player is off the tile grid it uses the last
    /// valid tile, and with none recorded yet no pathfind is set. The aim point is the player's
    /// actual position, not a tile centre.
    /// </summary>
    private void UpdatePathfindToPlayer(int vehicleId) {

        if (!m_playerInfoIsValid) {
            return;
        }

        Vector3 vehiclePosition = m_trafficVehicleArray[vehicleId].position;
        int currentTileId = m_trafficVehicleArray[vehicleId].trafficTileId;
        Vector3 targetPosition = m_playerTransform.position;
        int targetTileId = GetTileAtPos(targetPosition);
        if (targetTileId < 0) {
            if (m_playerLastValidTileId < 0) {
                return;
            }
            targetTileId = m_playerLastValidTileId;
        } else {
            m_playerLastValidTileId = targetTileId;
        }
        SetVehicleFrontPathfind(vehicleId, currentTileId, targetTileId, vehiclePosition, targetPosition, false);
    }

    /// <summary>
    /// Routes toward the tile containing m_goalTargetPos, aiming at its bounds centre; it does
    /// nothing when the goal lies on no tile.
    /// </summary>
    private void SetGoalTargetPathfind(int vehicleId) {

        int targetTileId = GetTileAtPos(m_goalTargetPos);
        if (targetTileId < 0) {
            return;
        }
        int currentTileId = m_trafficVehicleArray[vehicleId].trafficTileId;
        Vector3 currentPosition = m_trafficVehicleArray[vehicleId].position;
        Vector3 targetPosition = m_trafficTileArray[targetTileId].bounds.center;
        SetVehicleFrontPathfind(vehicleId, currentTileId, targetTileId, currentPosition, targetPosition, true);
    }

    /// <summary>
    /// Treats the player car as a 6-unit segment centred on its position along its forward. Inside
    /// the radius, it returns a push from that segment toward the vehicle, scaled by
    /// playerForceFactor: full strength while the player is within 90 degrees of the vehicle's
    /// heading, fading linearly behind. Example: 135 degrees gives 1 - 45 / 90 = 0.5.
    /// </summary>
    private Vector3 GetPlayerForce(int vehicleId, float radius, float playerForceFactor) {
        if (!m_playerInfoIsValid) {
            return Vector3.zero;
        }
        TrafficVehicleInfo vehicle = m_trafficVehicleArray[vehicleId];
        float playerLineDistance = 6f;
        Vector3 lineDir = m_playerTransform.forward * playerLineDistance;
        // The segment starts half a length (3 units) behind the player's position and runs along
        // lineDir; the result points from the closest segment point to the vehicle.
        Vector3 closestPlayerPoint = vehicle.position - ClosestPointInSegment(vehicle.position,
                                                                               m_playerTransform.position + lineDir * -0.5f,
                                                                               lineDir);
        if (closestPlayerPoint.sqrMagnitude <= radius * radius) {
            float forwardAngle = Vector3.Angle(vehicle.forward, -closestPlayerPoint);
            float newFactor = 1f;
            float onlyBreakUmbral = 90f;
            float cutoffAngle = 180f;
            if (forwardAngle > cutoffAngle) {
                return Vector3.zero;
            }
            if (forwardAngle > onlyBreakUmbral) {
                newFactor = 1f - ((forwardAngle - onlyBreakUmbral) / (cutoffAngle - onlyBreakUmbral));
            }
            closestPlayerPoint.Normalize();
            closestPlayerPoint = closestPlayerPoint * playerForceFactor;
            closestPlayerPoint = closestPlayerPoint * newFactor;
            return closestPlayerPoint;
        }
        return Vector3.zero;
    }
}
