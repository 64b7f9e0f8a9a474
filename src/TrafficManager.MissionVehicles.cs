using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

// ************* TrafficManager Class *************
public partial class TrafficManager : MonoSingleton<TrafficManager>
{
	public bool 	CreateSuspectVehicle (Vector3 realPosition, Quaternion rotation, bool useRotation, VehicleType type,
											float maxSpeed, int maxHealth, 
											bool useUTurn, float cooldownUTurn, 
											bool useFakeTurn, float cooldownFakeTurn, 
											bool usePlayerRamming, float cooldownPlayerRamming, 
											bool useBrakeStop, float cooldownBrakeStop, 
											bool useTurboBoost, float cooldownTurboBoost, float turboBoostSpeed, float turboBoostTime, 
											bool useShotAtPlayer, float cooldownShotAtPlayer, 
											bool useBombAtPlayer, float cooldownBombAtPlayer, int bombDamage,
											bool useShotInTheAir, float cooldownShotInTheAir,
											bool useRunAfterHit, float runAfterHitSpeed,
											bool useWeaving,
											bool useRacerBehaviour, bool canDoCrossCountry, float crossCountryChance,
											GameObject suspectPrefab, Action<bool, int> onDefeated, 
											float escapeRad, Action onEscaped,
											float intimidateRadius = -1.0f, float intimidateTime = -1.0f,
											float stopTimer = 0.0f, float waitForPlayerRadius = 0.0f,
											bool isTrainingVehicle = false, Transform transformParent = null,
											bool usePathfindTarget = false, bool targetPlayer = false, int damageToPlayer = 0, int initialHealthPercentage = 100,
											Action onReachTarget = null,
											float rankHealthFactor = 1.0f, float rankSpeedFactor = 1.0f, float rankDamageFactor = 1.0f, float rankBombFactor = 1.0f )
	{
		// BUILD SAFE CHECKS
		if (type != VehicleType.Suspect) {
			return false;
		}

		// Create the vehicle
		if (isTrainingVehicle) {
			// BUILD SAFE CHECKS
			if (CreateSpecialTrainingVehicle (realPosition, type, rotation, useRotation) == false) {
				return false;
			}
		}
		// BUILD SAFE CHECKS
		else {
			if (CreateSpecialVehicle (realPosition, type, rotation, useRotation) == false) {
				return false;
			}
		}

		// Register the suspect
		int vehicleId = m_trafficVehicleCounter;
		m_suspectIndex.Add (vehicleId);
		++m_trafficVehicleCounter;

		// Apply the evol factors
		// The factors are not applied in training missions
		if (isTrainingVehicle == false) {
		
			if (m_maxSuspectEvolRank < 1) {
				m_maxSuspectEvolRank = 1;
			}
		
			// Get the rank
			int playerRank = Mathf.Clamp (MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank (), 1, m_maxSuspectEvolRank);
			float factor = (m_maxSuspectEvolRank > 1) ? (playerRank - 1) / (float)(m_maxSuspectEvolRank - 1) : 0.0f;
		
			// Health
			float healthFactor = Mathf.Lerp (1.0f, m_suspectEvolHealthFactor * rankHealthFactor, factor);
			maxHealth = (int) (healthFactor * maxHealth);
		
			// Speed
			float speedFactor = Mathf.Lerp (1.0f, m_suspectEvolSpeedFactor * rankSpeedFactor, factor);
			maxSpeed = (int) (speedFactor * maxSpeed);
			runAfterHitSpeed = (int) (speedFactor * runAfterHitSpeed);
			turboBoostSpeed = (int) (speedFactor * turboBoostSpeed);
		
			// Damage to player
			float damageFactor = Mathf.Lerp (1.0f, m_suspectEvolDamageFactor * rankDamageFactor, factor);
			damageToPlayer = (int) (damageFactor * damageToPlayer);
		
			// Bomb damage
			float bombFactor = Mathf.Lerp (1.0f, m_suspectEvolBombFactor * rankBombFactor, factor);
			bombDamage = (int) (bombFactor * bombDamage);
		}

		// Set the vehicle data
		SuspectVehicleInfo s = (SuspectVehicleInfo)m_trafficVehicleArray [vehicleId];
		s.maxSpeed = maxSpeed;
		s.defaultMaxSpeed = maxSpeed;
		s.spikeOriginalMaxSpeed = maxSpeed;
		s.acceleration = maxSpeed / m_suspectAccelerateTime;
		s.brakeAcceleration = maxSpeed / m_suspectBrakeTime;
		s.startingAccelFactor = 1.0f;
		s.turnSpeedDegrees = m_suspectTurnSpeedDegrees;
		s.defaultTurnSpeedDegrees = m_suspectTurnSpeedDegrees;
		s.stopTimer = stopTimer;
		s.waitForPlayerRadius = waitForPlayerRadius;
		if (stopTimer > 0.0f || waitForPlayerRadius > 0.0f) {
			s.isBlocked = true;
			s.startingAccelFactor = 4.0f;
		}
		s.vehicleInitialHealth = maxHealth;
		s.vehicleHealth = (initialHealthPercentage == 100) ?
			maxHealth : (int) (initialHealthPercentage * (float)maxHealth / 100.0f);
		s.vehiclePrefab = suspectPrefab;
		BoxCollider prefabBoxColl = s.vehiclePrefab.GetComponent<BoxCollider>();
		if (ReferenceEquals (prefabBoxColl, null)) {
			s.modelSize = new Vector3 (2.0f, 2.0f, 4.5f);
		}
		else {
			s.modelSize = prefabBoxColl.size;
		}
		s.escapeRadSqrMag = escapeRad * escapeRad;
		s.canEscapePlayer = (escapeRad > 0.0f) ? true : false;
		s.intimidateRadSqrMag = intimidateRadius * intimidateRadius;
		s.mustBeIntimidated = (intimidateRadius > 0.0f) ? true : false;
		s.intimidateTime = intimidateTime;
		s.intimidateTimeLeft = intimidateTime;
		s.OnDefeated += onDefeated;
		s.OnEscaped += onEscaped;
		s.OnReachTarget += onReachTarget;
		s.useRunAfterHit = useRunAfterHit;
		s.runAfterHitSpeed = runAfterHitSpeed;
		s.useWeaving = useWeaving;
		s.weavingCycleTime = 3.0f;
		s.weavingMaxAmplitude = 1.0f;
		s.useUTurn = useUTurn;
		s.cooldownUTurn = cooldownUTurn;
		s.usePlayerRamming = usePlayerRamming;
		s.cooldownPlayerRamming = cooldownPlayerRamming;
		s.playerRammingForceRadius = m_defaultPlayerForceRadius;
		s.playerRammingForceFactor = m_defaultPlayerForceFactor;
		s.useFakeTurn = useFakeTurn;
		s.cooldownFakeTurn = cooldownFakeTurn;
		s.useBrakeStop = useBrakeStop;
		s.cooldownBrakeStop = cooldownBrakeStop;
		s.useTurboBoost = useTurboBoost;
		s.cooldownTurboBoost = cooldownTurboBoost;
		s.turboBoostSpeed = turboBoostSpeed;
		s.turboBoostTime = turboBoostTime;
		s.useShotAtPlayer = useShotAtPlayer;
		s.cooldownShotAtPlayer = cooldownShotAtPlayer;
		s.useBombAtPlayer = useBombAtPlayer;
		s.cooldownBombAtPlayer = cooldownBombAtPlayer;
		s.bombDamage = bombDamage;
		s.useShotInTheAir = useShotInTheAir;
		s.cooldownShotInTheAir = cooldownShotInTheAir;
		s.useRacerBehaviour = useRacerBehaviour;
		s.damageToPlayer = damageToPlayer;
		s.canDoCrossCountry = canDoCrossCountry;
		s.crossCountryChance = crossCountryChance;
		s.lastCrossCountryPointId = -1;
		s.isTrainingVehicle = isTrainingVehicle;
		s.trainingTransformParent = transformParent;
		
		// Goal target
		if (m_useGoalTarget) {
			targetPlayer = false;
			usePathfindTarget = false;
			if (m_pathfindToGoalTarget) {
				SetGoalTargetPathfind (vehicleId);
			}
		}

		s.targetPlayer = targetPlayer;
		if (targetPlayer)
		{
			usePathfindTarget = false; // No path finding is used if there is already a player as target
			s.useAttackPlayer = true;
			s.cooldownPlayerAttack = 10.0f;
			s.useRunAfterHit = false;
			s.useWeaving = false;
			s.useUTurn = false;
			s.usePlayerRamming = false;
			s.useFakeTurn = false;
			s.useBrakeStop = false;
			s.useTurboBoost = false;
			s.useShotAtPlayer = false;
			s.useShotInTheAir = false;
		}
		
		// Set the coordination target (if any)
		s.usePathfindTarget = usePathfindTarget;
		if (usePathfindTarget) {
			m_pathfindTargetVehicles.Add (vehicleId);
			SetCoordinationTargetPathfind (vehicleId);
		}
		
		return true;
	}
	
	public bool 	CreateEscortVehicle (Vector3 realPosition, Quaternion rotation, bool useRotation, VehicleType type, 
											float maxSpeed, int maxHealth,
											GameObject escortPrefab, float nearPlayerRadius, float reachTargetRadius, Vector3 escortTargetPos,
											Action onDefeated,
											Action onReachTarget,
											int initialHealthPercentage = 100)
	{
		// BUILD SAFE CHECKS
		if (type != VehicleType.EscortMe) {
			return false;
		}
		
		// Create the vehicle
		// BUILD SAFE CHECKS
		if (CreateSpecialVehicle (realPosition, type, rotation, useRotation) == false) {
			return false;
		}
		
		// Register the escort
		int vehicleId = m_trafficVehicleCounter;
		++m_trafficVehicleCounter;
		m_validEscortId = vehicleId;

		// Set the attacker vehicle data
		EscortVehicleInfo e = (EscortVehicleInfo) m_trafficVehicleArray [vehicleId];
		e.maxSpeed = maxSpeed;
		e.defaultMaxSpeed = maxSpeed;
		e.spikeOriginalMaxSpeed = maxSpeed;
		e.acceleration = maxSpeed / 1.5f;
		e.brakeAcceleration = maxSpeed / 0.5f;
		e.startingAccelFactor = 1.0f;
		e.turnSpeedDegrees = m_suspectTurnSpeedDegrees;
		e.defaultTurnSpeedDegrees = m_suspectTurnSpeedDegrees;
		e.vehicleInitialHealth = maxHealth;
		e.vehicleHealth = (initialHealthPercentage == 100) ?
			maxHealth : (int) (initialHealthPercentage * (float)maxHealth / 100.0f);
		e.vehiclePrefab = escortPrefab;
		BoxCollider prefabBoxColl = e.vehiclePrefab.GetComponent<BoxCollider>();
		if (ReferenceEquals (prefabBoxColl, null)) {
			e.modelSize = new Vector3 (2.0f, 2.0f, 4.5f);
		}
		else {
			e.modelSize = prefabBoxColl.size;
		}
		e.nearPlayerRadius = nearPlayerRadius;
		e.reachTargetRadius = reachTargetRadius;
		e.escortTargetPos = escortTargetPos;
		e.OnDefeated += onDefeated;
		e.OnReachTarget += onReachTarget;

		// Set the escort ID
		m_escortId = vehicleId;

		// Set the initial path (if possible)
		int startTileId = e.trafficTileId;
		int endTileId = GetTileAtPos (escortTargetPos);
		if (endTileId >= 0) {
			SetVehicleFrontPathfind (vehicleId, startTileId, endTileId, e.position, escortTargetPos, false);
		}
		return true;
	}
	
	public bool		CreateEscortAttackerVehicle (Vector3 realPosition, Quaternion rotation, bool useRotation, VehicleType type, 
													float maxSpeed, int maxHealth, 
													float attackEscortRadius, float hitEscortStopTime, int hitEscortDamage,
													GameObject escortAttackerPrefab, 
													Action onDefeated,
													float stopTimer = 0.0f, float waitForPlayerRadius = 0.0f, int initialHealthPercentage = 100)
	{
		// BUILD SAFE CHECKS
		if (type != VehicleType.AttackEscort) {
			return false;
		}
		
		// Create the vehicle
		// BUILD SAFE CHECKS
		if (CreateSpecialVehicle (realPosition, type, rotation, useRotation) == false) {
			return false;
		}
		
		// Register the attacker vehicle
		int vehicleId = m_trafficVehicleCounter;
		++m_trafficVehicleCounter;

		// Set the attacker vehicle data
		EscortAttackerVehicleInfo a = (EscortAttackerVehicleInfo) m_trafficVehicleArray [vehicleId];
		a.maxSpeed = maxSpeed;
		a.defaultMaxSpeed = maxSpeed;
		a.spikeOriginalMaxSpeed = maxSpeed;
		a.acceleration = maxSpeed / 1.5f;
		a.brakeAcceleration = maxSpeed / 0.5f;
		a.startingAccelFactor = 1.0f;
		a.turnSpeedDegrees = m_suspectTurnSpeedDegrees;
		a.defaultTurnSpeedDegrees = m_suspectTurnSpeedDegrees;
		a.stopTimer = stopTimer;
		a.waitForPlayerRadius = waitForPlayerRadius;
		if (stopTimer > 0.0f || waitForPlayerRadius > 0.0f) {
			a.isBlocked = true;
		}
		a.vehicleInitialHealth = maxHealth;
		a.vehicleHealth = (initialHealthPercentage == 100) ?
			maxHealth : (int) (initialHealthPercentage * (float)maxHealth / 100.0f);
		a.attackEscortRadius = attackEscortRadius;
		a.hitEscortStopTime = hitEscortStopTime;
		a.hitEscortDamage = hitEscortDamage;
		a.vehiclePrefab = escortAttackerPrefab;
		BoxCollider prefabBoxColl = a.vehiclePrefab.GetComponent<BoxCollider>();
		if (ReferenceEquals (prefabBoxColl, null)) {
			a.modelSize = new Vector3 (2.0f, 2.0f, 4.5f);
		}
		else {
			a.modelSize = prefabBoxColl.size;
		}
		a.OnDefeated += onDefeated;
		a.escortToAttackId = m_validEscortId;
		m_attackersIndex.Add (vehicleId);

		// Set the initial path (if possible)
		if (a.isBlocked == false && m_validEscortId >= 0 
			&& m_trafficVehicleArray[m_validEscortId].isActive && !m_trafficVehicleArray[m_validEscortId].isBlocked
			&& !m_trafficVehicleArray[m_validEscortId].wasCrashed && !m_trafficVehicleArray[m_validEscortId].delayedEnding)
		{
			Vector3 endPos = m_trafficVehicleArray[m_validEscortId].position;
			int startTileId = a.trafficTileId;
			int endTileId = m_trafficVehicleArray[m_validEscortId].trafficTileId;
			if (endTileId >= 0) {
				SetVehicleFrontPathfind (vehicleId, startTileId, endTileId, a.position, endPos, false);
			}
		}

		return true;
	}

	public void		ForceCheckBlockedExits ()
	{
		m_forceCheckBlockedExits = true;
	}

	public void		ForceNoBlockExpansion () {
		m_forceNoBlockExpansion = true;
	}

	public void		SetVehiclesNumberHint (int numberHint)
	{
		if (numberHint >= 0 && numberHint <= m_maxNumberOfVehicles) {
			m_numberOfVehiclesHint = numberHint;
		}
	}

	public void		ResetGoalTargetInfo ()
	{
		SetGoalTargetInfo (false, false, false, 0, false, Vector3.zero, Vector3.zero, 0.0f, 0.0f, Vector3.zero, Vector3.zero, false, 0.0f, 0.0f);
	}

	public void 	SetGoalTargetInfo (bool useGoalTarget, bool pathfindToGoal, bool playerWinsInGoalTarget, 
										int enemiesToLoseInGoalTarget, bool enemiesStopInGoalTarget, 
										Vector3 goalTargetPos, Vector3 goalTargetForward, 
										float goalTargetRadius, float goalTargetLineDist, Vector3 goalTargetPointRight,
										Vector3 goalTargetPointLeft, bool useRubberBanding,
										float rubberBandingPlayerOffset, float rubberBandingPlayerSpeedFactor)
	{
		m_useGoalTarget = useGoalTarget;
		m_pathfindToGoalTarget = pathfindToGoal;
		m_goalTargetPos = goalTargetPos;
		m_goalTargetForward = goalTargetForward;
		m_goalTargetRadius = goalTargetRadius;
		m_goalTargetPointRight = goalTargetPointRight;
		m_goalTargetPointLeft = goalTargetPointLeft;
		m_goalTargetLineDist = goalTargetLineDist;
		m_playerWinsInGoalTarget = playerWinsInGoalTarget;
		m_enemiesStopInGoalTarget = enemiesStopInGoalTarget;
		m_useRubberBanding = useRubberBanding;
		m_rubberBandingPlayerOffset = rubberBandingPlayerOffset;
		m_rubberBandingPlayerSpeedFactor = rubberBandingPlayerSpeedFactor;
	}

	public void 	SetCanUseSpecialPaths (bool canUseSpecialPaths)
	{
		m_canUseSpecialPaths = canUseSpecialPaths;
	}

	private void 	SaveVehicleTrafficInfo (int vehicleId)
	{
		if (vehicleId >= 0 && vehicleId < m_trafficVehicleCounter) {
			TrafficVehicleInfo v = m_trafficVehicleArray [vehicleId];
			m_vehicleInfoBuffer.currentPointId = v.currentPointId;
			m_vehicleInfoBuffer.targetPointId = v.targetPointId;
			m_vehicleInfoBuffer.laneIndex = v.laneIndex;
			m_vehicleInfoBuffer.laneOffset = v.laneOffset;
			m_vehicleInfoBuffer.position = v.position;
			m_vehicleInfoBuffer.oldPosition = v.oldPosition;
			m_vehicleInfoBuffer.forward = v.forward;
			m_vehicleInfoBuffer.angleYDegrees = v.angleYDegrees;
			m_vehicleInfoBuffer.targetPos = v.targetPos;
			m_vehicleInfoBuffer.targetForward = v.targetForward;
			m_vehicleInfoBuffer.squaredDistanceToTarget = v.squaredDistanceToTarget;
			m_vehicleInfoBuffer.currentSpeed = v.currentSpeed;
			m_vehicleInfoBuffer.inAJunction = v.inAJunction;
			m_vehicleInfoBuffer.pathId = v.pathId;
			m_vehicleInfoBuffer.trafficTileId = v.trafficTileId;
			m_vehicleInfoBuffer.frontVehicleId = v.frontVehicleId; 
			m_vehicleInfoBuffer.isBlocked = v.isBlocked;
		}
	}

	private void RestoreVehicleTrafficInfo (int vehicleId)
	{
		if (vehicleId >= 0 && vehicleId < m_trafficVehicleCounter) {
			TrafficVehicleInfo v = m_trafficVehicleArray [vehicleId];
			v.currentPointId = m_vehicleInfoBuffer.currentPointId;
			v.targetPointId = m_vehicleInfoBuffer.targetPointId;
			v.laneIndex = m_vehicleInfoBuffer.laneIndex;
			v.laneOffset = m_vehicleInfoBuffer.laneOffset;
			v.position = m_vehicleInfoBuffer.position;
			v.oldPosition = m_vehicleInfoBuffer.oldPosition;
			v.forward = m_vehicleInfoBuffer.forward;
			v.angleYDegrees = m_vehicleInfoBuffer.angleYDegrees;
			v.targetPos = m_vehicleInfoBuffer.targetPos;
			v.targetForward = m_vehicleInfoBuffer.targetForward;
			v.squaredDistanceToTarget = m_vehicleInfoBuffer.squaredDistanceToTarget;
			v.currentSpeed = m_vehicleInfoBuffer.currentSpeed;
			v.inAJunction = m_vehicleInfoBuffer.inAJunction;
			v.pathId = m_vehicleInfoBuffer.pathId;
			v.trafficTileId = m_vehicleInfoBuffer.trafficTileId;
			v.frontVehicleId = m_vehicleInfoBuffer.frontVehicleId; 
			v.isBlocked = m_vehicleInfoBuffer.isBlocked;
		}
	}

	// Returns number of positions that it can allocate (might be less than number of positions requested)
	// NOTE: Positions = global positions, placed just over the traffic path (same point as vehicles). TILE AREA NOT INCLUDED!
	// IMPORTANT: Positions ONLY included in non-junction roads, never in the player's tile
	// IMPORTANT: Positions will NOT work properly in any mission which uses path blocks (!)
	public int		GetRandomPathPoints (int numberOfPoints, List<Vector3> positions, float separationDistance = 0.0f)
	{
		if (m_trafficSystemIsActive == false) {
			return 0;
		}

		if (numberOfPoints <= 0) {
			return 0;
		}

		// Step 0: Build aux list of candidate points (wihtout blocked roads)
		List<int> auxList = new List<int> ();
		int playerTileId = (m_playerInfoIsValid) ?
			GetTileAtPos (m_playerTransform.position) : GetTileAtPos (MissionHandler.s_playerTransform.position); // The used prefabs might trigger this function call (when missions start)...
		for (int i = 0; i < m_trafficTileCounter; ++i) {
			TrafficRoadType tileType = m_trafficTileArray [i].roadType;
			if (IsJunctionType (tileType) || i == playerTileId) { // No junction tiles or player tile
				continue;
			}

			// Check the FIRST lane
			int pathId = m_trafficTileArray [i].pathId1;
			if (m_trafficPathArray [pathId].hasBlockObject == false && m_trafficPathArray [pathId].numberOfPoints > 2) {
				auxList.Add (pathId);
			}
			else { // If first one was NOT valid, then check the SECOND lane
				pathId = m_trafficTileArray [i].pathId2;
				if (m_trafficPathArray [pathId].hasBlockObject == false && m_trafficPathArray [pathId].numberOfPoints > 2) {
					auxList.Add (pathId);
				}
			}
		}

		// Check if we have less blocked paths than the requested
		if (auxList.Count < numberOfPoints) {
			numberOfPoints = auxList.Count;
		}
		else {
			// Leave it as is (OK)
		}

		if (separationDistance <= 0.0f) {

			// Step 1: Do num iterations
			for (int i = 0; i < numberOfPoints; ++i) {
				
				// Step 2: Choose a random blocked path from the list and remove it from the list
				int blockIndex = UnityEngine.Random.Range (0, auxList.Count);
				int pathId = auxList [blockIndex];
				auxList.RemoveAt (blockIndex);
				
				// Step 3: Choose a random point INSIDE the blocked path (global point) (not the first one or last one)
				// A into B: FirstPointId + 1 to  FirstPointId + numberOfPoints - 2, where: Num -2 = (B - A); (+ 1) because we don't use the first one...
				int pointIndex = UnityEngine.Random.Range (1, m_trafficPathArray [pathId].numberOfPoints - 1);
				int pointId = m_trafficPathArray [pathId].firstPointId + pointIndex;
				
				// Step 4: Get the position from global point data
				Vector3 pos = m_trafficPointGlobalArray [pointId].position;
				
				// Step 5: Add it to the out parameter list
				positions.Add (pos);
			}
		}
		else {

			// Step 1: Process all available candidates, and keep them in a list
			float separationDistSqr = separationDistance * separationDistance;
			bool triedAll = false;
			for (int i = 0; i < numberOfPoints; ++i) {

				bool skipSecondRun = true;
				int ignoreBlockIndex = 0;
				int blockIndex = 0;

				do {
					if (skipSecondRun) {
						// Step 2: Start at a random candidate path from the list
						blockIndex = UnityEngine.Random.Range (0, auxList.Count);
						ignoreBlockIndex = blockIndex;
					}
					else {
						// Step 2: Next blocked path
						blockIndex++;
						if (blockIndex == auxList.Count) {
							blockIndex = 0;
						}
						
						if (blockIndex == ignoreBlockIndex) {
							triedAll = true;
							break;
						}
					}
					
					// Candidate data to find
					skipSecondRun = false;
					int pathId = auxList [blockIndex];
					
					// Step 3: Find a valid candidate point (inside current blocked path)
					for (int j = 1; j < m_trafficPathArray [pathId].numberOfPoints - 1; ++j) { // Again, don't use the first one nor the last one
						// Current global point
						int pointId = m_trafficPathArray [pathId].firstPointId + j;

						// Current position (evaluate it)
						Vector3 position = m_trafficPointGlobalArray [pointId].position;
						bool goodPosition = true;

						// Check if position is close (separation distance) to already processed positions
						if (i > 0) {
							for (int k = 0; k < positions.Count; ++k) {
								if ((position - positions [k]).sqrMagnitude < separationDistSqr) {
									goodPosition = false;
									break;
								}
							}
						}

						// Step 4: Now, if we processed the position and came back here, then the point is valid
						if (goodPosition) {
							// Step 5: We remove our candidate path, save the position, signal a found point and stop the loop 
							//         (Because we only need one candidate path for each block)
							auxList.RemoveAt (blockIndex);
							positions.Add (position);
							skipSecondRun = true;
							break;
						}
					}
				}
				while (skipSecondRun == false && auxList.Count > 0);

				// Stop if all the candidate paths were tried without success
				if (triedAll) {
					break;
				}
			}

			// Adjust the number of params
			numberOfPoints = positions.Count;
		}

		return numberOfPoints; // Positions that we CAN allocate (might be less than number of positions requested)
	}

	public int 		GenerateRandomBlocks (int numberOfBlocks, BlockPrefabInfo[] blockPrefabs, List<Vector3> invalidPositions)
	{
		// BUILD SAFE CHECK
		if (numberOfBlocks <= 0 || blockPrefabs.Length <= 0) {
			return 0;
		}

		// Convert the invalid positions to tile + path and mark those paths as invalid

		// Mark invalid paths
		for (int i = 0; i < invalidPositions.Count; ++i) {
			int invTileId = GetTileAtPos (invalidPositions [i]);
			if (invTileId < 0) {
				continue;
			}

			TrafficRoadType invTileType = m_trafficTileArray [invTileId].roadType;
			if (IsJunctionType (invTileType)) {
				continue;
			}

			int invPathId = GetNearestPathInTile (invTileId, invalidPositions [i]);
			if (invPathId >= 0) {
				m_trafficPathArray [invPathId].invalidForRandomBlock = true;
			}
		}

		// Step 0: Build aux list of candidate points (wihtout blocked roads)
		List<int> auxList = new List<int> ();
		for (int i = 0; i < m_trafficTileCounter; ++i) {
			TrafficRoadType tileType = m_trafficTileArray [i].roadType;
			if (IsNormalStraightType (tileType) == false) { // Only straight non-junction tiles
				continue;
			}

			// Check the FIRST lane
			int pathId = m_trafficTileArray [i].pathId1;
			if (m_trafficPathArray [pathId].invalidForRandomBlock == false && m_trafficPathArray [pathId].hasBlockObject == false && m_trafficPathArray [pathId].numberOfPoints > 2) {
				auxList.Add (pathId);
			}
			else { // If first one was NOT valid, then check the SECOND lane
				pathId = m_trafficTileArray [i].pathId2;
				if (m_trafficPathArray [pathId].invalidForRandomBlock == false && m_trafficPathArray [pathId].hasBlockObject == false && m_trafficPathArray [pathId].numberOfPoints > 2) {
					auxList.Add (pathId);
				}
			}
		}

		// Check if we have less blocked paths than the requested
		if (auxList.Count < numberOfBlocks) {
			numberOfBlocks = auxList.Count;
		}
		else {
			// Leave it as is.. 10 paths, 9 required - GOOD
		}

		// Step 1: Generate all the random blocks (prefabs are cycled according to their random weight)
		int numPrefabs = blockPrefabs.Length;
		int prefabIndex = 0;
		int prefabCounter = 0;
		int prefabMax = blockPrefabs[prefabIndex].randomWeight; // How many block of each prefab type

		for (int i = 0; i < numberOfBlocks; ++i) {

			// Step 2: Choose a random blocked path from the list and remove it from the list
			int blockIndex = UnityEngine.Random.Range (0, auxList.Count);
			int pathId = auxList [blockIndex];
			auxList.RemoveAt (blockIndex);

			// Step 3: Choose a random point INSIDE the blocked path (global point) (not the first one or last one)
			// A into B: FirstPointId + 1 to  FirstPointId + numberOfPoints - 2, where: Num -2 = (B - A); (+ 1) because we don't use the first one...
			int pointIndex = UnityEngine.Random.Range (1, m_trafficPathArray [pathId].numberOfPoints - 1);
			int pointId = m_trafficPathArray [pathId].firstPointId + pointIndex;

			// Step 4: Get the position and rotation from global point data
			Vector3 pos = m_trafficPointGlobalArray [pointId].position;
			Vector3 fwd = m_trafficPointGlobalArray [pointId].forward;
			Vector3 rgt = new Vector3 (fwd.z, 0.0f, -fwd.x); // Forward rotated 90 degrees around Y (ground plane is x and z)
		
			pos += rgt * blockPrefabs[prefabIndex].sideOffset;

			Quaternion rot = Quaternion.LookRotation (fwd);

			float maxAngle = blockPrefabs [prefabIndex].maxRotationAngle;
			float randomAngle = UnityEngine.Random.Range (-maxAngle, maxAngle);
			Vector3 rotEulers = rot.eulerAngles;
			rotEulers.y += randomAngle;
			rot.eulerAngles = rotEulers;

			Instantiate (blockPrefabs[prefabIndex].blockPrefab, pos, rot);

			// Step 5: Save the block path to the blocked path array (if needed)
			if (blockPrefabs[prefabIndex].blockTrafficPath && m_blockedPathsCounter < m_blockedPathsArray.Length) {
				m_blockedPathsArray [m_blockedPathsCounter] = pathId;
				++m_blockedPathsCounter;
			}

			++prefabCounter;
			if (prefabCounter == prefabMax) {
				prefabCounter = 0;
				prefabIndex = (prefabIndex + 1) % numPrefabs;
				prefabMax = blockPrefabs[prefabIndex].randomWeight;
			}
		}

		return numberOfBlocks;
	}

	public ArrayList	GetSuspectsIndex ()
	{
		ArrayList newList = new ArrayList ();
		foreach (int vehicleId in m_suspectIndex) {
			TrafficVehicleInfo v = GetVehicleInfo (vehicleId);
			if (!v.wasCrashed && v.isActive && !v.delayedEnding) {
				newList.Add (vehicleId);
			}
		}
		return newList;
	}

	public ArrayList	GetAtackersIndex ()
	{
		return m_attackersIndex;
	}

	public int			GetEscortIndex ()
	{
		return m_escortId;
	}
	
	public Vector3		GetNearestSuspectPos ()
	{
		if (!m_playerInfoIsValid) {
			return Vector3.zero;
		}
		
		Vector3 suspectPos = Vector3.zero;
		float minDistanceSqr = float.PositiveInfinity;

		// Get the real suspect (extra cars might exist for fill extra lanes)
		for (int i = m_trafficVehicleCounter - 1; i >= 0; --i) {
			TrafficVehicleInfo v = m_trafficVehicleArray [i];
			if (v.type == VehicleType.NoType) {
				break;
			}
			if (v.type != VehicleType.Suspect && v.type != VehicleType.EscortMe) { // Only suspects or escort me vehicles (the escort me is the suspect that the player has to rescue)
				continue;
			}
			if (v.wasCrashed || !v.isActive) {
				continue;
			}
			
			float sqrDist = Vector3.SqrMagnitude (m_playerTransform.position - v.position);
			if (sqrDist < minDistanceSqr) {
				minDistanceSqr = sqrDist;
				suspectPos = v.position;
			}
		}

		return suspectPos;
	}

	public void			UpdateSpikeTarget ()
	{
		int nearestSuspect = -1;
		
		// Get the closest suspect (inside the spikes fill bar radius)
		float maxDistanceSqr = MonoSingleton<GameManager>.Instance.m_powerUpConfig.GetPUSpikeShowFillBarSqrRadius ();
		Vector3 nearestPosition = Vector3.zero;
		foreach (int suspectId in m_suspectIndex) {
			TrafficVehicleInfo v = m_trafficVehicleArray [suspectId];
			if (v.wasCrashed || !v.isActive) {
				continue;
			}
			float sqrDist = Vector3.SqrMagnitude (m_playerTransform.position - v.position);
			if (sqrDist < maxDistanceSqr) {
				maxDistanceSqr = sqrDist;
				nearestSuspect = suspectId;
				nearestPosition = v.position;
			}
		}

		// Get the closest escort attacker
		foreach (int attackerId in m_attackersIndex) {
			TrafficVehicleInfo v = m_trafficVehicleArray [attackerId];
			if (v.wasCrashed || !v.isActive) {
				continue;
			}
			float sqrDist = Vector3.SqrMagnitude (m_playerTransform.position - v.position);
			if (sqrDist < maxDistanceSqr) {
				maxDistanceSqr = sqrDist;
				nearestSuspect = attackerId;
				nearestPosition = v.position;
			}
		}

		// Save calculated info
		m_idVehicleSpikes = nearestSuspect;
		m_vehicleSpikesSqrDistance = maxDistanceSqr;
		m_vehiclePositionSpikes = nearestPosition;
	}

	public Vector3			getEscortPosition ()
	{
		return m_escortPosition;
	}

	private Vector3 		GetSpikeVehiclePosition ()
	{
		return m_vehiclePositionSpikes;
	}

	public TrafficTileInfo	GetTrafficTileInfo (int id)
	{
		return m_trafficTileArray [id];
	}

	public bool				IsPlayerDoingPitManeuver ()
	{
		if (!m_playerInfoIsValid) {
			return false;
		}

		return (m_playerCarUserControl.GetCarUserState () == CarUserState.DoingPitManeuver);
	}

	public int				GetPlayerPitManeuverDamage ()
	{
		if (!m_playerInfoIsValid) {
			return 0;
		}

		return m_playerCarUserControl.GetPitManeuverDamage ();
	}

	public void				PlayerPitManeuverHit (Vector3 position)
	{
		if (!m_playerInfoIsValid) {
			return;
		}
		m_playerCarUserControl.PitManeuverHit (position);
	}

	public int				GetValidCarForPitManeuver (Vector3 playerPos, Vector3 playerForward, ref bool useRightPosition)
	{
		int nearestVehicle = -1;
		useRightPosition = false;

		// Simplified and fast check
		float maxDistanceSqr = MonoSingleton<GameManager>.Instance.m_powerUpConfig.GetPUPitManeuverShowFillBarSqrRadius();
		const float vehicleDistance = 3.5f;
		const float forwardToVehicleDistance = 2.5f;
		float visionAngle = m_visionAngleToSeePlayer;

		float dist;
		float nearestDistanceSqr = float.PositiveInfinity;
		Vector3 playerRight = new Vector3 (playerForward.z, 0.0f, -playerForward.x);
		Vector3 pos1 = playerPos + playerForward * forwardToVehicleDistance + playerRight * -vehicleDistance;
		Vector3 pos2 = playerPos + playerForward * forwardToVehicleDistance + playerRight * vehicleDistance;

		for (int i = m_trafficVehicleCounter - 1; i >= 0; --i) {
			TrafficVehicleInfo v = m_trafficVehicleArray [i];
			if (v.type == VehicleType.NoType) {
				break;
			}
			if (v.type != VehicleType.Suspect) {
				continue;
			}
			if (v.wasCrashed || !v.isActive || v.controlState == VehicleControlState.SurpriseEnding || v.isTrainingVehicle) {
				continue;
			}

			SuspectVehicleInfo suspect = (SuspectVehicleInfo)v;
			if (suspect.mustBeIntimidated) {
				continue;
			}

			// POSITION 1
			dist = Vector3.SqrMagnitude (pos1 - v.position);
			if (dist < maxDistanceSqr && dist < nearestDistanceSqr) {
				nearestDistanceSqr = dist;
				if (v.specialBehaviour != SpecialBehaviour.TrainingMode && v.specialBehaviour != SpecialBehaviour.Cooldown) {
					continue;
				}
				if (v.specialBehaviour == SpecialBehaviour.TrainingMode || (v.specialBehaviour == SpecialBehaviour.Cooldown && Vector3.Angle (playerForward, v.forward) <= visionAngle)) {
					nearestVehicle = i;
					useRightPosition = false;
				}
			}

			// POSITION 2
			dist = Vector3.SqrMagnitude (pos2 - v.position);
			if (dist < maxDistanceSqr && dist < nearestDistanceSqr) {
				nearestDistanceSqr = dist;
				if (v.specialBehaviour == SpecialBehaviour.TrainingMode || (v.specialBehaviour == SpecialBehaviour.Cooldown && Vector3.Angle (playerForward, v.forward) <= visionAngle)) {
					nearestVehicle = i;
					useRightPosition = true;
				}
			}
		}

		// Save value
		m_pitManeuverNearestVehicleSqrDistance = nearestDistanceSqr;

		// Check distance
		return (nearestDistanceSqr < MonoSingleton<GameManager>.Instance.m_powerUpConfig.GetPUPITManeuverSqrDistance ()) ? nearestVehicle : -1;
	}

	public float			GetPitManeuverNearestVehicleSqrDistance ()
	{
		return m_pitManeuverNearestVehicleSqrDistance;
	}
	
	public bool				IsCarStillValidForPitManeuver (int vehicleId)
	{
		if (vehicleId < 0) {
			return false;
		}

		TrafficVehicleInfo v = m_trafficVehicleArray [vehicleId];
		if (v.wasCrashed || !v.isActive || v.controlState == VehicleControlState.SurpriseEnding) {
			return false;
		}
		if ((v.specialBehaviour != SpecialBehaviour.TrainingMode && v.specialBehaviour != SpecialBehaviour.Cooldown)) { // Only vehicles in training mode or cooldown can be pitmaneuvered
			return false;
		}
		if (v.isTrainingVehicle) {
			return false;
		}

		return true;
	}

	public void				PlayerHitObstacle (float slowdownFactor, int damage)
	{
		if (!m_playerInfoIsValid) {
			return;
		}
		m_playerCarUserControl.PlayerHitObstacle (slowdownFactor, damage);
	}
	
	public void				RestarControllingCar ()
	{
		m_playerCarUserControl.ResetUserControl ();
	}

	public void				PlayerHitByVehicle (int damage) {

		if (!m_playerInfoIsValid) {
			return;
		}
		
		m_playerCarUserControl.PlayerHitByVehicle (damage);
	}
}
