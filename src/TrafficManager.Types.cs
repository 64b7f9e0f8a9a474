/*
 * Holds the data records the traffic system keeps for tiles, paths, points, lights and vehicles,
 * plus the code that finds which vehicle each car should follow. CheckCollisionBetweenVehicles
 * compares a pair of vehicles on the XZ plane. Each vehicle that sees the other inside its vision
 * cone may record it in frontVehicleId and frontVehicleSpeed. CheckCollisionsAgainstPlayer picks
 * the 2x2 block of tiles nearest the player and passes each Normal or EscortMe vehicle in it to
 * CheckCollisionWithPlayer, which records the player as a stopped vehicle ahead. A negative
 * frontVehicleId means nothing is recorded yet; after that a record is only replaced by a slower
 * one.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;

public partial class TrafficManager : MonoSingleton<TrafficManager> 
{
	public class PFTrafficTileInfo {
		public float averageSize = 0.0f;
		public short linkTileId1;
		public short linkTileId2;
		public short linkTileId3;
		public short linkTileId4;
		public float centerPositionX = 0.0f;
		public float centerPositionZ = 0.0f;
		public float terrainCost = 0.0f;
		public float costF = 0.0f;
		public float costH = 0.0f;
		public float costG = 0.0f;
		public int fatherIndex = 0;
		public int binaryHeapIndex = 0;
	}
	
	public class PathfindResult
	{
		public bool 			isValid;
		public int 				vehicleId;
		public Vector3 			startPos;
		public Vector3 			targetPos;
		public List <int> 		tileIdList = new List<int>();
	}
	
	public class TrafficVehicleInfo 
	{		
		// Vehicle info
		public Vector3		position;
		public Vector3		oldPosition;
		public Vector3		forward;
		/// <summary>
		/// Heading in degrees, compared with Atan2(x, z) bearings, so 0 faces +Z and 90 faces +X.
		/// </summary>
		public float		angleYDegrees;
		/// <summary>
		/// Other vehicles read this, scaled by the cosine of the heading difference, as the speed
		/// of the vehicle ahead.
		/// </summary>
		public float		currentSpeed;
		public float		maxSpeed;
		public float		defaultMaxSpeed;
		public float		acceleration;
		public float		brakeAcceleration;
		public float		turnSpeedDegrees;
		public float		defaultTurnSpeedDegrees;
		// Path info
		public bool			inAJunction;
		public bool			turningInAJunction;
		public short		pathId;
		public short		trafficTileId;
		public short		currentPointId;
		public short		targetPointId;
		public Vector3		targetPos;
		public Vector3		targetForward;
		public Vector3		realTargetForce;
		public Vector3		targetSteeringForce;
		public float		squaredDistanceToTarget;
		/// <summary>
		/// Two Normal vehicles in the same tile only detect each other when they share this lane
		/// index.
		/// </summary>
		public short		laneIndex;
		public float		laneOffset;
		// Extra info
		public bool			isActive;
		public bool			hasModel;
		public bool			delayedEnding;
		public bool			waitForTrafficLight;
		/// <summary>
		/// Blocked or crashed vehicles do not look for a vehicle ahead.
		/// </summary>
		public bool			isBlocked;
		public bool			wasCrashed; // This because i cannot check isBlocked in the easy way
		public float		stopTimer;
		public float		waitForPlayerRadius;
		// Detection info
		public short		frontVehicleId;
		/// <summary>
		/// Speed of that vehicle along this one's heading, never below zero.
		/// </summary>
		public float		frontVehicleSpeed;
		// Behaviour info
		public VehicleType			type;
		public SpecialBehaviour		specialBehaviour;
		public float				specialActionTimer;
		public int					specialActionCounter;
		public VehicleControlState	controlState;
		// Action info
		public Vector3		fakeTargetPointPos;
		public float		fakeTargetPointTimer;
		public float		fakeTargetPointForce;
		public float		fakeTargetPointRadius;
		// Instance info
		public GameObject	vehicleInstance;
		public GameObject	vehiclePrefab;
		public Rigidbody	rigidbody;
		public Vector3		modelSize;
		public bool			isTrainingVehicle;
		public Transform	trainingTransformParent = null;
		public int			vehicleHealth;
		public int 			vehicleInitialHealth;
		// Pathfind info
		public short 		pathfindId;
		public short 		pathfindListIndex;
		public bool 		usePathfindTarget;
		public bool			targetPlayer;
		// Additional info
		public int 			damageToPlayer;
	}
	
	public abstract class SpecialTrafficVehicleInfo : TrafficVehicleInfo
	{
		// Healthbar parameters
		public GameObject		m_healthBarInstance;
		public UnityEngine.UI.Image	m_healthBarImage;
		public GameObject 		indicatorDecalInstance;
		public float			spikeOriginalMaxSpeed;
		public float			startingAccelFactor;
		
		/// <summary>
		/// Screen-pixel offset: on a 1920x1080 screen this is (-960, -432, 0).
		/// </summary>
		public static Vector3 GetHealthBarOffset()
		{
			return new Vector3(-0.5f * Screen.width, -0.4f * Screen.height, 0.0f);
		}
		
		public void UpdateHealthBar()
		{
			// Health as a fraction clamped to 0..1: 30 of 120 fills a quarter, and negative health
			// shows empty.
			float t = Mathf.Clamp01((float)vehicleHealth / (float)vehicleInitialHealth);
			m_healthBarImage.fillAmount = t;
		}
	}
	
	public class SuspectVehicleInfo: SpecialTrafficVehicleInfo
	{
		public Action <bool, int>		OnDefeated;
		public Action					OnEscaped;
		public float					escapeRadSqrMag;
		public Action					OnReachTarget;
		// Intimidate behaviour
		public float					intimidateRadSqrMag;
		public float					intimidateTime;
		public float					intimidateTimeLeft;
		public Shader					initialShader;
		public bool						canEscapePlayer;
		// Behaviours
		public bool						mustBeIntimidated;
		public bool						useRunAfterHit;
		public float					runAfterHitSpeed;
		public bool						useWeaving;
		public float					weavingCycleTime;
		public float					weavingMaxAmplitude;
		public float					weavingAmplitude;
		public float					weavingTimer;
		public bool						useUTurn;
		public float					cooldownUTurn;
		public bool						useFakeTurn;
		public float					cooldownFakeTurn;
		public bool						usePlayerRamming;
		public float					cooldownPlayerRamming;
		public float					playerRammingForceFactor;
		public float					playerRammingForceRadius;
		public bool						useAttackPlayer;
		public float					cooldownPlayerAttack;
		public bool						useBrakeStop;
		public float					cooldownBrakeStop;
		public bool						useTurboBoost;
		public float					cooldownTurboBoost;
		public float					turboBoostSpeed;
		public float					turboBoostTime;
		
		public bool						useShotAtPlayer;
		public float					cooldownShotAtPlayer;
		public bool						useBombAtPlayer;
		public float					cooldownBombAtPlayer;
		public int						bombDamage;
		public bool						useShotInTheAir;
		public float					cooldownShotInTheAir;
		public bool						useRacerBehaviour;
		// Path info
		public bool						canDoCrossCountry;
		public float					crossCountryChance;
		public int						lastCrossCountryPointId;
		
		public void UpdateIntimidateArea(bool ItIsBeingIntimidated = false)
		{
		}
	}
	
	public class EscortVehicleInfo: SpecialTrafficVehicleInfo
	{
		public Action 		OnDefeated;
		public Action 		OnReachTarget;
		
		public float		nearPlayerRadius;
		public float 		reachTargetRadius;
		public Vector3		escortTargetPos;
	}

	public class EscortAttackerVehicleInfo: SpecialTrafficVehicleInfo
	{
		public Action 		OnDefeated;
		
		public int			escortToAttackId;
		public float		hitEscortStopTime;
		public int			hitEscortDamage;
		public float		attackEscortRadius;

		public bool			inAttackRadius = false;
	}
	
	/// <summary>
	/// These are structs, so copying an element copies its value. Changes must be written through
	/// the array element itself.
	/// </summary>
	public struct TrafficTileInfo
	{
		public TrafficRoadType			roadType;
		public byte						numberOfPaths;
		public short					pathId1;
		public short					pathId2;
		public Transform				transform;
		public Bounds					bounds;
		public byte						mapX;
		public byte						mapZ;
		public byte						mapSizeX;
		public byte						mapSizeZ;
		public byte						blockedExits;
		public short					trafficLightId;
		public byte						nearSpecialPaths;
	}
	
	public struct TrafficPathInfo
	{
		public	short					trafficTileId;
		public	byte					numberOfLanes;
		public	float					distanceBetweenLanes;
		public	byte					pathPriority;
		public	short					firstPointId;
		public	byte	 				numberOfPoints;
		public	short 					megaPathId;
		public	short					previousPathId;
		public	short					nextPathId;
		public	bool					isBlocked;
		public	bool					hasBlockObject;
		public	bool					invalidForRandomBlock;
	}
	
	public struct TrafficSpecialPathInfo
	{
		public	short					startTrafficTileId;
		public	short					endTrafficTileId;
		public	float					detectionDistance;
		public	byte					numberOfLanes;
		public	float					distanceBetweenLanes;
		public	short					firstPointId;
		public	byte	 				numberOfPoints;
		public	bool					isBlocked;
		public	byte					usedCounter;
	}
	
	public struct TrafficMegaPathInfo
	{
		public	byte					numberOfTiles;
		public	float					averageDistance;
		public	byte					numberOfCars;
	}
	
	public struct TrafficPointInfo
	{
		public NodeType			pointType;
		public Vector3			position;
		public Vector3			forward;
		public short			pathId;
		public bool				isLinked;
		/// <summary>
		/// Index into m_trafficPointGlobalArray of the point this one links to. Junction detection
		/// reads that point's pathId.
		/// </summary>
		public short			linkPointId;
		public float			linkPointDistance;
		public float			nextPointDistance;
		public short			trafficLightId;
		public bool				blockedByTrafficLight;
		public bool				isBlocked;
	}
	
	public struct TrafficSpecialPointInfo
	{
		public NodeType			pointType;
		public Vector3			position;
		public Vector3			forward;
		public short			pathId;
		public float			nextPointDistance;
		public bool				isBlocked;
	}

	public struct TrafficLinkPointInfo
	{
		public short			pointId;
		public bool				isLinked;
	}
	
	public struct TrafficLightInfo
	{
		public short			trafficTileId;
		public byte				stateIndex;
		public float			stateTimer;
		public bool				isActive;
	}

	// Collision between vehicles -------------------
	void CheckCollisionBetweenVehicles(int i, int j)
	{
		// Squared radius, so it can be compared with the squared distance without a square root.
		const float detectionRadSqrMag = m_vehicleBroadDistance*m_vehicleBroadDistance;
		float frontSpeed;
		
		// Height is zeroed so only horizontal distance and bearings count.
		Vector3 posXZ_1 = m_trafficVehicleArray[i].position; posXZ_1.y = 0.0f;
		Vector3 posXZ_2 = m_trafficVehicleArray[j].position; posXZ_2.y = 0.0f;
		float distToVehSqrMag = Vector3.SqrMagnitude(posXZ_1 - posXZ_2);
		if(distToVehSqrMag > detectionRadSqrMag)
		{
			return;
		}
		
		// A mixed pair of Normal and non-Normal skips the same-lane filter below, so a special
		// vehicle in another lane can still be seen ahead.
		bool isVehicleNormal_1 = m_trafficVehicleArray[i].type == VehicleType.Normal;
		bool isVehicleNormal_2 = m_trafficVehicleArray[j].type == VehicleType.Normal;
		
		if(!isVehicleNormal_1 && !isVehicleNormal_2)
		{
			// Nobody can hurt nobody
			return;
		}
		
		if(isVehicleNormal_1 && isVehicleNormal_2)
		{
			// In different tiles there is no lane filter here. In the same tile, both must share
			// the lane and either the path or, inside a junction, the target point.
			bool sameTrafficTile = m_trafficVehicleArray[i].trafficTileId == m_trafficVehicleArray[j].trafficTileId;
			if(sameTrafficTile)
			{
				if(m_trafficVehicleArray[i].inAJunction)
				{
					if(m_trafficVehicleArray[i].targetPointId != m_trafficVehicleArray[j].targetPointId ||
					   m_trafficVehicleArray[i].laneIndex != m_trafficVehicleArray[j].laneIndex)
					{
						return;
					}
				}
				else
				{
					if(m_trafficVehicleArray[i].pathId != m_trafficVehicleArray[j].pathId ||
					   m_trafficVehicleArray[i].laneIndex != m_trafficVehicleArray[j].laneIndex)
					{
						return;
					}
				}
			}
		}
		
		// Relative bearing: an angle between the heading of the vehicle in question and the bearing to another vehicle
		Vector3 iToJ = posXZ_2 - posXZ_1;
		// Bearing from i to j in the same convention as angleYDegrees. The bearing from j to i is
		// this plus 180.
		float iToJYAngle = Mathf.Atan2(iToJ.x, iToJ.z) * Mathf.Rad2Deg;
		
		// Cosine of the heading difference: same heading gives 1, 60° gives 0.5, and opposite
		// headings give -1, which the clamp below turns into 0. With 60° and j at 10, frontSpeed
		// is 5.
		float deltaAngleY = Mathf.Abs(Mathf.DeltaAngle(m_trafficVehicleArray[i].angleYDegrees, m_trafficVehicleArray[j].angleYDegrees));
		float forwardsDataVel = Mathf.Cos(deltaAngleY * Mathf.Deg2Rad);
		
		// Set vehicle_1 front vehicle
		if(m_trafficVehicleArray[i].isBlocked == false && m_trafficVehicleArray[i].wasCrashed == false && isVehicleNormal_1)
		{
			// j is ahead when its bearing lies within m_vehicleVisionAngle of i's heading. For
			// example, heading 0, bearing 20 and a vision angle of 30 counts as ahead.
			float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(m_trafficVehicleArray[i].angleYDegrees, iToJYAngle));
			if(deltaAngle <= m_vehicleVisionAngle)
			{
				// If i is in a junction and j is not, j only counts when it is on the path that
				// i's target point links to, in the same lane. Returning here also skips the
				// vehicle_2 check below.
				if(isVehicleNormal_2 && m_trafficVehicleArray[i].inAJunction && !m_trafficVehicleArray[j].inAJunction)
				{
					int vehicleLinkPointId = m_trafficPointGlobalArray[m_trafficVehicleArray[i].targetPointId].linkPointId;
					if(m_trafficPointGlobalArray[vehicleLinkPointId].pathId != m_trafficVehicleArray[j].pathId ||
					   m_trafficVehicleArray[i].laneIndex != m_trafficVehicleArray[j].laneIndex)
					{
						return;
					}		
				}

				if(isVehicleNormal_2)
				{
					frontSpeed = forwardsDataVel * m_trafficVehicleArray[j].currentSpeed;
					if(frontSpeed < 0.0f)
					{
						frontSpeed= 0.0f;
					}
				}
				else
				{
					// A non-Normal vehicle ahead is treated as stopped.
					frontSpeed = 0.0f;
				}
				// Keeps the slowest vehicle ahead; the first one found is taken when nothing is
				// recorded yet.
				if(m_trafficVehicleArray[i].frontVehicleId < 0 || frontSpeed < m_trafficVehicleArray[i].frontVehicleSpeed)
				{									
					// Vehicle indices are stored as short, so they must fit in its range.
					m_trafficVehicleArray[i].frontVehicleId = (short)j;
					m_trafficVehicleArray[i].frontVehicleSpeed = frontSpeed;
				}
			}
		}
		
		// Set vehicle_2 front vehicle
		if(m_trafficVehicleArray[j].isBlocked == false && m_trafficVehicleArray[j].wasCrashed == false && isVehicleNormal_2)
		{
			// Same test in the other direction: the bearing from j to i is iToJYAngle plus 180.
			float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(m_trafficVehicleArray[j].angleYDegrees, iToJYAngle+180.0f));
			if(deltaAngle <= m_vehicleVisionAngle)
			{
				
				if(isVehicleNormal_1 && m_trafficVehicleArray[j].inAJunction && !m_trafficVehicleArray[i].inAJunction)
				{
					int vehicleLinkPointId = m_trafficPointGlobalArray[m_trafficVehicleArray[j].targetPointId].linkPointId;
					if(m_trafficPointGlobalArray[vehicleLinkPointId].pathId != m_trafficVehicleArray[i].pathId ||
					   m_trafficVehicleArray[j].laneIndex != m_trafficVehicleArray[i].laneIndex)
					{
						return;
					}		
				}

				if(isVehicleNormal_1)
				{
					frontSpeed = forwardsDataVel * m_trafficVehicleArray[i].currentSpeed;
					if(frontSpeed < 0.0f)
					{
						frontSpeed= 0.0f;
					}
				}
				else
				{
					frontSpeed = 0.0f;
				}
				if(m_trafficVehicleArray[j].frontVehicleId < 0 || frontSpeed < m_trafficVehicleArray[j].frontVehicleSpeed)
				{		
					m_trafficVehicleArray[j].frontVehicleId = (short)i;
					m_trafficVehicleArray[j].frontVehicleSpeed = frontSpeed;
				}
			}
		}
	}

	// Vehicle - player collisions ------------------
	void CheckCollisionsAgainstPlayer()
	{
		// Does nothing until the player data has been marked valid.
		if(m_playerInfoIsValid == false)
		{
			return;
		}
		
		Vector3 playerPos = m_playerTransform.position;
		playerPos.y = 0.0f;
		
		Vector3 playerForward = m_playerTransform.forward;
		
		// This is necessary because the steer can happen without moving the car...
		if(m_playerCarSpeed > 0.0f)
		{
			// Scales the velocity by 1/m_playerCarSpeed, so the heading follows the direction of
			// travel instead of the car's facing.
			playerForward = m_playerCarController.CurrentVelocity / m_playerCarSpeed;
		}
		
		float playerAngleYDegrees = Mathf.Atan2(playerForward.x, playerForward.z) * Mathf.Rad2Deg;
		
		int tileX; int tileZ;
		float relX; float relZ;
		GetTileInfoAtPosition (playerPos, out tileX, out tileZ, out relX, out relZ);
		
		// This picks the 2x2 block of tiles closest to the player. In tile 5 with relX 0.3,
		// columns 4 and 5 are checked; with relX 0.7, columns 5 and 6.
		if (relX < 0.5f) { tileX--; }
		if (relZ < 0.5f) { tileZ--; }
		
		// Each of the four tiles is checked against the grid bounds. At tile 0 with relX under
		// 0.5, tileX becomes -1 and only column 0 is scanned.
		if (tileX >= 0 && tileZ >= 0) 
		{
			int j;
			int numCars = m_trafficNumCarsInTile [tileX, tileZ];
			for (int i = 0; i < numCars; i++) 
			{
				j = m_trafficCarsInTile [tileX, tileZ, i];
				// Only Normal and EscortMe vehicles react to the player.
				if(m_trafficVehicleArray[j].type == VehicleType.Normal || m_trafficVehicleArray[j].type == VehicleType.EscortMe)
				{
					CheckCollisionWithPlayer(j, playerPos, m_playerCarSpeed, playerAngleYDegrees);
				}
			}
		}
		
		int iTileX = tileX + 1;
		if (iTileX < m_levelTilesInX && tileZ >= 0) 
		{
			int j;
			int numCars = m_trafficNumCarsInTile [iTileX, tileZ];
			for (int i = 0; i < numCars; i++) 
			{
				j = m_trafficCarsInTile [iTileX, tileZ, i];
				if(m_trafficVehicleArray[j].type == VehicleType.Normal || m_trafficVehicleArray[j].type == VehicleType.EscortMe)
				{
					CheckCollisionWithPlayer(j, playerPos, m_playerCarSpeed, playerAngleYDegrees);
				}
			}
		}
		
		int iTileZ = tileZ + 1;
		if (tileX >= 0 && iTileZ < m_levelTilesInZ) 
		{
			int j;
			int numCars = m_trafficNumCarsInTile [tileX, iTileZ];
			for (int i = 0; i < numCars; i++) 
			{
				j = m_trafficCarsInTile [tileX, iTileZ, i];
				if(m_trafficVehicleArray[j].type == VehicleType.Normal || m_trafficVehicleArray[j].type == VehicleType.EscortMe)
				{
					CheckCollisionWithPlayer(j, playerPos, m_playerCarSpeed, playerAngleYDegrees);
				}
			}
		}
		
		if (iTileX < m_levelTilesInX && iTileZ < m_levelTilesInZ) 
		{
			int j;
			int numCars = m_trafficNumCarsInTile [iTileX, iTileZ];
			for (int i = 0; i < numCars; i++) 
			{
				j = m_trafficCarsInTile [iTileX, iTileZ, i];
				if(m_trafficVehicleArray[j].type == VehicleType.Normal || m_trafficVehicleArray[j].type == VehicleType.EscortMe)
				{
					CheckCollisionWithPlayer(j, playerPos, m_playerCarSpeed, playerAngleYDegrees);
				}
			}
		}
	}
	
	/// <summary>
	/// Records the player as the vehicle ahead of vehicle i when it is within
	/// m_playerDetectionDistance and inside m_visionAngleToSeePlayer of i's heading.
	/// </summary>
	void CheckCollisionWithPlayer(int i, Vector3 playerPos, float playerSpeed, float playerAngleYDegrees)
	{
		// Squared detection radius, compared with the squared horizontal distance.
		const float iPlayerRadSqrMag = m_playerDetectionDistance * m_playerDetectionDistance;
		
		Vector3 iPos = m_trafficVehicleArray[i].position;
		iPos.y = 0.0f;
		
		Vector3 iToPlayer = playerPos - iPos;
		
		if(iToPlayer.sqrMagnitude > iPlayerRadSqrMag)
		{
			return;
		}
		
		float iToPlayerYAngle = Mathf.Atan2(iToPlayer.x, iToPlayer.z) * Mathf.Rad2Deg;
		
		if(m_trafficVehicleArray[i].isBlocked == false && m_trafficVehicleArray[i].wasCrashed == false)
		{
			float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(m_trafficVehicleArray[i].angleYDegrees, iToPlayerYAngle));
			
			if(deltaAngle <= m_visionAngleToSeePlayer)
			{
				float fDataVel = 0.0f;
				
				// The player counts as stopped, so it replaces any recorded vehicle moving faster
				// than 0. A record that is already at 0 is kept.
				if(m_trafficVehicleArray[i].frontVehicleId < 0 || fDataVel < m_trafficVehicleArray[i].frontVehicleSpeed)
				{	
					m_trafficVehicleArray[i].frontVehicleId = m_playerCarFakeId;
					m_trafficVehicleArray[i].frontVehicleSpeed = fDataVel;
				}
			}
		}
	}
}
