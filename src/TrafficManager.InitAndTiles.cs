/*
 * Builds, queries and draws the traffic network that this singleton keeps in flat, preallocated
 * arrays whose counters act as their live sizes. Level tiles call RegisterTrafficTile one by one;
 * it copies each path's nodes into world space and pairs road-link nodes by distance as soon as
 * they arrive. Once every tile is in, StartTrafficSystemInit places tiles on a grid, chains
 * straight tiles into mega paths and reads spawn borders and block zones from the mission handler.
 * EndTrafficSystemInit then finishes links, hands the tiles to pathfinding, spawns vehicles and
 * marks the system active, after which registration is ignored. The vehicle functions apply crash
 * damage and route defeat to per-type callbacks, and the gizmo method shows vehicle states,
 * blocked exits, routes and special paths in the editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
	//--------------------------------------------------------------------------------------------
	// Dibuixa els gizmos per poder treballar

	//----------------------------------------------------------------------------
	private void OnDrawGizmosSelected()
	{
		// Small lift added to both ends of target lines so they draw just above the road surface.
		Vector3 traffPos = new Vector3( 0.0f, 0.2f, 0.0f);
		
		//........................................................................
		TrafficVehicleInfo vehicleInfo;
		for ( int i = 0; i < m_trafficVehicleCounter; ++i) {
			// Only vehicles without a model get a body gizmo. The colour tests run in priority
			// order, so a crashed suspect still shows red because its type is checked before
			// wasCrashed, and an inactive crashed car shows black.
			vehicleInfo = m_trafficVehicleArray[i];
			
			//....................
			if ( !vehicleInfo.hasModel) {
				//....................
				if ( vehicleInfo.type == VehicleType.Suspect || vehicleInfo.type == VehicleType.AttackEscort) {
					// el transformo en un sospitos ?
					Gizmos.color = Color.red;
				}
				else if ( vehicleInfo.type == VehicleType.EscortMe) {
					// el transformo en un convidat ?
					Gizmos.color = Color.blue;
				}
				else if ( !vehicleInfo.isActive) {
					// el transformo en un cotxe de color negre ?
					Gizmos.color = Color.black;
				}
				else if ( vehicleInfo.wasCrashed) {
					// Halfway blend of black and blue marks active vehicles that have crashed.
					Gizmos.color = Color.Lerp( Color.black, Color.blue, 0.5f);
				}
				else if ( vehicleInfo.isBlocked) {
					// el transformo en un cotxe de color blanc ?
					Gizmos.color = Color.white;
				}
				else if ( vehicleInfo.waitForTrafficLight){
					// el transformo en un cotxe de color groc ?
					Gizmos.color = Color.yellow;
				}
				//....................
				else if ( vehicleInfo.frontVehicleId == m_playerCarFakeId) {
					// el transformo en un cotxe de color gris clar ?
					Gizmos.color = Color.gray;
				}
				else if ( vehicleInfo.frontVehicleId != -1) {
					// frontVehicleId indexes the same vehicle array. The car is magenta when the
					// car ahead is not VehicleWithModel, and cyan when it is.
					if ( m_trafficVehicleArray[vehicleInfo.frontVehicleId].type != VehicleType.VehicleWithModel) {
						Gizmos.color = Color.magenta;
					}
					else {
						Gizmos.color = Color.cyan;
					}
				}
				else {
					// el transformo en un cotxe de color verd ?
					Gizmos.color = Color.green;
				}
				// ReferenceEquals bypasses Unity's overloaded null test, so only a mesh that was
				// never assigned falls back to a 3-unit cube.
				if ( object.ReferenceEquals( m_vehicleGizmoMesh, null)) {
					Gizmos.DrawCube( vehicleInfo.position, Vector3.one * 3.0f);
				} else {
					// Only yaw is applied; pitch and roll of the vehicle are not shown.
					Quaternion rotation = Quaternion.Euler( 0.0f, vehicleInfo.angleYDegrees, 0.0f);
					Gizmos.DrawMesh( m_vehicleGizmoMesh, vehicleInfo.position, rotation, m_vehicleGizmoScale);
				}
			}
						
			//....................
			// el vector rectilini de direccio
			if ( m_showTargetGizmo && vehicleInfo.isActive) {
				// White line from the vehicle to its current target position, drawn only for
				// active vehicles when the target gizmo is enabled.
				Gizmos.color = Color.white;
				Gizmos.DrawLine( vehicleInfo.position + traffPos, vehicleInfo.targetPos + traffPos);
			}
			
		}
		
		///////////////////
		if ( m_showBlockZoneGizmo) {
			// Blocked straight paths get a wide flat cube; junction points get the smaller marker.
			Vector3 blockCubeDimensions 	= new Vector3( 4.0f, 0.6f, 4.0f);
			Vector3 blockSphereDimensions 	= new Vector3( 1.5f, 0.4f, 1.5f);
			Vector3 gizmoPos;
			
			// The alpha values leave the road visible through the markers.
			Color pathColor = new Color( 1.0f, 0.1f, 0.1f, 0.6f);
			Color gateColor = new Color( 1.0f, 1.0f, 0.1f, 0.8f);
			Color crossColor = new Color( 1.0f, 0.1f, 0.1f, 0.7f);
			Color intersecColor = new Color( 0.1f, 1.0f, 0.1f, 0.6f);
			
			// Junction tiles draw every point of their first path, red if blocked and green if
			// free, but only once at least one exit is blocked. Other tiles mark each blocked path
			// with a cube at its first point.
			for ( int i = 0; i < m_trafficTileCounter; ++i) {
				if ( IsJunctionType( m_trafficTileArray[i].roadType)) {
					if ( m_trafficTileArray[i].blockedExits > 0) {
						int pathId = m_trafficTileArray[i].pathId1;
						for ( int j = 0; j < m_trafficPathArray[pathId].numberOfPoints; ++j) {
							int pointId = m_trafficPathArray[pathId].firstPointId + j;
							gizmoPos = m_trafficPointGlobalArray[pointId].position;
							if ( m_trafficPointGlobalArray[pointId].isBlocked) {
								Gizmos.color = pathColor;
							} else {
								Gizmos.color = intersecColor;
							}
							Gizmos.DrawCube( gizmoPos, blockSphereDimensions);
						}
					}
				} else {
					// pathId2 is set only for tiles registered with two or more paths.
					bool path1blocked = m_trafficPathArray[ m_trafficTileArray[i].pathId1].isBlocked;
					bool path2blocked = m_trafficPathArray[ m_trafficTileArray[i].pathId2].isBlocked;
					// Yellow means one of the two paths is blocked, red means both are.
					if ( path1blocked || path2blocked) {
						if ( path1blocked && path2blocked) {
							Gizmos.color = crossColor;
						} else {
							Gizmos.color = gateColor;
						}
						if ( path1blocked) {
							
							int pathId = m_trafficTileArray[i].pathId1;
							int pointId = m_trafficPathArray[pathId].firstPointId;
							// Cube placed 3 units ahead of the first point along its forward, so
							// it sits inside the path entrance.
							gizmoPos = m_trafficPointGlobalArray[pointId].position + 3.0f*m_trafficPointGlobalArray[pointId].forward;
							Gizmos.DrawCube( gizmoPos, blockCubeDimensions);
						}
						if ( path2blocked) {
							int pathId = m_trafficTileArray[i].pathId2;
							int pointId = m_trafficPathArray[pathId].firstPointId;
							gizmoPos = m_trafficPointGlobalArray[pointId].position + 3.0f*m_trafficPointGlobalArray[pointId].forward;
							Gizmos.DrawCube( gizmoPos, blockCubeDimensions);

						}
					}
				}
			}
		}

		///////////////////
		if ( m_showPathfindGizmo) {
			// Each stored route is drawn; invalid routes and routes with fewer than two tiles are
			// skipped.
			foreach( KeyValuePair<int,PathfindResult> item in m_pathfindResultDictionary) {
				PathfindResult result = item.Value;
				if ( result.isValid == false) {
					continue;
				}
				int numberOfTiles = result.tileIdList.Count;
				if ( numberOfTiles < 2) {
					continue;
				}
				Gizmos.color = new Color( 1.0f, 0.2f, 0.2f, 1.0f);
				Vector3	origin = Vector3.zero;
				
				// Draws segments between tile bound centres at height 0.2. For tiles A, B and C it
				// draws A to B and B to C, then a 2-unit cube at C.
				for ( int j = 0; j < numberOfTiles; ++j) {
					int tileId = result.tileIdList[j];
					if ( j == 0) {
						origin = m_trafficTileArray[tileId].bounds.center;
						origin.y = 0.2f;
					} else {
						Vector3	destiny = m_trafficTileArray[tileId].bounds.center;
						destiny.y = 0.2f;
						Gizmos.DrawLine( origin, destiny);
						//.................................
						if ( j == numberOfTiles - 1) {
							Gizmos.DrawCube( destiny, Vector3.one * 2.0f);
						}
						origin = destiny;
					}
				}

			} // foreach
		}
		
		///////////////////
		if ( m_showSpecialPathGizmo) {
			//........................................................................
			for ( int i = 0; i < m_trafficSpecialPathCounter; ++i) {
				// Special paths use their own point array, indexed by firstPointId plus offset.
				int firstPointId 	= m_trafficSpecialPathArray[i].firstPointId;
				int numberOfPoints 	= m_trafficSpecialPathArray[i].numberOfPoints;
				Color pathColor;
				// Blocked is red, used (usedCounter above zero) is cyan, free is green, each
				// blended halfway to white.
				if ( m_trafficSpecialPathArray[i].isBlocked) {
					pathColor = Color.Lerp( Color.red, Color.white, 0.5f);
				} else if ( m_trafficSpecialPathArray[i].usedCounter > 0) {
					pathColor = Color.Lerp( Color.cyan, Color.white, 0.5f);
				} else {
					pathColor = Color.Lerp( Color.green, Color.white, 0.5f);
				}
				
				// dibuixo les linies que formen el path
				Vector3 prevPos = Vector3.zero;
				// Each segment runs from the previous point to this one, with both ends flattened
				// to y 0.2.
				for ( int j = 0; j < numberOfPoints; ++j) {
					Vector3 pos = m_trafficSpecialPointArray[firstPointId + j].position;
					if ( j == 0) {
						prevPos = pos;
						
						// marco el punt d'inici amb una esfera
						Gizmos.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f);
						// The detection sphere is drawn around the first point at its real height,
						// before its y is flattened.
						Gizmos.DrawWireSphere( prevPos, m_trafficSpecialPathArray[i].detectionDistance);
						
						prevPos.y = 0.2f;
					} else {
						pos.y = 0.2f;
						Gizmos.color = pathColor;
						Gizmos.DrawLine( prevPos, pos);
						Gizmos.color = Color.white;

						// els vectors de la forward
						Vector3 forward = m_trafficSpecialPointArray[firstPointId+j].forward;
						Gizmos.DrawRay( pos, forward);
						// (z, y, -x) turns forward 90 degrees about Y: forward (0,0,1) gives right
						// (1,0,0). The two rays form a 4-unit crossbar at each point after the
						// first.
						Vector3 right = new Vector3( forward.z, forward.y, -forward.x);
						Gizmos.DrawRay( pos, 2.0f*right);
						Gizmos.DrawRay( pos, -2.0f*right);

						// A 0.9-unit cube marks the final point of the path.
						if ( j == numberOfPoints - 1) {
							Gizmos.color = Color.white;
							Gizmos.DrawCube( pos, Vector3.one * 0.9f);
						}
						
						prevPos = pos;
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	private void ResetLevelBounds()
	{
		// Bounds start empty at the origin. Encapsulate grows them from there, so the origin
		// always lies inside the level bounds.
		m_levelBounds.center = Vector3.zero;
		m_levelBounds.size = Vector3.zero;
	}
	
	//--------------------------------------------------------------------------------------------
	private void ResetTrafficSystem()
	{
		// Called when the first tile registers, so each new level starts with fresh bounds.
		ResetLevelBounds();
	}

	//--------------------------------------------------------------------------------------------
	public void StartTrafficSystemInit( MissionHandler handlerPrefab = null)
	{
		// Must run after all RegisterTrafficTile calls, because InitTilesInfo reads the level
		// bounds and tile bounds gathered there.
		m_trafficPrefabIndex = 0;
		m_validEscortId = -1;
		ResetGoalTargetInfo();
		InitTilesInfo();
		InitMegaPathInfo();
		CreateJunctionTrafficLights();
		// Without an explicit handler, the scene's MissionHandler instance supplies borders and
		// block zones.
		if ( handlerPrefab == null) {
			handlerPrefab = MissionHandler.Instance;
		}
		// Corner fields receive the spawning area from the handler.
		handlerPrefab.GetTrafficSpawningBorders( out m_areaBLCorner, out m_areaURCorner );
		if ( handlerPrefab.m_blockTrafficAreaCorners != null) {
			foreach( Bounds blockBounds in handlerPrefab.m_blockTrafficAreaCorners) {
				// Block bounds are in the handler's local space. Only their min and max corners
				// are transformed, and AddBlockZone receives just those two points.
				Vector3 blockMin = handlerPrefab.transform.TransformPoint( blockBounds.min);
				Vector3 blockMax = handlerPrefab.transform.TransformPoint( blockBounds.max);
				AddBlockZone( blockMin, blockMax);
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------
	public void EndTrafficSystemInit()
	{
		// Order matters: blocked zones are applied before tile links are built, and pathfinding
		// gets the tile array before the target tile and vehicles that depend on it.
		CheckTilesInBlockedZones();
		InitTilesLinkInfo();
		// The tile counter is passed with the array so pathfinding reads only the live entries.
		PathFindManager.Instance.SetPathfindInfo( m_pathfindTileArray, m_trafficTileCounter);
		m_pathfindTargetTileId = GetPathfindTargetTileId();
		CreateRoadVehicles();
		CheckLevelProblems();
		
		ParseSpecialPaths();
		
		// Set last; from here on RegisterTrafficTile returns at once.
		m_trafficSystemIsActive = true;
	}
	
	//--------------------------------------------------------------------------------------------
	private void EndTrafficSystem()
	{
		// Only counters are reset; array slots keep old data until the next registration
		// overwrites them.
		m_trafficSystemIsActive = false;
		m_trafficTileCounter 		= 0;
		m_trafficPathCounter 		= 0;
		m_trafficMegaPathCounter	= 0;
		m_trafficPointCounter 		= 0;
		m_linkPointArrayCounter 	= 0;
		m_trafficLightCounter 		= 0;
		m_trafficVehicleCounter 	= 0;
		m_blockZoneCounter 			= 0;
	}
	
	//--------------------------------------------------------------------------------------------
	#region Traffic vehicle functions

	//----------------------------------------------------------------------------
	public int GetNumberOfVehicles() { return m_trafficVehicleCounter; }
	
	//----------------------------------------------------------------------------
	public TrafficVehicleInfo GetVehicleInfo(int vehicleID)
	{
		// Indexes the array directly, with no check against the vehicle counter.
		return m_trafficVehicleArray[vehicleID];
	}
	
	//----------------------------------------------------------------------------
	public float GetVehicleSpeed( int vehicleID)
	{
		return m_trafficVehicleArray[vehicleID].currentSpeed;
	}
	
	//----------------------------------------------------------------------------
	public bool CanVehicleBeIntimidated( int vehicleID)
	{
		// Only suspects can need intimidation; every other type returns false.
		if ( m_trafficVehicleArray[vehicleID].type == VehicleType.Suspect) {
			SuspectVehicleInfo suspectCarInfo = m_trafficVehicleArray[vehicleID] as SuspectVehicleInfo;
			return suspectCarInfo.mustBeIntimidated;
		}
		return false;
	}
	
	//----------------------------------------------------------------------------
	public bool CrashVehicle( int vehicleID, int baseDamage, Vector3 otherVelocity)
	{
		TrafficVehicleInfo vehicleInfo = m_trafficVehicleArray[vehicleID];
		
		DriveMissionConfig missionConfig = GameManager.Instance.GetCurrentMissionConfig();
		////////////////////////////
		// calculo el dany
		int damage = HealthController.GetDamageReceived( baseDamage,  vehicleInfo.currentSpeed * vehicleInfo.forward, otherVelocity);
		// Clamped so health ends at zero, never below: with health 30 and damage 50, damage
		// becomes 30 and health 0.
		if ( damage > vehicleInfo.vehicleHealth) {
			damage = vehicleInfo.vehicleHealth;
		}
		vehicleInfo.vehicleHealth -= damage;
		
		////////////////////////////
		if ( vehicleInfo.type == VehicleType.Suspect) {
			SuspectVehicleInfo suspectCarInfo = vehicleInfo as SuspectVehicleInfo;
			if ( !suspectCarInfo.mustBeIntimidated) {
				// Suspects get damage credited to player stats, with the clamped amount, unless
				// they must be intimidated.
				PlayerStatsManager.Instance.OnDamageInflicted( damage);
			}
			// For the mission whose config has district index 0 and mission index 26, a suspect's
			// health is floored at 1, so it is never defeated here.
			if ( missionConfig.m_districtIndex == 0 && missionConfig.m_missionIndex == 26) {
				if ( vehicleInfo.vehicleHealth <= 0) {
					vehicleInfo.vehicleHealth = 1;
				}
			}
			suspectCarInfo.UpdateHealthBar();
			// A surviving suspect starts the RunAfterHit behaviour. At zero health, an
			// intimidation target without delayedEnding fails the mission, and the defeat step
			// below still runs.
			if ( suspectCarInfo.vehicleHealth > 0) {
				StartSpecialBehaviour( SpecialBehaviour.RunAfterHit, suspectCarInfo);
			}
			else if ( suspectCarInfo.mustBeIntimidated && !suspectCarInfo.delayedEnding) {
				MissionHandler.Instance.FinishStatus = EFinishStatus.eLoseByIntimidate;
                MissionHandler.Instance.MissionFailed();
			}
		}
		else if ( vehicleInfo.type == VehicleType.EscortMe) {
			EscortVehicleInfo escortCarInfo = vehicleInfo as EscortVehicleInfo;
			escortCarInfo.UpdateHealthBar();
			
			// Losing the escorted car fails the mission at once unless delayedEnding is set.
			if ( escortCarInfo.vehicleHealth <= 0 && !escortCarInfo.delayedEnding) {
				MissionHandler.Instance.FinishStatus = EFinishStatus.eLoseByEscort;
                MissionHandler.Instance.MissionFailed();
			}
		}
		else if ( vehicleInfo.type == VehicleType.AttackEscort) {
			EscortAttackerVehicleInfo attackerCarInfo = vehicleInfo as EscortAttackerVehicleInfo;
			
			// Every hit on an escort attacker counts as inflicted damage, whatever its health.
			PlayerStatsManager.Instance.OnDamageInflicted( damage);
			
			attackerCarInfo.UpdateHealthBar();
		}
		
		////////////////////////////
		if ( vehicleInfo.vehicleHealth <= 0) {
			// Any vehicle type at zero health is defeated here, after its type-specific handling.
			VehicleDefeated( vehicleID);
		}

		// Reports wasCrashed, which becomes true after a defeat and may already be true from an
		// earlier one.
		return vehicleInfo.wasCrashed;
		
	}
	
	//----------------------------------------------------------------------------
	public void VehicleDefeated( int vehicleID, bool specialEnding = false)
	{
		TrafficVehicleInfo vehicleInfo = m_trafficVehicleArray[vehicleID];
		// The vehicle is forced dead and stopped, even when defeat comes from outside
		// CrashVehicle.
		vehicleInfo.vehicleHealth	= 0;
		vehicleInfo.wasCrashed		= true;
		vehicleInfo.currentSpeed	= 0.0f;
		// A non-negative pathfindId means the vehicle holds a route, which is released.
		if ( vehicleInfo.pathfindId >= 0) {
			ClearVehiclePathfind( vehicleID);
		}
		
		////////////////////////////
		SpecialTrafficVehicleInfo specialCarInfo = vehicleInfo as SpecialTrafficVehicleInfo;
		// The decal is destroyed and cleared, so a second defeat does not destroy it again.
		if ( specialCarInfo != null) {
			if ( specialCarInfo.indicatorDecalInstance != null) {
				GameObject.Destroy( specialCarInfo.indicatorDecalInstance);
				specialCarInfo.indicatorDecalInstance = null;
			}
		}
		
		////////////////////////////
		if ( vehicleInfo.type == VehicleType.Suspect) {
			SuspectVehicleInfo suspectCarInfo = vehicleInfo as SuspectVehicleInfo;

			// Each callback runs at most once: it is cleared afterwards even when delayedEnding
			// skipped the call, so repeat defeats stay silent.
			if ( suspectCarInfo != null && suspectCarInfo.OnDefeated != null) {
				if ( !suspectCarInfo.delayedEnding) {
					suspectCarInfo.OnDefeated( specialEnding, vehicleID);
				}
				suspectCarInfo.OnDefeated = null;
			}
		}
		else if ( vehicleInfo.type == VehicleType.EscortMe) {
			EscortVehicleInfo escortCarInfo = vehicleInfo as EscortVehicleInfo;

			if ( escortCarInfo != null && escortCarInfo.OnDefeated != null) {
				if ( !escortCarInfo.delayedEnding) {
					escortCarInfo.OnDefeated();
				}
				escortCarInfo.OnDefeated = null;
			}
		}
		else if ( vehicleInfo.type == VehicleType.AttackEscort) {
			EscortAttackerVehicleInfo attackerCarInfo = vehicleInfo as EscortAttackerVehicleInfo;

			if ( attackerCarInfo != null && attackerCarInfo.OnDefeated != null) {
				if ( !attackerCarInfo.delayedEnding) {
					attackerCarInfo.OnDefeated();
				}
				attackerCarInfo.OnDefeated = null;
			}
		}
	}
	
	//----------------------------------------------------------------------------
	public bool IsVehicleCrashed( int vehicleID)
	{
		return m_trafficVehicleArray[vehicleID].wasCrashed;
	}
	
	//----------------------------------------------------------------------------
	public Vector3 getVehiclePosition(int vehicleID)
	{
		return m_trafficVehicleArray[vehicleID].position;
	}

	#endregion // Traffic vehicle functions

	//--------------------------------------------------------------------------------------------
	public void RegisterTrafficTile( TrafficRoadType roadType, Transform tileTransform, TrafficPathCustom[] trafficPathArray)
	{
		// Tiles are accepted only before EndTrafficSystemInit marks the system active.
		if ( m_trafficSystemIsActive) {
			return;
		}
		if ( trafficPathArray == null) {
			return;
		}
		
		//.....................
		// comprovo que tots els camins tinguin nodes
		int numberOfPaths = trafficPathArray.Length;
		// The whole tile is rejected if any path lacks nodes, before any counter advances.
		bool hasPathWithoutNodes = false;
		for ( int i = 0; i < numberOfPaths; ++i) {
			if ( trafficPathArray[i].m_pathNodes == null) {
				hasPathWithoutNodes = true;
			}
		}
		if ( hasPathWithoutNodes) {
			return;
		}
		
		//.....................
		if ( m_trafficTileCounter == 0) {
			// The first tile of a level resets the level bounds.
			ResetTrafficSystem();
		}
		// Once the tile array is full, further tiles are dropped without notice.
		if ( m_trafficTileCounter >= m_trafficTileArray.Length) {
			return;
		}
		int tileId = m_trafficTileCounter;
		m_trafficTileCounter++;
		m_trafficTileArray[tileId].roadType = roadType;
		// Only the first two path ids are stored on the tile; further paths still get path
		// entries.
		m_trafficTileArray[tileId].numberOfPaths = (byte)numberOfPaths;
		m_trafficTileArray[tileId].trafficLightId = -1;
		m_trafficTileArray[tileId].blockedExits = 0;
		bool isJunction = IsJunctionType( roadType);
		// The parent transform stands for the tile object and supplies its bounds further down.
		if ( tileTransform.parent != null) {
			m_trafficTileArray[tileId].transform = tileTransform.parent;
		}
		
		//.....................
		// registro els camins del tile
		for ( int i = 0; i < numberOfPaths; ++i) {
			// If path slots run out, registration stops mid-tile; the tile keeps its slot but gets
			// no bounds.
			if ( m_trafficPathCounter >= m_trafficPathArray.Length) {
				return;
			}
			int pathId = m_trafficPathCounter;
			m_trafficPathCounter++;
			if ( i == 0) {
				m_trafficTileArray[tileId].pathId1 = (short)pathId;
			} else if ( i == 1) {
				m_trafficTileArray[tileId].pathId2 = (short)pathId;
			}
			m_trafficPathArray[pathId].trafficTileId = (short)tileId;
			m_trafficPathArray[pathId].numberOfLanes = (byte)trafficPathArray[i].m_numberOfLanes;
			m_trafficPathArray[pathId].distanceBetweenLanes = trafficPathArray[i].m_distanceBetweenLanes;
			m_trafficPathArray[pathId].pathPriority = (byte)trafficPathArray[i].m_pathPriority;
			
			int pointId = m_trafficPointCounter;
			int numberOfPoints = trafficPathArray[i].m_pathNodes.Length;
			// Uses >=, so the last point slot is never filled: with 100 slots and 90 used, a
			// 10-point path is refused.
			if ( m_trafficPointCounter + numberOfPoints >= m_trafficPointGlobalArray.Length) {
				return;
			}
			m_trafficPointCounter += numberOfPoints;
			m_trafficPathArray[pathId].firstPointId = (short)pointId;
			m_trafficPathArray[pathId].numberOfPoints = (byte)numberOfPoints;
			m_trafficPathArray[pathId].megaPathId = -1;
			m_trafficPathArray[pathId].previousPathId = -1;
			m_trafficPathArray[pathId].nextPathId = -1;
			m_trafficPathArray[pathId].isBlocked = false;
			
			//.....................
			// registro els punts del cami en coordenades de mon
			for ( int j = 0; j < numberOfPoints; ++j) {
				m_trafficPointGlobalArray[pointId].pointType = trafficPathArray[i].m_pathNodes[j].m_type;
				// Node positions are rotated by the tile rotation and offset by its position; tile
				// scale is not applied.
				Vector3 position = tileTransform.rotation * trafficPathArray[i].m_pathNodes[j].m_position;
				position += tileTransform.position;
				m_trafficPointGlobalArray[pointId].position = position;
				// Forward is rotated the same way and normalised, so later code can treat it as a
				// unit vector.
				m_trafficPointGlobalArray[pointId].forward = tileTransform.rotation * trafficPathArray[i].m_pathNodes[j].m_forward;
				m_trafficPointGlobalArray[pointId].forward.Normalize();
				m_trafficPointGlobalArray[pointId].pathId = (short)pathId;
				// Junction points keep a next distance of 0. On straight paths each point after
				// the first writes the horizontal gap back onto the previous point; (0,0,0) to
				// (3,5,4) stores 5. The last point of a path is never written here.
				if ( isJunction) {
					m_trafficPointGlobalArray[pointId].nextPointDistance = 0.0f;
				} else if ( j > 0) {
					Vector3 toPrevious = m_trafficPointGlobalArray[pointId - 1].position - m_trafficPointGlobalArray[pointId].position;
					toPrevious.y = 0.0f;
					m_trafficPointGlobalArray[pointId - 1].nextPointDistance = toPrevious.magnitude;
				}
				m_trafficPointGlobalArray[pointId].trafficLightId = -1;
				// Road-link nodes try to pair with earlier link nodes right away, so registration
				// order decides which pairs form.
				if ( trafficPathArray[i].m_pathNodes[j].m_isRoadLink) {
					TryToLinkNode( pointId);
				}
				pointId++;
			}
		}
		
		//.....................
		// els limits del tile i del nivell
		if ( tileTransform.parent != null) {
			// Tile bounds come from the parent's Renderer, and the level bounds grow to include
			// them.
			Renderer tileRenderer = tileTransform.parent.GetComponent<Renderer>();
			if ( tileRenderer != null) {
				Bounds tileBounds = tileRenderer.bounds;
				m_trafficTileArray[tileId].bounds = tileBounds;
				m_levelBounds.Encapsulate( tileBounds);
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	private void LogPointsInfo()
	{
		for ( int i = 0; i < m_trafficPointCounter; ++i) {
			int pathId = m_trafficPointGlobalArray[i].pathId;
			NodeType pointType =  m_trafficPointGlobalArray[i].pointType;
			int pointId = i - m_trafficPathArray[pathId].firstPointId;
			float distanceToNextPoint = m_trafficPointGlobalArray[i].nextPointDistance;
			Vector3 position = m_trafficPointGlobalArray[i].position;
			int tileId = m_trafficPathArray[pathId].trafficTileId;
			TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
			
			if ( m_trafficPointGlobalArray[i].isLinked) {
				continue;
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------
	private void CheckLevelProblems()
	{
		for ( int i = 0; i < m_trafficPointCounter; ++i) {
			//.............
			bool isLinked = m_trafficPointGlobalArray[i].isLinked;
			bool isBlocked = m_trafficPointGlobalArray[i].isBlocked;
			NodeType	pointType = m_trafficPointGlobalArray[i].pointType;
			Vector3 	position = m_trafficPointGlobalArray[i].position;
			int 		pathId = m_trafficPointGlobalArray[i].pathId;
			int			tileId = m_trafficPathArray[pathId].trafficTileId;
			TrafficRoadType 	roadType = m_trafficTileArray[tileId].roadType;
			GameObject 	obj = m_trafficTileArray[tileId].transform != null ? m_trafficTileArray[tileId].transform.gameObject : null;
			//.............
			if ( IsJunctionType( roadType)) {
				if ( pointType == NodeType.ExitJunction || pointType == NodeType.EnterJunction) {
					if ( !isLinked) {
					}
				}
			} else {
				if ( pointType == NodeType.ExitStraightPath || pointType == NodeType.EnterStraightPath) {
					if ( !isLinked) {
					}
				}
			}
		}
		
		//.......................
		// Comprovo si he bloquejat totes les sortides d'un cruilla
		for ( int i = 0; i < m_trafficTileCounter; ++i) {
			TrafficRoadType roadType = m_trafficTileArray[i].roadType;
			if ( !IsJunctionType( roadType)) {
				continue;
			}
			// Selects junctions where exactly one exit is still open, such as a four-exit junction
			// with three blocked.
			int totalExits 	= GetJunctionExits( roadType);
			int blockedExits = m_trafficTileArray[i].blockedExits;
			if ( blockedExits != totalExits - 1) {
				continue;
			}
			Vector3 pos = m_trafficTileArray[i].bounds.center;
			GameObject obj = m_trafficTileArray[i].transform != null ? m_trafficTileArray[i].transform.gameObject : null;
		}
	}

	//--------------------------------------------------------------------------------------------
	private void TryToLinkNode( int nodeId)
	{
		///////////////////
		if ( m_linkPointArrayCounter >= m_trafficLinkPointGlobalArray.Length) {
			// When link slots are exhausted, the node is never recorded and stays unlinked.
			return;
		}
		///////////////////
		int linkPointId = m_linkPointArrayCounter;
		m_linkPointArrayCounter++;
		// The node is recorded as an unlinked link point before matching starts.
		m_trafficLinkPointGlobalArray[linkPointId].pointId = (short)nodeId;
		m_trafficLinkPointGlobalArray[linkPointId].isLinked = false;
		
		////////////////////////
		if ( m_linkPointArrayCounter < 2) {
			// The first link node has nothing earlier to pair with.
			return;
		}
		
		///////////////////
		int pathId = m_trafficPointGlobalArray[nodeId].pathId;
		Vector3 position = m_trafficPointGlobalArray[nodeId].position;
		Vector3 otherPosition;
		
		int tileId = m_trafficPathArray[pathId].trafficTileId;
		TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
		
		// Only earlier unlinked link points are searched, and the first one in range wins, not the
		// nearest. With range 1, a candidate at 0.8 found before one at 0.3 gets the link.
		for ( int i = 0; i < linkPointId; ++i) {
			//...............................
			// ja estava linkat
			if ( m_trafficLinkPointGlobalArray[i].isLinked) {
				continue;
			}
			
			//...............................
			// node del mateix cami
			int otherNodeId = m_trafficLinkPointGlobalArray[i].pointId;
			int otherPathId = m_trafficPointGlobalArray[otherNodeId].pathId;
			// Nodes on the same path are never linked to each other.
			if ( pathId == otherPathId) {
				continue;
			}
			
			//...............................
			// comprovem la distancia
			otherPosition = m_trafficPointGlobalArray[otherNodeId].position;
			// Distance is measured on the XZ plane only; height is ignored.
			float distanceX = position.x - otherPosition.x;
			float distanceZ = position.z - otherPosition.z;
			float distanceSquared = distanceX*distanceX + distanceZ*distanceZ;
			// Squared comparison rejects far points without a square root; the root is taken only
			// for a match.
			if ( distanceSquared > (m_distanceToLinkPoints*m_distanceToLinkPoints)) {
				continue;
			}
			float distance = Mathf.Sqrt( distanceSquared);
			
			//...............................
			// linkem els nodes
			m_trafficLinkPointGlobalArray[i].isLinked = true;
			m_trafficLinkPointGlobalArray[linkPointId].isLinked = true;
			m_trafficPointGlobalArray[ nodeId].isLinked = true;
			m_trafficPointGlobalArray[otherNodeId].isLinked = true;

			
			//............
			m_trafficPointGlobalArray[ nodeId].linkPointId = (short)otherNodeId;
			m_trafficPointGlobalArray[ nodeId].linkPointDistance = distance;
			m_trafficPointGlobalArray[ otherNodeId].linkPointId = (short)nodeId;
			m_trafficPointGlobalArray[ otherNodeId].linkPointDistance = distance;
			
			//............
			int otherTileId = m_trafficPathArray[otherPathId].trafficTileId;
			TrafficRoadType otherRoadType = m_trafficTileArray[otherTileId].roadType;
			if( IsJunctionType( roadType) && IsJunctionType( otherRoadType)) {
			}
			
			break;
		}
	}
	
	//--------------------------------------------------------------------------------------------
	private void InitTilesInfo()
	{
		
		//////////////////////
		m_levelTilesInX = Mathf.RoundToInt( m_levelBounds.size.x / m_trafficTileSizeX);
		m_levelTilesInZ = Mathf.RoundToInt( m_levelBounds.size.z / m_trafficTileSizeZ);
		float originX = m_levelBounds.min.x;
		float originZ = m_levelBounds.min.z;
		
		// marco totes les posicions de la matriu com a lliures
		for ( int i = 0; i <= m_matrixTileId.GetUpperBound(0); ++i) {
			for ( int j = 0; j <= m_matrixTileId.GetUpperBound(1); ++j) {
				m_matrixTileId[i,j] = -1;
			}
		}
		
		/////////////////////////
		// primer marco els tiles diagonals de les junctions

		for ( int tileId = 0; tileId < m_trafficTileCounter; ++tileId) {
			// Diagonal tiles are written first and the rest in a second pass, so straight tiles
			// and junctions overwrite any cells they share with diagonals.
			bool isDiagonalTile = m_trafficTileArray[tileId].roadType == TrafficRoadType.DiagonalShort || m_trafficTileArray[tileId].roadType == TrafficRoadType.DiagonalLong;
			if ( !isDiagonalTile) {
				continue;
			}
			
			//.....................
			// calculo quins punts de la matriu corresponent al tile
			m_trafficTileArray[tileId].mapX = (byte)Mathf.RoundToInt( ( m_trafficTileArray[tileId].bounds.min.x - originX) / m_trafficTileSizeX);
			m_trafficTileArray[tileId].mapSizeX = (byte)Mathf.RoundToInt( m_trafficTileArray[tileId].bounds.size.x / m_trafficTileSizeX);
			m_trafficTileArray[tileId].mapZ = (byte)Mathf.RoundToInt( ( m_trafficTileArray[tileId].bounds.min.z - originZ) / m_trafficTileSizeZ);
			m_trafficTileArray[tileId].mapSizeZ = (byte)Mathf.RoundToInt( m_trafficTileArray[tileId].bounds.size.z / m_trafficTileSizeZ);
			
			for ( int x = 0; x < m_trafficTileArray[tileId].mapSizeX; ++x) {
				for ( int z = 0; z < m_trafficTileArray[tileId].mapSizeZ; ++z) {
					int mapX = m_trafficTileArray[tileId].mapX + x;
					int mapZ = m_trafficTileArray[tileId].mapZ + z;
					int tileInMap = (int)m_matrixTileId[mapX,mapZ];
					if ( tileInMap >= 0) {
						// hi ha un tile marcat com a ocupat a la posicio de la matriu
					}
					// The last tile written to a cell owns it.
					m_matrixTileId[mapX,mapZ] = (short)tileId;
				}
			}
		}
		
		/////////////////////////
		// despres marco la resta de tiles a taula

		for ( int tileId = 0; tileId < m_trafficTileCounter; ++tileId) {
			bool isDiagonalTile = m_trafficTileArray[tileId].roadType == TrafficRoadType.DiagonalShort || m_trafficTileArray[tileId].roadType == TrafficRoadType.DiagonalLong;
			if ( isDiagonalTile) {
				continue;
			}
			
			//.....................
			// calculo quins punts de la matriu corresponent al tile
			m_trafficTileArray[tileId].mapX = (byte)Mathf.RoundToInt( ( m_trafficTileArray[tileId].bounds.min.x - originX) / m_trafficTileSizeX);
			m_trafficTileArray[tileId].mapSizeX = (byte)Mathf.RoundToInt( m_trafficTileArray[tileId].bounds.size.x / m_trafficTileSizeX);
			m_trafficTileArray[tileId].mapZ = (byte)Mathf.RoundToInt( ( m_trafficTileArray[tileId].bounds.min.z - originZ) / m_trafficTileSizeZ);
			m_trafficTileArray[tileId].mapSizeZ = (byte)Mathf.RoundToInt( m_trafficTileArray[tileId].bounds.size.z / m_trafficTileSizeZ);
			
			for ( int x = 0; x < m_trafficTileArray[tileId].mapSizeX; ++x) {
				for ( int z = 0; z < m_trafficTileArray[tileId].mapSizeZ; ++z) {
					int mapX = m_trafficTileArray[tileId].mapX + x;
					int mapZ = m_trafficTileArray[tileId].mapZ + z;
					int tileInMap = m_matrixTileId[mapX,mapZ];
					if ( tileInMap >= 0) {
						if ( m_trafficTileArray[tileInMap].roadType != TrafficRoadType.DiagonalShort && m_trafficTileArray[tileInMap].roadType != TrafficRoadType.DiagonalLong) {
						}
					}
					// Non-diagonal tiles overwrite whatever the cell held.
					m_matrixTileId[mapX,mapZ] = (short)tileId;
				}
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------
	private void InitMegaPathInfo()
	{
		//....................................................................
		// creo tots els MegaPaths
		for ( int i = 0; i < m_trafficTileCounter; ++i) {
			// Mega paths are seeded only from junctions: each linked point on a junction's first
			// path, other than an EnterJunction point, whose partner lies on a straight path not
			// yet in a mega path.
			TrafficRoadType roadType = m_trafficTileArray[i].roadType;
			if ( !IsJunctionType( roadType)) {
				continue;
			}
			//......................................................
			int pathId = m_trafficTileArray[i].pathId1;
			int firstPointId = m_trafficPathArray[pathId].firstPointId;
			int numPoints = m_trafficPathArray[pathId].numberOfPoints;
			for ( int j = 0; j < numPoints; ++j) {
				int pointId = firstPointId + j;
				//...............................
				if ( m_trafficPointGlobalArray[pointId].pointType == NodeType.EnterJunction) {
					continue;
				}
				if ( !m_trafficPointGlobalArray[pointId].isLinked) {
					continue;
				}
				int linkedPointId = m_trafficPointGlobalArray[pointId].linkPointId;
				int linkedPathId = m_trafficPointGlobalArray[linkedPointId].pathId;
				int linkedTileId = m_trafficPathArray[linkedPathId].trafficTileId;
				// Skips partners that are junctions or already claimed, so each straight chain is
				// walked once.
				if ( IsJunctionType( m_trafficTileArray[linkedTileId].roadType) ||
				     m_trafficPathArray[linkedPathId].megaPathId >= 0) {
					continue;
				}
				//..................
				// creo un nou megaPath
				if ( m_trafficMegaPathCounter >= m_trafficMegaPathArray.Length) {
					// A full mega path array stops seeding for all remaining junctions.
					return;
				}
				int megaPathId = m_trafficMegaPathCounter;
				m_trafficMegaPathCounter++;
				// The tile count returned by AddMegaPath is not used here; it is also stored in
				// the mega path entry.
				AddMegaPath( megaPathId, linkedTileId);
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------
	private int AddMegaPath( int megaPathId, int tileId)
	{
		//............
		bool nextTileFound = false;
		// Walks from the starting straight tile along linked straight tiles until no unclaimed
		// neighbour remains, tagging every path it passes.
		int numberTiles = 1;
		float avrgDist = 0.0f;
		
		//............
		do {
			//................
			nextTileFound = false;
			int nextPathId = -1;
			float totalDistance = 0.0f;
			
			//................
			for ( int j = 0; j < m_trafficTileArray[tileId].numberOfPaths; ++j) {
				// determino el pathId que volem estudiar
				int pathId;
				if ( j == 0) {
					pathId = m_trafficTileArray[tileId].pathId1;
				} else {
					pathId = m_trafficTileArray[tileId].pathId2;
				}
				//............
				// l'asociem a un megaPath
				m_trafficPathArray[pathId].megaPathId = (short)megaPathId;
				
				//............
				int pointId0 = m_trafficPathArray[pathId].firstPointId;
				int numPointsPath = m_trafficPathArray[pathId].numberOfPoints;
				for ( int k = 0; k < numPointsPath; ++k) {
					int pointId = pointId0 + k;
					NodeType pointType = m_trafficPointGlobalArray[pointId].pointType;
					//...................
					if ( m_trafficPointGlobalArray[pointId].isLinked ) {
						int linkedPointId = m_trafficPointGlobalArray[pointId].linkPointId;
						int linkedPathId = m_trafficPointGlobalArray[linkedPointId].pathId;
						// Enter and exit straight points record the previous and next path,
						// whether the partner is a junction or not.
						if ( pointType == NodeType.EnterStraightPath) {
							m_trafficPathArray[pathId].previousPathId = (short)linkedPathId;
						} else if ( pointType == NodeType.ExitStraightPath) {
							m_trafficPathArray[pathId].nextPathId = (short)linkedPathId;
						}
						int linkedTileId = m_trafficPathArray[linkedPathId].trafficTileId;
						bool isJunction = IsJunctionType( m_trafficTileArray[linkedTileId].roadType);
						//...............
						if ( !isJunction) {
							int linkMegaPathId = m_trafficPathArray[linkedPathId].megaPathId;
							if ( linkMegaPathId < 0) {
								// el agafo com a nou tile
								nextPathId = linkedPathId;
								nextTileFound = true;
							}
						}
					}
					// The last point's distance is skipped, so the sum is the path length from
					// first to last point.
					if ( k < numPointsPath-1) {
						float nextPointDistance = m_trafficPointGlobalArray[pointId].nextPointDistance;
						totalDistance += nextPointDistance;
					}
				}
			}
			// The tile's average path length is added to the total: a tile with paths of 20 and 22
			// adds 21. The result is a sum over tiles, not divided by the tile count.
			avrgDist += totalDistance / (float)m_trafficTileArray[tileId].numberOfPaths;
			//............
			if ( nextTileFound) {
				tileId = m_trafficPathArray[nextPathId].trafficTileId;
				numberTiles++;
			}
		} while ( nextTileFound);
		
		//............
		m_trafficMegaPathArray[megaPathId].numberOfTiles = (byte)numberTiles;
		m_trafficMegaPathArray[megaPathId].averageDistance = avrgDist;
		return numberTiles;
	}

}
