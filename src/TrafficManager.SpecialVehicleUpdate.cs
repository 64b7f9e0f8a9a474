/*
 * Drives the scripted mission vehicles (suspects, escorts and escort attackers) one frame at a
 * time. UpdateSpecialVehicle picks a speed cap, adds steering pulls from the target point, the
 * player, nearby cars, weaving and a temporary fake point into one offset, turns and moves the
 * vehicle, then runs mission checks, advances along the path points and syncs the physics body.
 * Avoidance uses the shared m_checkVehiclesCollisionList: GetOtherVehiclesForce fills it from a
 * 2x2 block of tiles, ProcessVehiclesCollisionList reads it, and it is cleared afterwards.
 * m_respectTime is one counter shared by escorting and intimidating.
 */
using System;
using UnityEngine;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
    /// <summary>
    /// Returns a sideways steering push away from the car most in the way of this vehicle, or zero.
    /// It only gathers candidate ids into m_checkVehiclesCollisionList and leaves the choice to
    /// ProcessVehiclesCollisionList. The list may already hold the player's fake id, added by
    /// UpdateSpecialVehicle before this call. dontAvoidId lets an escort attacker skip the car it
    /// is chasing.
    /// </summary>
    Vector3 GetOtherVehiclesForce(int vehicleId, TrafficVehicleInfo vehicle, int dontAvoidId = -1)
    {
        Vector3 returnForce = Vector3.zero;

        Vector3 vehiclePos = vehicle.position;
        Vector3 forward = vehicle.forward;
        Vector3 velocity = forward * vehicle.currentSpeed;

        int tileX, tileZ, otherCarId, numCars;
        float normPosX, normPosZ;
        // normPosX and normPosZ are the position inside the tile, used below to choose which
        // neighbouring tiles to scan.
        GetTileInfoAtPosition(vehiclePos, out tileX, out tileZ, out normPosX, out normPosZ);

        // Steps back one tile when in the lower half, so the scanned 2x2 block covers the nearest
        // neighbours. For example, normPosX 0.3 in tile 5 scans columns 4 and 5, while 0.7 scans 5
        // and 6.
        if (normPosX < 0.5f)
            tileX--;
        if (normPosZ < 0.5f)
            tileZ--;

        // After stepping back, tileX or tileZ can be -1 at the level edge. Any block that would
        // fall outside the grid is skipped, while the +1 blocks can still be scanned.
        if (tileX >= 0 && tileZ >= 0)
        {
            numCars = m_trafficNumCarsInTile[tileX, tileZ];
            for (int i = 0; i < numCars; ++i)
            {
                otherCarId = m_trafficCarsInTile[tileX, tileZ, i];
                // Skips this vehicle itself, inactive slots and the car it must not avoid.
                if (vehicleId == otherCarId || !m_trafficVehicleArray[otherCarId].isActive || dontAvoidId == otherCarId)
                    continue;

                m_checkVehiclesCollisionList.Add(otherCarId);
            }
        }

        // The column to the right is bounded by m_levelTilesInX, since the step back can only
        // lower the index.
        int tileXPlus = tileX + 1;
        if (tileXPlus < m_levelTilesInX && tileZ >= 0)
        {
            numCars = m_trafficNumCarsInTile[tileXPlus, tileZ];
            for (int i = 0; i < numCars; ++i)
            {
                otherCarId = m_trafficCarsInTile[tileXPlus, tileZ, i];
                if (vehicleId == otherCarId || !m_trafficVehicleArray[otherCarId].isActive || dontAvoidId == otherCarId)
                    continue;

                m_checkVehiclesCollisionList.Add(otherCarId);
            }
        }

        // The block one row up is bounded by m_levelTilesInZ.
        int tileZPlus = tileZ + 1;
        if (tileX >= 0 && tileZPlus < m_levelTilesInZ)
        {
            numCars = m_trafficNumCarsInTile[tileX, tileZPlus];
            for (int i = 0; i < numCars; ++i)
            {
                otherCarId = m_trafficCarsInTile[tileX, tileZPlus, i];
                if (vehicleId == otherCarId || !m_trafficVehicleArray[otherCarId].isActive || dontAvoidId == otherCarId)
                    continue;

                m_checkVehiclesCollisionList.Add(otherCarId);
            }
        }

        // This is the diagonal block, scanned only when both +1 indices are inside the grid.
        if (tileXPlus < m_levelTilesInX && tileZPlus < m_levelTilesInZ)
        {
            numCars = m_trafficNumCarsInTile[tileXPlus, tileZPlus];
            for (int i = 0; i < numCars; ++i)
            {
                otherCarId = m_trafficCarsInTile[tileXPlus, tileZPlus, i];
                if (vehicleId == otherCarId || !m_trafficVehicleArray[otherCarId].isActive || dontAvoidId == otherCarId)
                    continue;

                m_checkVehiclesCollisionList.Add(otherCarId);
            }
        }

        // velocity is passed on but is not read by the routine that picks the car.
        returnForce = ProcessVehiclesCollisionList(vehicleId, vehicle, vehiclePos, velocity);

        // The list is shared across vehicles, so it must be emptied here. Otherwise the next
        // vehicle's scan would also see these ids.
        m_checkVehiclesCollisionList.Clear();

        return returnForce;
    }


    /// <summary>
    /// Picks the one candidate whose box reaches into a short look-ahead segment in front of the
    /// vehicle, then turns that into a steering force. It also stores that force in
    /// vehicle.targetSteeringForce, which UpdateSpecialVehicle later fades out. It returns zero
    /// when the list is empty or the vehicle is not moving forward.
    /// </summary>
    Vector3 ProcessVehiclesCollisionList(int vehicleId, TrafficVehicleInfo vehicle, Vector3 vehiclePos, Vector3 velocity)
    {
        int count = m_checkVehiclesCollisionList.Count;
        if (count <= 0)
            return Vector3.zero;

        float vehicleSpeed = vehicle.currentSpeed;
        if (vehicleSpeed <= 0f)
            return Vector3.zero;

        float secondsToCheck = 0.5f;

        // The look-ahead segment covers half a second of travel, clamped between half the body
        // length plus 3.5 and plus 6. With modelSize.z 4 and speed 10, speed gives 5, min is 5.5
        // and max is 8, so the result is 5.5.
        float speedLength = vehicleSpeed * secondsToCheck;
        float minLength = vehicle.modelSize.z * 0.5f + 3.5f;
        float  maxLength = vehicle.modelSize.z * 0.5f + 6f;
        speedLength = Mathf.Clamp(speedLength, minLength, maxLength);

        int closestVehicleId = -1;

        int otherVehicleId;
        TrafficVehicleInfo otherVehicle;
        float dist, maxDist;
        bool atTheRightSide = false;

        Vector3 vehicleSpeedVector = vehicle.forward * speedLength;

        // This vector is perpendicular to forward on the ground plane. Forward (0,0,1) gives
        // (1,0,0), which is +x, the right side in Unity's y-up left-handed axes.
        Vector3 vehicleRightVector = new Vector3(vehicle.forward.z, 0, -vehicle.forward.x);

        // A corner counts only if its squared distance to the look-ahead segment is under half the
        // vehicle's width plus 0.2, squared.
        maxDist = vehicle.modelSize.x * 0.5f + 0.2f;
        float sqrClosestDist = maxDist * maxDist;

        // These scratch arrays are allocated once per call and reused for every candidate.
        bool[] validSegments = new bool[4];
        float[] segmentsDists = new float[4];
        Vector3[] otherCornersArray = new Vector3[4];
        int closestSegment = -1;

        Vector3 otherCarPos;
        Vector3 otherCarForward;
        Vector3 otherCarRightVector;
        float halfLength, halfWidth;
        bool rightFromVehicle;
        bool[] cornersSide = new bool[4];
        // This tracks the best segmentsDists value across cars and is used to rank which car is
        // closest.
        float closestCarSegmentDist = float.PositiveInfinity;

        for (int i = 0; i < count; ++i)
        {
            otherVehicleId = m_checkVehiclesCollisionList[i];

            // player
            if (otherVehicleId == m_playerCarFakeId)
            {
                // The player's fake id is only usable while the player's transform info is valid.
                // Otherwise the entry is skipped.
                if (!m_playerInfoIsValid)
                    continue;

                otherCarPos = m_playerTransform.position;
                otherCarForward = m_playerTransform.forward;
                otherCarRightVector = new Vector3(otherCarForward.z, 0f, -otherCarForward.x);
                // The player car has no modelSize here, so a fixed 5 x 2.2 box is used.
                halfLength = 2.5f;
                halfWidth = 1.1f;
            }
            // other vehicle
            else
            {
                otherVehicle = m_trafficVehicleArray[otherVehicleId];
                otherCarPos = otherVehicle.position;
                otherCarForward = otherVehicle.forward;
                otherCarRightVector = new Vector3(otherCarForward.z, 0f, -otherCarForward.x);
                halfLength = otherVehicle.modelSize.z * 0.5f;
                halfWidth = otherVehicle.modelSize.x * 0.5f;
            }

            // This records which side of the vehicle's centre line the other car's centre lies on.
            rightFromVehicle = Vector3.Dot(vehicleRightVector, otherCarPos - vehiclePos) >= 0f;

            // build otherCarCorners
            otherCornersArray[0] = otherCarPos + otherCarForward * halfLength + otherCarRightVector * halfWidth;
            // Corners are front-right, front-left, rear-right and rear-left in the other car's own
            // axes. The index only ties each corner to its slot in validSegments and
            // segmentsDists.
            otherCornersArray[1] = otherCarPos + otherCarForward * halfLength + otherCarRightVector * -halfWidth;
            otherCornersArray[2] = otherCarPos + otherCarForward * -halfLength + otherCarRightVector * halfWidth;
            otherCornersArray[3] = otherCarPos + otherCarForward * -halfLength + otherCarRightVector * -halfWidth;

            // if a corner is at left/right from the vehicle we put its dist to 0,
            // so, it will be processed as most important segment (because is closer)
            cornersSide[0] = Vector3.Dot(vehicleRightVector, otherCornersArray[0] - vehiclePos) >= 0f;
            cornersSide[1] = Vector3.Dot(vehicleRightVector, otherCornersArray[1] - vehiclePos) >= 0f;
            cornersSide[2] = Vector3.Dot(vehicleRightVector, otherCornersArray[2] - vehiclePos) >= 0f;
            cornersSide[3] = Vector3.Dot(vehicleRightVector, otherCornersArray[3] - vehiclePos) >= 0f;

            // This is reset per car, so a car with no qualifying corner is skipped below.
            closestSegment = -1;

            for (int j = 0; j < 4; ++j)
            {
                // Two outputs are used below: validSegments[j], which gates whether the corner
                // counts at all, and segmentsDists[j], which ranks the cars against each other.
                dist = SqrDistanceToSegment(otherCornersArray[j], vehiclePos, vehicleSpeedVector, out validSegments[j], out segmentsDists[j]);

                // A corner on the other side of the centre line from the car's own centre means
                // the box straddles the path line. Forcing the distance to 0 makes that corner
                // beat any real distance.
                if (rightFromVehicle != cornersSide[j])
                    dist = 0f; // the closest than we can put it

                // sqrClosestDist is not reset per car. A later car must beat the smallest corner
                // distance already found, so it ends as the minimum over all cars.
                if (validSegments[j] && dist < sqrClosestDist)
                {
                    sqrClosestDist = dist;
                    closestSegment = j;
                }
            }

            if (closestSegment < 0)
                continue;

            // With <=, a later car that ties the current best replaces it.
            if (segmentsDists[closestSegment] <= closestCarSegmentDist)
            {
                closestVehicleId = otherVehicleId;
                closestCarSegmentDist = segmentsDists[closestSegment];
                // This records which side of the look-ahead segment the chosen car's centre lies
                // on, which decides the direction to swerve.
                atTheRightSide = IsPointAtTheRightOfSegmentXZ(otherCarPos, vehiclePos, vehicleSpeedVector);
            }
        }


        Vector3 retVector = Vector3.zero;

        if (closestVehicleId >= 0)
        {
            // The strength comes from sqrClosestDist, the smallest corner distance over all
            // candidates, measured against the same maxDist threshold.
            Vector3 dirToAvoid = CheckAvoidSteeringForce(vehicle.forward, atTheRightSide, sqrClosestDist, maxDist);
            vehicle.targetSteeringForce = dirToAvoid;
            retVector += vehicle.targetSteeringForce;
        }

        return retVector;
    }


    /// <summary>
    /// Computes a repulsion from one other car that grows as the car gets nearer and fades when
    /// that car is off to the side of the motion. It returns zero beyond 7 m, at zero distance, or
    /// when the car is more than 90 degrees from the direction of travel.
    /// </summary>
    Vector3 CheckAvoidForce(Vector3 vehiclePos, Vector3 velocity, int otherCarId)
    {
        float distToAvoid = 7f;
        float force = 2f;

        float sqrDistToAvoid = distToAvoid * distToAvoid;

        TrafficVehicleInfo otherVehicle = m_trafficVehicleArray[otherCarId];

        Vector3 dir;
        if (otherVehicle.hasModel)
        {
            float modelLengthExtra = otherVehicle.modelSize.z + 1f;
            Vector3 otherCarSpeedComp = otherVehicle.forward * modelLengthExtra;

            // A car with a model is treated as a segment of length modelSize.z + 1 centred on its
            // position. dir then points from the nearest point on that segment to this vehicle.
            dir = vehiclePos - ClosestPointInSegment(vehiclePos, otherVehicle.position + otherCarSpeedComp * -0.5f, otherCarSpeedComp);
        }
        else
        {
            dir = vehiclePos - otherVehicle.position;
        }

        float sqrDist = dir.sqrMagnitude;
        if (sqrDist > sqrDistToAvoid)
            return Vector3.zero;

        // A zero distance would divide by zero below, so it returns early.
        if (sqrDist == 0f)
            return Vector3.zero;

        // angle difference
        float angleDiff = Vector3.Angle(velocity, -dir);
        float factorOnAngle = 1f;
        float angle1 = 45f;
        float angle2 = 90f;
        // The angle is between the velocity and the direction towards the other car. At or below
        // 45 degrees the full force applies, and above 90 degrees there is none.
        if (angleDiff > angle2)
            return Vector3.zero;
        if (angleDiff > angle1)
        {
            // This is a linear falloff between 45 and 90 degrees. For example, 67.5 degrees gives
            // 1 - 22.5 / 45 = 0.5.
            factorOnAngle = 1f - (angleDiff - angle1) / (angle2 - angle1);
        }

        // normalize & force
        dir /= sqrDist;
        // Dividing by the squared length leaves a vector of length 1/|d|, so the magnitude becomes
        // 7/|d| before the factor of 2. A car straight ahead at 3.5 m gives 7/3.5 = 2, times 2 =
        // 4.
        dir *= distToAvoid;

        dir *= factorOnAngle;

        return dir * force;
    }


    /// <summary>
    /// Returns a sideways vector, perpendicular to forward, pointing away from the side the
    /// obstacle is on. Its length is 2 when the distance is zero and falls to 0 at maxDistance.
    /// </summary>
    Vector3 CheckAvoidSteeringForce(Vector3 vehicleForward, bool atTheRightSide, float distanceSquared, float maxDistance)
    {
        Vector3 retDir = Vector3.zero;

        // This ratio is clamped to [0,1]. For example, distanceSquared equal to half of
        // maxDistance squared gives 0.5, so the proximity factor is 0.5 and the length is 1.
        float normalizedSqrDist = Mathf.Clamp01(distanceSquared / (maxDistance * maxDistance));

        float force = 2f;

        float proximityFactor = 1f - normalizedSqrDist;
        // An obstacle on the right gives (-f.z, 0, f.x), the opposite of the right vector used in
        // ProcessVehiclesCollisionList. Otherwise the right vector itself is used.
        if (atTheRightSide)
        {
            retDir.x = -vehicleForward.z;
            retDir.z = vehicleForward.x;
        }
        else
        {
            retDir.x = vehicleForward.z;
            retDir.z = -vehicleForward.x;
        }

        return retDir * proximityFactor * force;
    }


    /// <summary>
    /// Runs only the suspect intimidation countdown, with no movement. Time left shrinks while the
    /// player is within intimidateRadSqrMag and refills while outside. Reaching zero defeats the
    /// vehicle.
    /// </summary>
    void UpdateTrainingVehicle(float dt, int vehicleId)
    {
        TrafficVehicleInfo vehicle = m_trafficVehicleArray[vehicleId];

        // Blocked, crashed or inactive vehicles are left untouched.
        if (vehicle.isBlocked || vehicle.wasCrashed || !vehicle.isActive)
            return;

        // suspecs mission
        const float intimidateIntime = 2f;
        if (vehicle.type == VehicleType.Suspect && m_playerInfoIsValid)
        {
            float sqrDist = (vehicle.position - m_playerTransform.position).sqrMagnitude;

            // The as-cast relies on the Suspect type being stored as a SuspectVehicleInfo.
            SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
            if (suspectVehicle.mustBeIntimidated)
            {
                if (sqrDist > suspectVehicle.intimidateRadSqrMag)
                {
                    // Outside the radius, time refills at half rate, capped at intimidateTime.
                    // Staying 1 s outside restores 0.5 s.
                    suspectVehicle.intimidateTimeLeft += dt / intimidateIntime;
                    if (suspectVehicle.intimidateTimeLeft > suspectVehicle.intimidateTime)
                        suspectVehicle.intimidateTimeLeft = suspectVehicle.intimidateTime;
                }
                else
                {
                    // Inside the radius, time drains at full rate. For example, an intimidateTime
                    // of 3 held inside for 3 s reaches zero and triggers VehicleDefeated.
                    suspectVehicle.intimidateTimeLeft -= dt;
                    if (suspectVehicle.intimidateTimeLeft <= 0f)
                    {
                        suspectVehicle.intimidateTimeLeft = 0f;
                        VehicleDefeated(vehicleId, false);
                    }
                }
            }
        }

    }


    /// <summary>
    /// Per-frame update for one scripted vehicle. First it picks a speed cap and moves currentSpeed
    /// towards it. Then it sums steering pulls into posDiff and turns forward towards it, brakes
    /// for sharp turns and moves. Finally it runs the mission checks and advances along the path
    /// points. Some behaviours return early and skip the later stages.
    /// </summary>
    void UpdateSpecialVehicle(float dt, int vehicleId)
    {
        TrafficVehicleInfo vehicle = m_trafficVehicleArray[vehicleId];
        // specials is dereferenced unconditionally during acceleration below.
        SpecialTrafficVehicleInfo specials = vehicle as SpecialTrafficVehicleInfo;

        // This is a per-frame speed cap. Later blocks scale or override it without changing
        // vehicle.maxSpeed.
        float maxSpeed = vehicle.maxSpeed;
        UpdateSpecialBehaviour(vehicleId, vehicle);

        if (m_playerInfoIsValid)
        {
            if (vehicle.type == VehicleType.EscortMe && !vehicle.delayedEnding)
            {
                EscortVehicleInfo escortVehicle = vehicle as EscortVehicleInfo;
                float sqrDist = (vehicle.position - m_playerTransform.position).sqrMagnitude;
                float radius = escortVehicle.nearPlayerRadius;
                // The escort stops and waits while the player is farther than nearPlayerRadius.
                if (sqrDist > radius * radius)
                {
                    maxSpeed = 0f;
                }
                else if (escortVehicle.currentSpeed > 1f)
                {
                    // While the escort moves near the player, m_respectTime accumulates. Each time
                    // it reaches m_respectIntervale, respect is granted and the counter restarts
                    // from m_respectInitialValue.
                    m_respectTime += dt;

                    if (m_respectTime >= m_respectIntervale)
                    {
                        PlayerStatsManager.Instance.ReducePenaltyRespect(MissionHandler.s_playerTransform.position,RespectTypeEarn.Escorting);
                        m_respectTime = m_respectInitialValue;
                    }
                }
                // This stores the escort's current position in m_escortPosition on every frame
                // this branch runs.
                m_escortPosition = vehicle.position;
            }
        }

        bool attackingEscort = false;
        int attackToId = -1;
        if (vehicle.type == VehicleType.AttackEscort)
        {
            EscortAttackerVehicleInfo escortAttacker = vehicle as EscortAttackerVehicleInfo;
            attackToId = escortAttacker.escortToAttackId;
            if (attackToId >= 0)
            {
                escortAttacker.inAttackRadius = false;
                CardSystem.VehicleInstance patrolVehicle = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance;
                // The attack is skipped entirely when the player's selected patrol vehicle is of
                // undercover type.
                if (!patrolVehicle.GetDefinition().IsOfType(CardSystem.EVehicleType.eUndercover)) // if undercover, do not attack
                {
                    // if player is not close, attack!
                    Vector3 atkPos = m_trafficVehicleArray[attackToId].position;
                    Vector3 atkVector = atkPos - vehicle.position;
                    float sqrDist = atkVector.sqrMagnitude;
                    if (sqrDist < escortAttacker.attackEscortRadius * escortAttacker.attackEscortRadius)
                    {
                        // The attack starts only when the escort is within attackEscortRadius and
                        // within 60 degrees of this vehicle's heading.
                        float angle = Vector3.Angle(vehicle.forward, atkVector);
                        // if the player checks the attack is comming, do not attack!
                        if (angle < 60f)
                        {
                            // The final approach also requires no pathfind, a missing result, or
                            // at most two tiles left. Attacking sets inAttackRadius and a 20%
                            // speed boost.
                            if (escortAttacker.pathfindId < 0 || !m_pathfindResultDictionary.ContainsKey(escortAttacker.pathfindId) || m_pathfindResultDictionary[escortAttacker.pathfindId].tileIdList.Count <= 2)
                            {
                                escortAttacker.inAttackRadius = true;
                                attackingEscort = true;
                                maxSpeed *= 1.2f;
                            }
                        }
                    }
                }


                // in the paked version, controls are in the "car" vehicle
                if (!attackingEscort && !vehicle.hasModel)
                {
                    // Vehicles with no model that are not attacking get a 1.5x cap.
                    maxSpeed *= 1.5f;
                }
            }
        }
        if (vehicle.type == VehicleType.Suspect && m_playerInfoIsValid)
        {
            // very far from player? more speed!
            if (vehicle.targetPlayer && !vehicle.hasModel)
            {
                float sqrDist = (vehicle.position - m_playerTransform.position).sqrMagnitude;
                // A suspect with no model chasing the player gets a 1.5x cap when beyond
                // c_exitingScreenSqrDistance from the player.
                if (sqrDist > c_exitingScreenSqrDistance)
                {
                    maxSpeed *= 1.5f;
                }
            }

            // rubber banding
            if (m_useRubberBanding)
            {
                float minSpeed = 5f;
                float maxSpeedLimit = 30f;
                // Rubber banding applies only when the current cap is strictly between 5 and 30
                // and a goal target is in use. It also needs m_playerWinsInGoalTarget and a
                // racer-behaviour suspect.
                if (maxSpeed > minSpeed && maxSpeed < maxSpeedLimit && m_useGoalTarget && m_playerWinsInGoalTarget && ((SuspectVehicleInfo)vehicle).useRacerBehaviour)
                {
                    float minExtraAccel = -4f;
                    if (minExtraAccel > 0f) minExtraAccel = 0f;

                    float maxExtraAccel = 8f;
                    if (maxExtraAccel < 0f) maxExtraAccel = 0f;

                    float distToLength = 0.025f;
                    float OneSecondDistToLength = 0.2f;

                    float maxDistanceToConsider = 60f;
                    float minDistanceToConsider = 20f;

                    float vehicleDist = GetVehicleRaceDistance(vehicle);
                    float playerDist = GetPlayerRaceDistance();

                    // make the player go a bit ahead
                    playerDist -= m_rubberBandingPlayerOffset;
                    if (playerDist < 0f)
                        playerDist = 0f;

                    // A positive diff means the suspect is ahead of the player, after the player's
                    // position is pulled back by m_rubberBandingPlayerOffset, with a floor of 0.
                    float diff = vehicleDist - playerDist;

                    // compute base speed
                    float pMaxSpeed = m_playerCarController.MaxSpeed / 3.6f; // Km/h to m/s;
                    // The base cap follows the player car's top speed. 108 km/h / 3.6 = 30 m/s,
                    // and with a factor of 0.9 the base becomes 27.
                    maxSpeed = pMaxSpeed * m_rubberBandingPlayerSpeedFactor;

                    // If ahead by less than 60 m, the cap is raised by 0.2 per metre, clamped to
                    // [-4, 8], and the total is clamped to [5, 30]. Ahead by 10 gives 27 + 2 = 29.
                    // From 20 m behind up to even, or 60 m or more ahead, the base is kept
                    // unclamped.
                    if (diff > 0f && diff < maxDistanceToConsider)
                    {
                        // if we are in an acceleration zone:

                        float value = Mathf.Clamp(diff * OneSecondDistToLength, minExtraAccel, maxExtraAccel);

                        maxSpeed = Mathf.Clamp(maxSpeed + value, minSpeed, maxSpeedLimit);
                    }
                    else if (diff < -minDistanceToConsider)
                    {
                        // if we are in a break zone:

                        // brake
                        float value = Mathf.Clamp(diff * distToLength, minExtraAccel, maxExtraAccel);

                        // If more than 20 m behind, the cap changes by 0.025 per metre. At 40 m
                        // behind, diff is -40, value is -1, and the cap is 26.
                        maxSpeed = Mathf.Clamp(maxSpeed + value, minSpeed, maxSpeedLimit);
                    }
                }
            }
        }

        // to fix the "wagon jumping" problem
        if (vehicle.frontVehicleId >= 0 && (vehicle.type == VehicleType.EscortMe) && vehicle.frontVehicleId == m_playerCarFakeId)
        {
            // When the escort's front vehicle is the player, the escort is held 0.5 m/s below the
            // player's speed, never below 0.
            maxSpeed = m_playerCarSpeed - 0.5f;
            if (maxSpeed < 0f)
                maxSpeed = 0f;
        }

        if (vehicle.currentSpeed < maxSpeed)
        {
            // A startingAccelFactor above 1 multiplies the acceleration until the first time the
            // cap is reached.
            if (specials.startingAccelFactor > 1f)
            {
                vehicle.currentSpeed += vehicle.acceleration * specials.startingAccelFactor * dt;
            }
            else
            {
                vehicle.currentSpeed += vehicle.acceleration * dt;
            }
            if (vehicle.currentSpeed > maxSpeed)
            {
                vehicle.currentSpeed = maxSpeed;
                // Overshooting the cap clamps the speed and ends the boosted start for good.
                specials.startingAccelFactor = 1f; // this vehicle don't arrived to his max speed at the first time (special escort starting feature)
            }
        }
        else if (vehicle.currentSpeed > maxSpeed)
        {
            // Above the cap, speed drops by brakeAcceleration per second and is clamped so it
            // never falls below the cap.
            vehicle.currentSpeed -= vehicle.brakeAcceleration * dt;
            if (vehicle.currentSpeed < maxSpeed)
            {
                vehicle.currentSpeed = maxSpeed;
            }
        }

        float turnSpeedRadians = vehicle.turnSpeedDegrees * Mathf.Deg2Rad;
        float turnSpeed = turnSpeedRadians * dt;

        float normSpeed = Mathf.Clamp01(vehicle.currentSpeed / vehicle.defaultMaxSpeed);
        // Turning scales with speed along a quarter sine. Zero speed gives no turn, half of
        // defaultMaxSpeed gives about 0.707 of the rate, and full speed gives all of it.
        float turnFactor = Mathf.Sin(normSpeed * Mathf.PI * 0.5f);
        Vector3 posDiff = Vector3.zero;
        float deltaTowards = turnSpeed * turnFactor;

        // These flags gate each steering source. checkOtherVehiclesResult ends true only if
        // nothing but the target point steered this frame, which enables the adaptive turn below.
        bool checkOtherVehicles = true;
        bool checkOtherVehiclesResult = true;
        bool checkPlayerTrigger = true;
        bool checkPlayerDist = true;
        bool checkPathTarget = true;
        bool checkWeaving = true;

        // A vehicle hit by a PIT manoeuvre gets no steering input, and its leftover fake-point and
        // avoidance pulls are cleared.
        if (vehicle.specialBehaviour == SpecialBehaviour.PitManeuverHit)
        {
            checkPlayerDist = false;
            checkOtherVehicles = false;
            checkOtherVehiclesResult = false;
            checkPlayerTrigger = false;
            checkPathTarget = false;
            checkWeaving = false;

            // reset values
            vehicle.fakeTargetPointTimer = 0f;
            vehicle.targetSteeringForce = Vector3.zero;
        }

        // target pos
        if (checkPlayerDist)
        {
            // The pull to the target point is a unit direction scaled to 4, so every other source
            // below is weighed against 4.
            posDiff = vehicle.targetPos - vehicle.position;
            posDiff.Normalize();
            posDiff *= 4f;
        }

        // trigger / avoid player
        if (checkPlayerTrigger)
        {
            Vector3 triggerForce = Vector3.zero;
            if (vehicle.type == VehicleType.Suspect)
            {
                SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;
                if (suspectVehicle.specialBehaviour == SpecialBehaviour.RammingPlayer || suspectVehicle.specialBehaviour == SpecialBehaviour.AttackPlayer)
                {
                    triggerForce = GetPlayerForce(vehicleId, suspectVehicle.playerRammingForceRadius, suspectVehicle.playerRammingForceFactor);
                    posDiff += triggerForce;
                }
                else
                {
                    // A suspect that is not attacking the player gets the player added as an
                    // avoidance candidate. It is processed and cleared together with nearby cars
                    // by the GetOtherVehiclesForce call below.
                    m_checkVehiclesCollisionList.Add(m_playerCarFakeId);
                }
            }
            else if (vehicle.type == VehicleType.AttackEscort)
            {
                triggerForce = GetPlayerForce(vehicleId, m_defaultPlayerForceRadius, m_defaultPlayerForceFactor);
                posDiff += triggerForce;
            }

            // Any player pull counts as non-target steering and disables the adaptive turn.
            if (triggerForce != Vector3.zero)
            {
                checkOtherVehiclesResult = false;
            }
        }

        // check other vehicles
        if (checkOtherVehicles)
        {
            Vector3 playerOtherCarForce;
            if (attackingEscort)
            {
                // While attacking, the escort being chased is left out of avoidance.
                playerOtherCarForce = GetOtherVehiclesForce(vehicleId, vehicle, attackToId);
            }
            else
            {
                playerOtherCarForce = GetOtherVehiclesForce(vehicleId, vehicle);
            }
            
            if (playerOtherCarForce != Vector3.zero)
            {
                posDiff += playerOtherCarForce;
                checkOtherVehiclesResult = false;
            }
            // to make the "steering avoid" effect last more (for better smoothness)
            else if (vehicle.targetSteeringForce != Vector3.zero)
            {
                // With no new obstacle, the stored avoidance vector keeps steering while its
                // length shrinks by 1 per second. For example, a length of 2 fades out after 2 s.
                float steeringStrength = vehicle.targetSteeringForce.magnitude;
                vehicle.targetSteeringForce /= steeringStrength; // normalize

                const float decreaseSteeringSpeed = 1f;
                steeringStrength -= decreaseSteeringSpeed * dt;

                if (steeringStrength <= 0f)
                    vehicle.targetSteeringForce = Vector3.zero;
                else
                {
                    vehicle.targetSteeringForce *= steeringStrength;
                    posDiff += vehicle.targetSteeringForce;

                    checkOtherVehiclesResult = false;
                }
            }
        }

        if (checkPathTarget && attackingEscort)
        {
            // While attacking, a pull of length 10 towards the escort is added, which outweighs
            // the target pull of 4.
            Vector3 otherPos = m_trafficVehicleArray[attackToId].position;
            Vector3 otherDir = otherPos - vehicle.position;

            otherDir.Normalize();
            otherDir *= 10f;

            posDiff += otherDir;

            checkOtherVehiclesResult = false;
        }

        // weaving just for suspect, not for other vehicles
        if (checkWeaving && vehicle.type == VehicleType.Suspect)
        {
            SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;

            if (suspectVehicle.useWeaving)
            {
                // The weave offset is applied along the vehicle's right vector.
                Vector3 posDir = new Vector3(vehicle.forward.z, 0f, -vehicle.forward.x);

                // weaving values
                float cTime = suspectVehicle.weavingCycleTime;
                float lastTime = suspectVehicle.weavingTimer;
                int lastCycles = (int)(lastTime / cTime);
                suspectVehicle.weavingTimer += dt;
                int newCycles = (int)(suspectVehicle.weavingTimer / cTime);
                float newSign = 1f;
                // Crossing into a new cycle resets the amplitude to weavingMaxAmplitude. newSign
                // is -1 only on the frame that enters an odd-numbered cycle.
                if (newCycles > lastCycles)
                {
                    suspectVehicle.weavingAmplitude = suspectVehicle.weavingMaxAmplitude;
                    if (newCycles % 2 == 1)
                        newSign = -1f;
                }

                // compute
                float radTime = (suspectVehicle.weavingTimer % cTime) * 1f * Mathf.PI;
                // radTime goes from 0 to π over one cycle, so the sine rises and falls once per
                // weavingCycleTime.
                float weavingOffset = newSign * Mathf.Sin(radTime) * suspectVehicle.weavingAmplitude;

                posDiff += posDir * weavingOffset;
                checkOtherVehiclesResult = false;
            }
        }

        // fake target point
        if (vehicle.fakeTargetPointTimer > 0f)
        {
            // The timer counts down to 0. While it is positive, the point pulls with
            // fakeTargetPointForce only if the vehicle is inside fakeTargetPointRadius.
            vehicle.fakeTargetPointTimer -= dt;
            if (vehicle.fakeTargetPointTimer < 0f)
                vehicle.fakeTargetPointTimer = 0f;

            // actual point
            Vector3 posToPoint = vehicle.fakeTargetPointPos - vehicle.position;

            if (posToPoint.sqrMagnitude < vehicle.fakeTargetPointRadius * vehicle.fakeTargetPointRadius)
            {
                posToPoint.Normalize();
                posDiff += posToPoint * vehicle.fakeTargetPointForce;
                checkOtherVehiclesResult = false;
            }
        }

        // clamp
        posDiff.y = 0f;

        // set forward
        if (m_trafficSmoothing)
        {
            float radAngle;

            // vehicles with model can turn a maximum
            if (vehicle.hasModel)
            {
                // The maximum turn rate of the smoothed steering vector is in degrees per second:
                // 540 for surprise endings, 360 when attacking, 180 for fake right turns and
                // U-turns, 117 for shortcut tiles and junction turns, and 90 otherwise. At 90 and
                // dt 0.02, that is 1.8 degrees per frame.
                if (vehicle.controlState == VehicleControlState.SurpriseEnding)
                  radAngle = 540f * Mathf.Deg2Rad * dt;
                else if (vehicle.specialBehaviour == SpecialBehaviour.AttackPlayer) 
                    radAngle = 360f * Mathf.Deg2Rad * dt;
                else if (vehicle.specialBehaviour == SpecialBehaviour.FakeRightTurn) // we want turn really fast per unit, in order to avoid getting the player before the car can turn in the road
                    radAngle = 180f * Mathf.Deg2Rad * dt;
                else if (vehicle.specialBehaviour == SpecialBehaviour.UTurn) // we want turn really fast per unit, in order to avoid getting the player before the car can turn in the road
                    radAngle = 180f * Mathf.Deg2Rad * dt;
                else
                {
                    bool roadTypeShorcut = false;
                    if (vehicle.trafficTileId >= 0)
                    {
                        TrafficRoadType roadType = m_trafficTileArray[vehicle.trafficTileId].roadType;
                        roadTypeShorcut = (roadType == TrafficRoadType.ShorcutTurn);
                    }
                    bool isInJunctionTurning = (vehicle.inAJunction && vehicle.turningInAJunction); // is in a junction and we are turning in it
                    if (roadTypeShorcut || isInJunctionTurning)
                    {
                        // shorcut turns can be really "aggressive"
                        radAngle = 117f * Mathf.Deg2Rad * dt;
                    }
                    else
                    {
                        radAngle = 90f * Mathf.Deg2Rad * dt;
                    }
                }
                float maxMagnitudeDelta = 1f * dt;
                // realTargetForce persists across frames and its length may change by at most 1
                // per second, so sudden changes in posDiff are spread over time.
                vehicle.realTargetForce = Vector3.RotateTowards(vehicle.realTargetForce, posDiff, radAngle, maxMagnitudeDelta);
            }
            else
            {
                // Vehicles with no model take posDiff directly, with no smoothing.
                vehicle.realTargetForce = posDiff;
            }

            // A zero vector is skipped so targetForward keeps its last direction rather than
            // becoming zero.
            if (vehicle.realTargetForce != Vector3.zero)
            {
                vehicle.targetForward = vehicle.realTargetForce.normalized; // use .normalized, not .Normalize()
            }
        }
        else
        {
            // in flick version, we remove all the crazy effects (at least, for the other cars)
            if (posDiff != Vector3.zero)
            {
                // Without smoothing, the summed offset sets the heading directly whenever it is
                // non-zero.
                vehicle.targetForward = posDiff.normalized; // use .normalized, not .Normalize()
            }
        }

        // adaptative turn
        // from road to rood: aim to the destiny (for example, from junctions)
        if (vehicle.hasModel && vehicle.currentSpeed > 0f && m_trafficSmoothing && vehicle.controlState == VehicleControlState.None && checkOtherVehiclesResult && vehicle.trafficTileId >= 0)
        {
            // The adaptive turn applies only to a modelled, moving vehicle under normal control
            // whose steering came solely from the target point, on a junction turn, diagonal,
            // shortcut or turn tile.
            TrafficRoadType roadType = m_trafficTileArray[vehicle.trafficTileId].roadType;
            if ((vehicle.inAJunction && vehicle.turningInAJunction) ||
                (roadType == TrafficRoadType.DiagonalShort || roadType == TrafficRoadType.DiagonalLong
                || roadType == TrafficRoadType.ShorcutTurn || roadType == TrafficRoadType.TurnX20
                || roadType == TrafficRoadType.TurnX40))
            {
                Vector3 dirToObjective = vehicle.targetPos - vehicle.position;

                // A target behind the vehicle is skipped, since turning towards it would mean
                // turning on the spot.
                if (Vector3.Dot(vehicle.forward, dirToObjective) > 0f) // we do not want turn on the spot
                {
                    float MulAdaptTurn = 2.5f;
                    float minAdaptTurn = 5f;

                    float angle = Mathf.Atan2(dirToObjective.x, dirToObjective.z) * Mathf.Rad2Deg;
                    float angleDiff = Mathf.Abs(Mathf.DeltaAngle(vehicle.angleYDegrees, angle));

                    float time = Mathf.Sqrt(vehicle.squaredDistanceToTarget) / vehicle.currentSpeed;
                    // The rate is set so the heading error closes over the time to reach the
                    // target, times 2.5, with a minimum of 5 degrees per second. An error of 30
                    // degrees with 20 m left at 10 m/s gives a time of 2 s and a rate of 37.5
                    // degrees per second.
                    float adaptiveTurnSpeedDegrees = (angleDiff / time) * MulAdaptTurn;
                    if (adaptiveTurnSpeedDegrees < minAdaptTurn)
                        adaptiveTurnSpeedDegrees = minAdaptTurn;

                    deltaTowards = adaptiveTurnSpeedDegrees * Mathf.Deg2Rad * dt;

                    // but lets check if angle not greater than 180 in a full time...
                    float axisDiff = 2f * Mathf.Asin((vehicle.currentSpeed * dt) / vehicle.modelSize.z);
                    // This caps the turn to twice the arcsine of the distance moved over the body
                    // length. At 10 m/s, dt 0.02 and a length of 4, asin(0.05) is about 0.05, so
                    // the cap is about 0.1 rad.
                    if (deltaTowards > axisDiff)
                        deltaTowards = axisDiff;
                }
            }
        }

        // the target is the only right or left movement we can do
        if (vehicle.controlState == VehicleControlState.ForcedTurnRight)
        {
            // A forced turn aims straight to the right, and a forced left turn aims straight to
            // the left. The base turnSpeed is used with no speed factor.
            vehicle.targetForward = new Vector3(vehicle.forward.z, 0f, -vehicle.forward.x);
            deltaTowards = turnSpeed;
        }
        else if (vehicle.controlState == VehicleControlState.ForcedTurnLeft)
        {
            vehicle.targetForward = new Vector3(-vehicle.forward.z, 0f, vehicle.forward.x);
            deltaTowards = turnSpeed;
        }

        // rotate!
        if (deltaTowards > 0f)
        {
            // Vehicles with no model above m_maxTopSpeed have this frame's step replaced by
            // m_suspectTurnSpeedDegrees.
            if(!vehicle.hasModel && vehicle.currentSpeed > m_maxTopSpeed)
            {
                deltaTowards = m_suspectTurnSpeedDegrees;
            }
            // A maxMagnitudeDelta of 0 keeps the length of forward unchanged, so only its
            // direction rotates.
            vehicle.forward = Vector3.RotateTowards(vehicle.forward, vehicle.targetForward, deltaTowards, 0f);
        }
        vehicle.forward.y = 0f; // in a corutine, a small rotation of something like 0.01 can happen, this assures no problem will happen
        // The vector is renormalised only when it has drifted from unit length.
        if (!Mathf.Approximately(vehicle.forward.sqrMagnitude, 1f))
        {
            vehicle.forward.Normalize();
        }

        float oldAngleDegs = vehicle.angleYDegrees;
        // The yaw is derived from forward each frame and drives the rigidbody rotation in
        // UpdateSpecialVehicleModel.
        vehicle.angleYDegrees = Mathf.Atan2(vehicle.forward.x, vehicle.forward.z) * Mathf.Rad2Deg;

        // IF the car is turning => decrease velocity
        if (vehicle.hasModel && m_trafficSmoothing)
        {
            float minConsiderAngleSpeed = 1f; // in m/s
            if (vehicle.currentSpeed > minConsiderAngleSpeed && vehicle.turnSpeedDegrees > 0f)
            {
                // Braking scales with how fast the heading changed this frame, relative to
                // turnSpeedDegrees. Turning at the full rate removes defaultMaxSpeed every second,
                // so 20 m/s is lost per second when defaultMaxSpeed is 20.
                float angularSpeedDegs = Mathf.Abs(Mathf.DeltaAngle(oldAngleDegs, vehicle.angleYDegrees)) / dt; // in degrees

                float normRadSpeed = Mathf.Clamp01(angularSpeedDegs / vehicle.turnSpeedDegrees);

                float maxBrakeSpeed = vehicle.defaultMaxSpeed * 1f;
                float brakeToApply = maxBrakeSpeed * normRadSpeed;

                vehicle.currentSpeed -= brakeToApply * dt;

                // Speed is not cut below 1 m/s, which keeps the vehicle moving through the turn.
                if (vehicle.currentSpeed < minConsiderAngleSpeed)
                    vehicle.currentSpeed = minConsiderAngleSpeed;
            }
        }

        // if not, update pos
        float delta = vehicle.currentSpeed * dt;
        vehicle.position += vehicle.forward * delta;

        // This stored distance feeds next frame's adaptive-turn timing.
        vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);

        // extra
        if (vehicle.specialBehaviour == SpecialBehaviour.PitManeuverHit)
        {
            if (vehicle.hasModel)
                UpdateSpecialVehicleModel(vehicle);

            // A PIT-hit vehicle only moves. Mission checks and path-point advancing are skipped.
            return;
        }

        if (vehicle.type == VehicleType.Suspect)
        {
            SuspectVehicleInfo suspectVehicle = vehicle as SuspectVehicleInfo;

            if (m_playerInfoIsValid)
            {
                float sqrDist = (vehicle.position - m_playerTransform.position).sqrMagnitude;
                // Escape is checked first. When it fires, intimidation is not processed this
                // frame.
                if (suspectVehicle.canEscapePlayer && sqrDist > suspectVehicle.escapeRadSqrMag)
                {
                    if(!suspectVehicle.delayedEnding)
                        suspectVehicle.OnEscaped();
                }
                else if (suspectVehicle.mustBeIntimidated && !suspectVehicle.delayedEnding)
                {
                    // here is the main difference with non-weapon case, where we check if near him, there we check for if far, aka outside intimidating zone
                    bool checkIntimidation = false;
                    if (sqrDist > suspectVehicle.intimidateRadSqrMag)
                    {
                        checkIntimidation = true;
                        // This is the same refill and drain as in UpdateTrainingVehicle, but here
                        // draining near the player also accrues the shared respect timer.
                        suspectVehicle.intimidateTimeLeft += dt / 2f;
                        if (suspectVehicle.intimidateTimeLeft > suspectVehicle.intimidateTime)
                            suspectVehicle.intimidateTimeLeft = suspectVehicle.intimidateTime;
                    }
                    else
                    {
                        checkIntimidation = false;
                        suspectVehicle.intimidateTimeLeft -= dt;
                        m_respectTime += dt;

                        if (m_respectTime >= m_respectIntervale)
                        {
                            PlayerStatsManager.Instance.ReducePenaltyRespect(MissionHandler.s_playerTransform.position, RespectTypeEarn.Intimidating);
                            m_respectTime = m_respectInitialValue;
                        }
                    }

                    // UpdateIntimidateArea receives true when the player is outside the
                    // intimidation radius.
                    suspectVehicle.UpdateIntimidateArea(checkIntimidation);

                    // Time running out defeats the suspect. The value is clamped to 0 first.
                    if (suspectVehicle.intimidateTimeLeft <= 0f)
                    {
                        suspectVehicle.intimidateTimeLeft = 0f;
                        VehicleDefeated(vehicleId, false);
                    }
                }
            }

            // Check surprise ending (only during the surprise ending)
            if (suspectVehicle.controlState == VehicleControlState.SurpriseEnding)
            {
                if (vehicle.hasModel)
                    UpdateSpecialVehicleModel(vehicle);
                // During a surprise ending, goal, cross-country and path-point logic are skipped.
                return;
            }

            // Check target reach (not mandatory for the mission)
            if (m_useGoalTarget)
            {
                bool checked_distance;
                float sqrDist;

                Vector3 pos = vehicle.position;
                pos.y = 0f;

                // A zero m_goalTargetForward selects the radius test. Otherwise the distance to
                // the line between the left and right goal points is used. Both tests use the
                // position with y set to 0.
                if (m_goalTargetForward == Vector3.zero)
                {
                    // useDistance

                    sqrDist = (pos - m_goalTargetPos).sqrMagnitude;
                    checked_distance = (sqrDist < m_goalTargetRadius * m_goalTargetRadius);
                }
                else
                {
                    // useLine

                    sqrDist = SqrDistanceToSegment(pos, m_goalTargetPointLeft, m_goalTargetPointRight - m_goalTargetPointLeft);
                    checked_distance = (sqrDist < m_goalTargetLineDist * m_goalTargetLineDist);
                }

                if (checked_distance)
                {
                    if (suspectVehicle.OnReachTarget != null)
                    {
                        if(!suspectVehicle.delayedEnding)
                        {
                            suspectVehicle.OnReachTarget();
                            if (m_enemiesStopInGoalTarget)
                            {
                                // stop! (slow down)
                                vehicle.brakeAcceleration = vehicle.maxSpeed / (UnityEngine.Random.Range(2.5f, 3.5f));
                                // The brake rate is the old cap divided by a random 2.5 to 3.5, so
                                // stopping takes about that many seconds. A cap of 30 divided by 3
                                // gives 10 m/s², which stops in 3 s.
                                vehicle.maxSpeed = 0f;
                            }
                        }
                       
                        // Clearing the callback means the goal fires once, even when delayedEnding
                        // suppresses the call.
                        suspectVehicle.OnReachTarget = null;
                    }
                }
            }

            // Check special paths
            if (m_canUseSpecialPaths && vehicle.specialBehaviour == SpecialBehaviour.None)
            {
                // A suspect with no special behaviour may switch onto a cross-country path. One
                // already on it moves by its own routine and returns early.
                CheckStartCrossCountry(vehicle);
            }
            else if (vehicle.specialBehaviour == SpecialBehaviour.CrossCountry)
            {
                // special update
                UpdateCrossCountryMovement(suspectVehicle, vehicleId, delta);
                if (vehicle.hasModel)
                    UpdateSpecialVehicleModel(vehicle);
                return;
            }
        }

        if (vehicle.type == VehicleType.EscortMe)
        {
            EscortVehicleInfo escortVehicle = vehicle as EscortVehicleInfo;

            // Check target
            float sqrDist = (vehicle.position - escortVehicle.escortTargetPos).sqrMagnitude;

            // Once reached, reachTargetRadius set to 0 makes this test always fail afterwards. A
            // nearPlayerRadius of 1,000,000 effectively stops the escort from waiting for the
            // player.
            if (sqrDist < escortVehicle.reachTargetRadius * escortVehicle.reachTargetRadius)
            {
                if (escortVehicle.OnReachTarget != null)
                {
                    if(!escortVehicle.delayedEnding)
                        escortVehicle.OnReachTarget();

                    escortVehicle.OnReachTarget = null;
                }

                escortVehicle.reachTargetRadius = 0f;
                escortVehicle.nearPlayerRadius = 1000000f;
            }
        }

        // point of path
        bool overPoint = false;
        // Passing a path point is judged at the front bumper, half the body length ahead.
        Vector3 vehicleFrontPos = vehicle.position + vehicle.forward * vehicle.modelSize.z * 0.5f;

        int frontTileId = GetTileAtPos(vehicleFrontPos); // Now, I am not using vehicle.trafficTileId because I really must control the tile where the vehicle really is at this moment
        int vehicleTarget = vehicle.targetPointId;

        int targetTileId = vehicle.trafficTileId;

        TrafficPointInfo targetInfo = m_trafficPointGlobalArray[vehicleTarget];
        // A linked target point belongs to the tile of the path it links to, so the front must be
        // in that tile instead.
        if (targetInfo.isLinked)
        {
            int linkId = targetInfo.linkPointId;
            int pathIdLinked = m_trafficPointGlobalArray[linkId].pathId;
            targetTileId = m_trafficPathArray[pathIdLinked].trafficTileId;
        }

        if (frontTileId == targetTileId)
        {
            // The point counts as passed once the front crosses the plane through the point facing
            // along its forward.
            overPoint = Vector3.Dot(targetInfo.forward, vehicleFrontPos - targetInfo.position) >= 0f;
        }

        if (overPoint)
        {
            int oldPathTileId = vehicle.trafficTileId;
            int nextPointId, nextTargetPointId, nextLaneIndex;
            bool pathfindReachedEnd;

            int resultFind = GetNextPointAndTarget(vehicle.currentPointId, vehicle.targetPointId, vehicle.laneIndex, out nextPointId, out nextTargetPointId, out nextLaneIndex, false, vehicleId, out pathfindReachedEnd);
            // A negative result blocks the vehicle and stops it. A positive result leaves the
            // vehicle on its current points this frame and retries next frame.
            if (resultFind < 0)
            {
                vehicle.isBlocked = true;
                vehicle.currentSpeed = 0f;
                return;
            }
            else if (resultFind > 0)
            {
                // provisional, for a before last point waiting until the traffic light changed
                return;
            }

            // The point ids are stored as shorts, so ids must fit in that range.
            vehicle.currentPointId = (short)nextPointId;
            vehicle.targetPointId = (short)nextTargetPointId;

            // new path of this point
            vehicle.pathId = m_trafficPointGlobalArray[nextPointId].pathId;
            vehicle.trafficTileId = m_trafficPathArray[vehicle.pathId].trafficTileId;
            // Junction status and the turning flag drive the faster turn rates and the adaptive
            // turn above.
            vehicle.inAJunction = IsJunctionType(m_trafficTileArray[vehicle.trafficTileId].roadType);

            if (vehicle.inAJunction)
            {
                int firstPointId = m_trafficPathArray[vehicle.pathId].firstPointId;

                // Local indices are relative to the junction path's first point. The vehicle is
                // marked not turning only when the target index equals (current + 5) mod 8. For
                // example, current 4 needs target 1.
                int currInLocalJunction = vehicle.currentPointId - firstPointId;
                int targetInLocalJunction = vehicle.targetPointId - firstPointId;

                // for junctions with 8 connections, the length in pathsInATile is 3, but we want to know if in this case our trajectory imply turning
                if (targetInLocalJunction != (currInLocalJunction + 5) % 8)
                    vehicle.turningInAJunction = true;
                else
                    vehicle.turningInAJunction = false;
            }
            else
            {
                vehicle.turningInAJunction = false;
            }

            vehicle.targetPos = m_trafficPointGlobalArray[nextTargetPointId].position;

            Vector3 targetForward = m_trafficPointGlobalArray[nextTargetPointId].forward;
            // The new target is shifted sideways by the lane offset minus 0.2 along the target
            // point's forward.
            vehicle.targetPos = GetTargetPosWithLaneOffset(vehicle.targetPos, targetForward, vehicle.laneOffset - 0.2f);
            vehicle.squaredDistanceToTarget = Vector3.SqrMagnitude(vehicle.targetPos - vehicle.position);

            if (vehicle.targetPlayer && !vehicle.inAJunction && oldPathTileId != vehicle.trafficTileId && vehicle.type == VehicleType.Suspect)
            {
                // we are not in a junction and we change to another tile? then refresh to player
                UpdatePathfindToPlayer(vehicleId);
            }
            // Pathfinding to the player is refreshed when a suspect enters a new non-junction
            // tile. Reaching the end of a pathfind triggers a new target.
            if (pathfindReachedEnd && vehicle.usePathfindTarget && vehicle.type == VehicleType.Suspect)
            {
                UpdatePathfindTarget();
            }

            // update escort attacker front vehicle
            if (vehicle.type == VehicleType.AttackEscort && !vehicle.inAJunction && oldPathTileId != vehicle.trafficTileId)
            {
                EscortAttackerVehicleInfo escortAttacker = vehicle as EscortAttackerVehicleInfo;

                attackToId = escortAttacker.escortToAttackId;
                if (attackToId >= 0)
                {
                    TrafficVehicleInfo attackVehicle = m_trafficVehicleArray[attackToId];
                    if (attackVehicle.isActive && !attackVehicle.isBlocked && !attackVehicle.wasCrashed)
                    {
                        int tileAtk = vehicle.trafficTileId;
                        int tileDest = attackVehicle.trafficTileId;
                        // The front pathfind towards the escort is reset only when both vehicles
                        // are on valid, different tiles and the escort is active, unblocked and
                        // uncrashed.
                        if (tileAtk >= 0 && tileDest >= 0 && tileAtk != tileDest)
                        {
                            SetVehicleFrontPathfind(vehicleId, tileAtk, tileDest, vehicle.position, attackVehicle.position, false);
                        }
                    }
                }
            }
        }

        if (vehicle.hasModel)
            UpdateSpecialVehicleModel(vehicle);
    }

    /// <summary>
    /// Pushes the simulated state onto the physics body: lane info, yaw rotation and velocity from
    /// forward times currentSpeed.
    /// </summary>
    void UpdateSpecialVehicleModel(TrafficVehicleInfo vehicle)
    {
        UpdateLaneInfo(vehicle);

        vehicle.rigidbody.MoveRotation(Quaternion.Euler(0f, vehicle.angleYDegrees, 0f));

        Transform vehicleTransform = vehicle.vehicleInstance.transform;
        // A body above 1 m in y is moved down by currentSpeed per second of frame time.
        if (vehicleTransform.position.y > 1f)
             vehicleTransform.position += Vector3.down * vehicle.currentSpeed * Time.deltaTime;

        vehicle.rigidbody.velocity = vehicle.forward * vehicle.currentSpeed;
    }
}
