/*
 * Applies road blocks to a tile-based traffic network and drives the junction traffic lights,
 * using the shared tile, path, point, special-path and traffic-light arrays. Callers queue
 * requests through AddBlockZone, AddFullTileBlockPoint, AddHalfTileBlockPoint and
 * RegisterSpecialPath. CheckTilesInBlockedZones then turns the queued requests into isBlocked
 * flags on paths. PropagatePathBlockedState carries each flag backwards along a megapath until it
 * reaches a junction, where it counts a blocked exit and switches that junction's light off.
 * CheckDeadEnds repeats this to block the roads into junctions that have no usable exit left. Exit
 * selection at a junction uses per-state rule tables, or the first free exit once any exit is
 * blocked, and picks among candidate lanes by megapath load.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
	/// <summary>
	/// Fills one pathfinding record per traffic tile from the same index in m_trafficTileArray. The
	/// record holds the tile's ground-plane center, a size estimate and up to four neighbouring
	/// tile ids, with -1 meaning no neighbour.
	/// </summary>
	void InitTilesLinkInfo()
	{
		for(int i = 0 ; i < m_trafficTileCounter ; i ++)
		{
			m_pathfindTileArray[i] = new PFTrafficTileInfo();
			m_pathfindTileArray[i].linkTileId1 = -1;
			m_pathfindTileArray[i].linkTileId2 = -1;
			m_pathfindTileArray[i].linkTileId3 = -1;
			m_pathfindTileArray[i].linkTileId4 = -1;

			// Only x and z are kept, so pathfinding distances between tile centers ignore height.
			Vector3 center = m_trafficTileArray[i].bounds.center;
			m_pathfindTileArray[i].centerPositionX = center.x;
			m_pathfindTileArray[i].centerPositionZ = center.z;

			TrafficRoadType roadType = m_trafficTileArray[i].roadType;
			if ( IsJunctionType(roadType) == true)
			{
				// Junction tiles get a fixed size of 20 instead of a measured path length.
				m_pathfindTileArray[i].averageSize = 20.0f;

				int pathId = m_trafficTileArray[i].pathId1;
				int firstPointId = m_trafficPathArray[pathId].firstPointId;
				int numberOfPoints = m_trafficPathArray[pathId].numberOfPoints;
				int linkCounter = 0;
				for( int j = 0 ; j < numberOfPoints ; j ++ )
				{
					int pointId = firstPointId+j;
					NodeType pointType = m_trafficPointGlobalArray[pointId].pointType;
					// A neighbour is recorded only for points on the junction's first path that
					// are ExitJunction points linked to another path. The neighbour is the tile
					// that owns the linked path, and neighbours are taken in point order.
					if ( m_trafficPointGlobalArray[pointId].isLinked == true && pointType == NodeType.ExitJunction )
					{
						int linkPointId = m_trafficPointGlobalArray[pointId].linkPointId;
						int linkPathId = m_trafficPointGlobalArray[linkPointId].pathId;
						int linkTileId = m_trafficPathArray[linkPathId].trafficTileId;
						// The first three linked exits fill slots 1 to 3. The fourth exit and any
						// later ones are all written to linkTileId4.
						if (linkCounter == 0)
						{ m_pathfindTileArray[i].linkTileId1 = (short)linkTileId; }
						else if (linkCounter == 1)
						{ m_pathfindTileArray[i].linkTileId2 = (short)linkTileId; }
						else if (linkCounter == 2)
						{ m_pathfindTileArray[i].linkTileId3 = (short)linkTileId; }
						else 
						{ m_pathfindTileArray[i].linkTileId4 = (short)linkTileId; }

						linkCounter ++;
					}
				}
			}
			else
			{
				// For road tiles the size is the average length of the tile's paths. Each path's
				// length is the sum of its segment lengths.
				float totalPathDistance = 0.0f;
				int numberOfPaths = m_trafficTileArray[i].numberOfPaths;
				for( int j = 0 ; j < numberOfPaths ; j ++ )
				{
					int nextPathId;
					// Path index 0 reads pathId1, and every later index reads pathId2.
					if (j == 0)
					{ nextPathId = m_trafficTileArray[i].pathId1; }
					else
					{ nextPathId = m_trafficTileArray[i].pathId2; }

					int firstPointId = m_trafficPathArray[nextPathId].firstPointId;
					int numberOfPoints = m_trafficPathArray[nextPathId].numberOfPoints;

					for( int k = 0 ; k < numberOfPoints ; k ++ )
					{
						int pointId = firstPointId+k;
						// The last point is skipped because its nextPointDistance does not measure
						// a segment inside this path.
						if ( k < numberOfPoints-1 )
						{
						    totalPathDistance += m_trafficPointGlobalArray[pointId].nextPointDistance;
						}
					}

					// A path whose nextPathId is negative leaves its link slot at -1. Path 0 fills
					// linkTileId1 and path 1 fills linkTileId2.
					int nextLinkPathId = m_trafficPathArray[nextPathId].nextPathId;
					if (nextLinkPathId >= 0)
					{
						int nextTileId = m_trafficPathArray[nextLinkPathId].trafficTileId;
						if (j == 0)
						{ m_pathfindTileArray[i].linkTileId1 = (short)nextTileId; }
						else
						{ m_pathfindTileArray[i].linkTileId2 = (short)nextTileId; }
					}
				}
				// Example: two paths of lengths 40 and 44 give averageSize (40 + 44) / 2 = 42.
				m_pathfindTileArray[i].averageSize = totalPathDistance/numberOfPaths;
			}
		}
	}

	/// <summary>
	/// Copies custom path nodes into the special path and point arrays, converting local node data
	/// to world space with the tile's rotation and position. All paths registered in one call share
	/// the same detectionDistance.
	/// </summary>
	public void RegisterSpecialPath(Transform tileTransform, TrafficPathCustom[] trafficPathArray, float detectionDistance)
	{
		// Registration is refused once the traffic system is active, so it must happen before
		// activation.
		if ( m_trafficSystemIsActive == true )
		{ 
			// ERROR: Traffic System is already initialized.
			return; 
		}

		if ( trafficPathArray == null )
		{ 
			// ERROR: No pathdata detected.
			return; 
		}

		int numberOfCustomPaths = trafficPathArray.Length;
		
		
		// Every path is validated before anything is written. A missing node array, or one with
		// fewer than two nodes, rejects the whole call.
		bool hasErrors = false;
		for( int i = 0 ; i < numberOfCustomPaths ; i ++)
		{
			if (trafficPathArray[i].m_pathNodes == null)
			{
				// ERROR: One of the provided paths has no PathNodes.
				hasErrors = true;
			}
			else if (trafficPathArray[i].m_pathNodes.Length < 2)
			{
				// ERROR: Paths need a minimum of 2 PathNodes.
				hasErrors = true;
			}
		}
		if (hasErrors == true)
		{ return; }

		
		for( int i = 0 ; i < numberOfCustomPaths ; i ++)
		{
			// When the special path array is full, the remaining paths are dropped. Paths already
			// registered by this call stay registered.
			if (m_trafficSpecialPathCounter >= m_trafficSpecialPathArray.Length)
			{
				// WARNING: A lot of special paths, please make sure you are not registering the custom paths more than once.
				return; 
			}
			int pathId = m_trafficSpecialPathCounter;
			m_trafficSpecialPathCounter++;

			m_trafficSpecialPathArray[pathId].detectionDistance = detectionDistance;
			m_trafficSpecialPathArray[pathId].numberOfLanes = (byte)trafficPathArray[i].m_numberOfLanes;
			m_trafficSpecialPathArray[pathId].distanceBetweenLanes = trafficPathArray[i].m_distanceBetweenLanes;
			
					
			// A path's points take a contiguous block that starts at the current point counter.
			// firstPointId is used as the running write index.
			int firstPointId = m_trafficSpecialPointCounter;
			int numberOfPoints = trafficPathArray[i].m_pathNodes.Length;

			// If the points do not fit, the path slot taken above is returned by decrementing the
			// path counter, and the call stops.
			if (m_trafficSpecialPointCounter+numberOfPoints >= m_trafficSpecialPointArray.Length)
			{
				// WARNING: A lot of special path points, please make sure you are not registering the custom paths more than once.
				m_trafficSpecialPathCounter--;
				return; 
			}
			m_trafficSpecialPointCounter += numberOfPoints;

			m_trafficSpecialPathArray[pathId].firstPointId = (short)firstPointId;		
			m_trafficSpecialPathArray[pathId].numberOfPoints = (byte)numberOfPoints;

			m_trafficSpecialPathArray[pathId].isBlocked = false;
		
			for( int j = 0 ; j < numberOfPoints ; j ++)
			{
				m_trafficSpecialPointArray[firstPointId].pointType = trafficPathArray[i].m_pathNodes[j].m_type;
				
				// The node position is rotated by the tile rotation and then offset by the tile
				// position. Example: a rotation of 90 degrees about y turns local (1,0,0) into
				// (0,0,-1), and a tile at (10,0,5) then gives (10,0,4).
				Vector3 position = tileTransform.rotation*trafficPathArray[i].m_pathNodes[j].m_position;
				position += tileTransform.position;
				m_trafficSpecialPointArray[firstPointId].position = position;
				
				m_trafficSpecialPointArray[firstPointId].forward = tileTransform.rotation*trafficPathArray[i].m_pathNodes[j].m_forward;
				// The rotated forward vector is normalized, so node forward vectors need not be
				// unit length.
				m_trafficSpecialPointArray[firstPointId].forward.Normalize();
			
				m_trafficSpecialPointArray[firstPointId].pathId = (short)pathId;
			
				// Each point after the first stores its horizontal (y ignored) distance back on
				// the previous point's nextPointDistance. The last point of the path gets no
				// distance here.
				if (j > 0)
				{
					Vector3 distance = m_trafficSpecialPointArray[firstPointId-1].position - m_trafficSpecialPointArray[firstPointId].position;
					distance.y = 0.0f;
					m_trafficSpecialPointArray[firstPointId-1].nextPointDistance = distance.magnitude;
				}	
				
				firstPointId ++;
			}
		}
	}

	/// <summary>
	/// Connects each registered special path to the tiles under its first and last points, and
	/// blocks any path that cannot be entered and left. The result depends on the isBlocked and
	/// blockedExits state present when this runs.
	/// </summary>
	private void ParseSpecialPaths()
	{
		for (int i = 0 ; i < m_trafficSpecialPathCounter ; i ++)
		{
			bool validPath = false;				
			int firstPoint = m_trafficSpecialPathArray[i].firstPointId;
			int lastPoint = firstPoint + m_trafficSpecialPathArray[i].numberOfPoints-1;

			// A path needs at least two points for lastPoint to exceed firstPoint. Registration
			// guarantees this.
			if(firstPoint >= 0 && lastPoint > firstPoint)
			{							
				int startId = GetTileAtPos(m_trafficSpecialPointArray[firstPoint].position);
				int endId = GetTileAtPos(m_trafficSpecialPointArray[lastPoint].position);
				m_trafficSpecialPathArray[i].startTrafficTileId = (short)startId;
				m_trafficSpecialPathArray[i].endTrafficTileId = (short)endId;
                if (startId >= 0 && endId >= 0)
				{
					// Only the start tile counts the special path in nearSpecialPaths.
					m_trafficTileArray[startId].nearSpecialPaths++;
											
					// The path stays usable only if both end tiles lie on the network and each
					// still has an exit that is not blocked.
					if (TileHasAValidExit(startId) == true && TileHasAValidExit(endId) == true)
					{
					    validPath = true;
					}
				}
			}				

			// An invalid path is blocked as a whole, and so are its first and last points.
			if(validPath == false)
			{
				m_trafficSpecialPathArray[i].isBlocked = true;
				m_trafficSpecialPointArray[firstPoint].isBlocked = true;
				m_trafficSpecialPointArray[lastPoint].isBlocked = true;
			}
		}
	}

	/// <summary>
	/// Reports whether traffic can still leave a tile. A junction qualifies while its blocked exit
	/// count is below its number of exits. A road tile qualifies while at least one of its two
	/// paths is unblocked.
	/// </summary>
	private bool TileHasAValidExit(int tileId)
	{
		TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;
		if (IsJunctionType(roadType) == true)
		{
			byte numberOfExits = (byte)GetJunctionExits(roadType);
			if (m_trafficTileArray[tileId].blockedExits < numberOfExits)
			{
				return true;
			}
		}
		else
		{
			int path1Id = m_trafficTileArray[tileId].pathId1;
			int path2Id = m_trafficTileArray[tileId].pathId2;
			bool path1IsBlocked = m_trafficPathArray[path1Id].isBlocked;
			bool path2IsBlocked = m_trafficPathArray[path2Id].isBlocked;
			if (path1IsBlocked == false || path2IsBlocked == false)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Converts queued block requests into blocked paths. Block zones are applied first, then
	/// single blocked paths, then optional dead-end expansion. It returns at once when nothing was
	/// queued.
	/// </summary>
	private void CheckTilesInBlockedZones()
	{			
		if (m_blockZoneCounter == 0 && m_blockedPathsCounter == 0)
		{ return; }
		
		if (m_blockZoneCounter > 0)
		{
			for( int i = 0 ; i < m_trafficTileCounter ; i ++ )
			{
				// Junction tiles are never blocked by zones. Blocks reach junctions only through
				// the paths that lead into them.
				if(IsJunctionType(m_trafficTileArray[i].roadType) == true)
				{ continue; }
			
				if (IsTrafficTileInBlockZone(i) == true)
				{
					PropagateTileBlockedState(i, true);
				}
			}
		}

		// Paths queued by AddHalfTileBlockPoint are blocked one by one. Duplicates in the list are
		// harmless because propagation stops on a path already in the requested state.
		for( int i = 0 ; i < m_blockedPathsCounter ; i ++ )
		{
			m_trafficPathArray[m_blockedPathsArray[i]].hasBlockObject = true;
			PropagatePathBlockedState(m_blockedPathsArray[i], true);
		}
		
		// Dead-end expansion is skipped only when m_forceNoBlockExpansion is set and
		// m_numberOfVehiclesHint is zero. PropagatePathBlockedState applies the same rule.
		bool extendedBlocks = true;
		if (m_forceNoBlockExpansion == true && m_numberOfVehiclesHint == 0)
		{ extendedBlocks = false; }
		if (extendedBlocks == true)
		{ CheckDeadEnds(); }

	}

    // TrafficTiles can have dead ends if other blocks cut the traffic access 
    // the next fuction check for this problems and add more block zones to remove cars from those areas.
	private void CheckDeadEnds()
	{			
		// Passes over all junctions repeat while the previous pass blocked at least one new path.
		// A block can create a new dead end further upstream. The loop stops after 100 passes even
		// if blocks are still spreading.
		int recursion = 0;
		int extendedBlocks = 0;
		int propagation;
		do
		{
			propagation = 0;

			for( int i = 0 ; i < m_trafficTileCounter ; i ++ )
			{	
				TrafficRoadType roadType = m_trafficTileArray[i].roadType;
				if(IsJunctionType(roadType) == false)
				{ continue; }
				
				int blockedExits = m_trafficTileArray[i].blockedExits;
				// A junction with no blocked exits cannot be a dead end, so it is skipped.
				if (blockedExits <= 0)
				{ continue; }//We only need to check again the junction tiles
				
				// In a junction's first path, even point indices are entries and the following odd
				// index is that entry's own exit. Entry 0 exits at 1, entry 2 at 3, and so on.
				int pathId = m_trafficTileArray[i].pathId1;
				int firstPoint = m_trafficPathArray[pathId].firstPointId;

				switch(roadType)
				{
				// Each entry is tested against every exit except its own. For example, entry 0 of
				// a T junction is tested against exits 3 and 5.
				case TrafficRoadType.JunctionT:
				{
					CheckDeadEndJunctionT(firstPoint,   firstPoint+3, firstPoint+5, ref propagation, ref extendedBlocks);
					CheckDeadEndJunctionT(firstPoint+2, firstPoint+1, firstPoint+5, ref propagation, ref extendedBlocks);
					CheckDeadEndJunctionT(firstPoint+4, firstPoint+1, firstPoint+3, ref propagation, ref extendedBlocks);
				} break;
				case TrafficRoadType.JunctionX:
				{
					CheckDeadEndJunctionX(firstPoint,   firstPoint+3, firstPoint+5, firstPoint+7, ref propagation, ref extendedBlocks);
					CheckDeadEndJunctionX(firstPoint+2, firstPoint+1, firstPoint+5, firstPoint+7, ref propagation, ref extendedBlocks);
					CheckDeadEndJunctionX(firstPoint+4, firstPoint+1, firstPoint+3, firstPoint+7, ref propagation, ref extendedBlocks);
					CheckDeadEndJunctionX(firstPoint+6, firstPoint+1, firstPoint+3, firstPoint+5, ref propagation, ref extendedBlocks);
				} break;
				// On the shortcut T junction only entry 2 is tested, against exits 1 and 5.
				case TrafficRoadType.ShorcutJunctionT:
				{
					CheckDeadEndJunctionT(firstPoint+2, firstPoint+1, firstPoint+5, ref propagation, ref extendedBlocks);
				} break;
				}
			}

			recursion++;
		}
		while(propagation > 0 && recursion < 100);
	}

	/// <summary>
	/// Blocks the road that feeds enterPointId when neither of the two given exits can be used. An
	/// exit is usable only if it is unblocked and linked to a path. A new block increments both
	/// counters, and deadEnds drives another pass in CheckDeadEnds.
	/// </summary>
	private void CheckDeadEndJunctionT(int enterPointId, int exitPointId1, int exitPointId2, ref int deadEnds, ref int extendedBlocks)
	{
		if ((m_trafficPointGlobalArray[exitPointId1].isBlocked == false &&
			 m_trafficPointGlobalArray[exitPointId1].isLinked == true) ||
			(m_trafficPointGlobalArray[exitPointId2].isBlocked == false &&
			 m_trafficPointGlobalArray[exitPointId2].isLinked == true)) 
		{ return; }// The tile still has a usable exit

		// An entry that is not linked has no feeding road to block.
		if (m_trafficPointGlobalArray[enterPointId].isLinked == false)
		{ return; }
		int enterLinkedPointId = m_trafficPointGlobalArray[enterPointId].linkPointId;
		int enterLinkedPathId = m_trafficPointGlobalArray[enterLinkedPointId].pathId;
		// The feeding path is found through the entry's linked point. Already blocked paths are
		// not counted again, which lets the dead-end loop settle.
		if (m_trafficPathArray[enterLinkedPathId].isBlocked == false)
		{	
			PropagatePathBlockedState(enterLinkedPathId, true);
			deadEnds ++;
			extendedBlocks ++;
		}
	}
	
	/// <summary>
	/// Works the same way as CheckDeadEndJunctionT, but tests three exits for the four-way
	/// junction.
	/// </summary>
	private void CheckDeadEndJunctionX(int enterPointId, int exitPointId1, int exitPointId2, int exitPointId3, ref int deadEnds, ref int extendedBlocks)
	{
		if ((m_trafficPointGlobalArray[exitPointId1].isBlocked == false && 
			 m_trafficPointGlobalArray[exitPointId1].isLinked    == true) ||
			(m_trafficPointGlobalArray[exitPointId2].isBlocked   == false &&
			 m_trafficPointGlobalArray[exitPointId2].isLinked    == true) ||
			(m_trafficPointGlobalArray[exitPointId3].isBlocked   == false &&
			 m_trafficPointGlobalArray[exitPointId3].isLinked    == true)) 
		{ return; }// The tile still has a usable exit

		if (m_trafficPointGlobalArray[enterPointId].isLinked == false)
		{ return; }
		int enterLinkedPointId = m_trafficPointGlobalArray[enterPointId].linkPointId;
		int enterLinkedPathId = m_trafficPointGlobalArray[enterLinkedPointId].pathId;
		if (m_trafficPathArray[enterLinkedPathId].isBlocked == false)
		{
			PropagatePathBlockedState(enterLinkedPathId, true);
			deadEnds ++;
			extendedBlocks ++;
		}
	}
		
	/// <summary>
	/// Returns true when the tile's center, moved to y = 0, lies inside any queued block zone. A
	/// zone must therefore reach y = 0 to match a tile.
	/// </summary>
	private bool IsTrafficTileInBlockZone(int tileId)
	{
		Vector3 tileCenter = m_trafficTileArray[tileId].bounds.center;
		tileCenter.y = 0.0f;

		for( int i = 0 ; i < m_blockZoneCounter  ; i++  )
		{
			if ( m_blockZoneArray[i].Contains(tileCenter) == true)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Blocks both paths of a road tile and records the tile in m_fullBlockTileIdList. Tiles with
	/// fewer than two paths are ignored.
	/// </summary>
	private void PropagateTileBlockedState(int tileId, bool blockState)
	{
		if (m_trafficTileArray[tileId].numberOfPaths < 2)
		{ return; }
		m_fullBlockTileIdList.Add(tileId);

		m_trafficPathArray[m_trafficTileArray[tileId].pathId1].hasBlockObject = true;
		m_trafficPathArray[m_trafficTileArray[tileId].pathId2].hasBlockObject = true;
		PropagatePathBlockedState(m_trafficTileArray[tileId].pathId1, blockState);
		PropagatePathBlockedState(m_trafficTileArray[tileId].pathId2, blockState);
	}

	/// <summary>
	/// Sets a path's blocked state and spreads it backwards along its megapath until the start of
	/// the megapath. If that start is fed by a junction, the junction's blocked exit count and exit
	/// point are updated as well.
	/// </summary>
	private void PropagatePathBlockedState(int pathId, bool blockState, int recursionLevel = 0)
	{
		// Leaving when the state is already set means each real change adjusts junction exit
		// counts exactly once. It also ends any recursion loop.
		if (m_trafficPathArray[pathId].isBlocked == blockState)
		{ return; }
		m_trafficPathArray[pathId].isBlocked = blockState;
		
		bool extendedBlocks = true;
		if (m_forceNoBlockExpansion == true && m_numberOfVehiclesHint == 0)		
		{ extendedBlocks = false; }
		
		// Walking backwards along previousPathId marks the whole upstream part of the megapath.
		// Vehicles then will not enter a stretch that leads only into the block.
		int megaPath = m_trafficPathArray[pathId].megaPathId;
		int currentPathId = pathId; //We start to process backwards
		while(true)
		{			
			int previousPathId = m_trafficPathArray[currentPathId].previousPathId;
			if (previousPathId < 0)
			{
				return; //We are in a cul-de-sac
			}

			int previousTileId = m_trafficPathArray[previousPathId].trafficTileId;
			int previousMegaPath = m_trafficPathArray[previousPathId].megaPathId;
			// Within the same megapath the walk continues. It stops early at a path that already
			// has the state, because that stretch was handled before.
			if (megaPath == previousMegaPath)
			{
                if (m_trafficPathArray[previousPathId].isBlocked == blockState)
                { return; }
				m_trafficPathArray[previousPathId].isBlocked = blockState;
				currentPathId = previousPathId;
				continue;
			}

			// The megapath begins after a road tile rather than a junction, so no junction needs
			// updating.
			if (IsJunctionType(m_trafficTileArray[previousTileId].roadType) == false)
			{
				//When we find start node of a megapath as a route path we should try to add the block somewhere safer....
				return;
			}

			// The previous tile is the junction whose exit feeds this megapath, so its blocked
			// exit count follows the block.
			if (blockState == true)
		    { 
				IncreaseJunctionBlockedExits(previousTileId); 
			}
			else
			{ 
				DecreaseJunctionBlockedExits(previousTileId); 
			}
			
			// The first point of the megapath's first path links back to the junction's exit
			// point, and that exit point's isBlocked is set to match.
			int arrivalPoint = m_trafficPathArray[currentPathId].firstPointId;
			int linkPointId;
			if ( m_trafficPointGlobalArray[arrivalPoint].isLinked == true )
			{
				linkPointId = m_trafficPointGlobalArray[arrivalPoint].linkPointId;
				m_trafficPointGlobalArray[linkPointId].isBlocked = blockState;

				// On a shortcut T junction with expansion enabled, a blocked exit also blocks one
				// incoming road. departurePointId is the exit's index within the junction path.
				// Exit 1 maps to entry 4, exit 5 maps to entry 0, and exit 3 has no pairing.
				if (m_trafficTileArray[previousTileId].roadType == TrafficRoadType.ShorcutJunctionT && extendedBlocks == true)
				{
					int departurePointId = linkPointId - m_trafficPathArray[previousPathId].firstPointId;

					if (departurePointId != 3)
					{
						int optionalPointIndex = -1;
						if (departurePointId == 1)
						{ optionalPointIndex = 4; }
						else if (departurePointId == 5)
						{ optionalPointIndex = 0; }

						if (optionalPointIndex >= 0)
						{
							int optionalPointId = m_trafficPathArray[previousPathId].firstPointId + optionalPointIndex;
							if ( m_trafficPointGlobalArray[optionalPointId].isLinked == true )
							{
								linkPointId = m_trafficPointGlobalArray[optionalPointId].linkPointId;
								previousPathId = m_trafficPointGlobalArray[linkPointId].pathId;
								previousTileId = m_trafficPathArray[previousPathId].trafficTileId;
								// The road behind that entry is blocked recursively only if it
								// belongs to a road tile. If it comes from another junction,
								// nothing more is done.
								if(IsJunctionType(m_trafficTileArray[previousTileId].roadType) == false)
								{
									PropagatePathBlockedState(previousPathId, blockState, recursionLevel+1);
								}
								else
								{ break; }
							}
						}
					}
				}
			}
			// Every path through a junction ends the walk after handling one junction.
			break;
		}
	}

	/// <summary>
	/// Queues a block zone for CheckTilesInBlockedZones. Zones beyond the array's capacity are
	/// silently ignored.
	/// </summary>
	public void AddBlockZone(Bounds bounds)
	{
		if (m_blockZoneCounter >= m_blockZoneArray.Length)
		{ return; }

		m_blockZoneArray[m_blockZoneCounter] = bounds;
		m_blockZoneCounter ++;
	}

	/// <summary>
	/// Builds the smallest box containing both corners, which works in any corner order. If both
	/// points share a y value, the box has zero height at that y.
	/// </summary>
	public void AddBlockZone(Vector3 point1, Vector3 point2)
	{
		Bounds bounds = new Bounds(point1, Vector3.zero);
		bounds.Encapsulate(point2);
		AddBlockZone(bounds);
	}

	//Requests the Traffic Manager to block the tile and every tile connected under this tile.
	public void AddFullTileBlockPoint(Vector3 point, GameObject blockObject)
	{			
		// Queues a block for the whole road tile under the point. The request is ignored when the
		// point is off the network or on a junction.
		int nearestTileId = GetTileAtPos(point);
		if (nearestTileId < 0)
		{ return; }

		if(IsJunctionType(m_trafficTileArray[nearestTileId].roadType) == true)
		{ return; }
		
		// A unit box centered on the tile center is queued. IsTrafficTileInBlockZone later tests
		// tile centers, moved to y = 0, against it.
		Bounds bounds = new Bounds(m_trafficTileArray[nearestTileId].bounds.center, Vector3.one);
		AddBlockZone(bounds);
	}

	//Requests the Traffic Manager to block the road on the tile that is more near for the given position.
	public void AddHalfTileBlockPoint(Vector3 point, GameObject blockObject)
	{
		// Queues a block for just the path of the tile nearest to the point. Off-network points,
		// junction tiles and tiles without a nearest path are ignored.
		int nearestTileId = GetTileAtPos(point);
		if (nearestTileId < 0)
		{ return; }

		if(IsJunctionType(m_trafficTileArray[nearestTileId].roadType) == true)
		{ return; }
		
		int pathId = GetNearestPathInTile(nearestTileId, point);
		if (pathId < 0)
		{ return; }

		// Requests beyond the capacity of m_blockedPathsArray are dropped.
		if (m_blockedPathsCounter < m_blockedPathsArray.Length)
		{
			m_blockedPathsArray[m_blockedPathsCounter] = pathId;
			m_blockedPathsCounter++;
		}
	}

	/// <summary>
	/// Counts one more blocked exit on a junction. The first blocked exit switches the junction's
	/// light off and clears every light hold on its points. The light used is the one
	/// CreateJunctionTrafficLight assigned to the tile.
	/// </summary>
	private void IncreaseJunctionBlockedExits(int junctionTileId)
	{			
		m_trafficTileArray[junctionTileId].blockedExits ++;
		TrafficRoadType roadType = m_trafficTileArray[junctionTileId].roadType;
		byte exits = (byte)GetJunctionExits(roadType);

		// The count is clamped to the junction's exit count. A clamped call returns before
		// touching the light.
		if(m_trafficTileArray[junctionTileId].blockedExits > exits)
		{ 
			m_trafficTileArray[junctionTileId].blockedExits = exits; 
			return;
		}

		int trafficLightId = m_trafficTileArray[junctionTileId].trafficLightId;
		int blockedExits = m_trafficTileArray[junctionTileId].blockedExits;
		bool prepareForDespawn = false;
		// Only the change from zero to one blocked exit turns the light off. Later increments
		// change only the count.
		if(blockedExits == 1)
		{ prepareForDespawn = true; }

		if (prepareForDespawn == true)
		{
			m_trafficLightArray[trafficLightId].isActive = false;
			m_trafficLightArray[trafficLightId].stateIndex = 0;
			m_trafficLightArray[trafficLightId].stateTimer = 0;
			int pathId = m_trafficTileArray[junctionTileId].pathId1;
			// All non-exit points of the junction path, and the road points linked to them, stop
			// being held by the light. Cars then pass freely while exits are chosen by
			// GetJunctionUnblockedExit.
			for( int i = 0 ; i < m_trafficPathArray[pathId].numberOfPoints ; i ++)
			{
				int pointId = m_trafficPathArray[pathId].firstPointId + i;
				if( m_trafficPointGlobalArray[pointId].pointType == NodeType.ExitJunction)
				{ continue; }
				
				m_trafficPointGlobalArray[pointId].blockedByTrafficLight = false;
				if ( m_trafficPointGlobalArray[pointId].isLinked == true )
				{
					int linkPointId = m_trafficPointGlobalArray[pointId].linkPointId;
					m_trafficPointGlobalArray[linkPointId].blockedByTrafficLight = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts one fewer blocked exit and restores normal light control once none remain. The count
	/// is clamped at zero, and a clamped call returns without touching the light.
	/// </summary>
	private void DecreaseJunctionBlockedExits(int junctionTileId)
	{
		m_trafficTileArray[junctionTileId].blockedExits --;
		TrafficRoadType roadType = m_trafficTileArray[junctionTileId].roadType;
		
		if(m_trafficTileArray[junctionTileId].blockedExits < 0)
		{ 
			m_trafficTileArray[junctionTileId].blockedExits = 0;
			return;
		}
		
		int trafficLightId = m_trafficTileArray[junctionTileId].trafficLightId;
		int blockedExits = m_trafficTileArray[junctionTileId].blockedExits;
		
		bool reactivateJunction = false;
		// Reaching zero restarts the light at state 0, with that state's full duration on its
		// timer.
		if(blockedExits == 0)
		{ reactivateJunction = true; }
		
		if (reactivateJunction == true)
		{
			m_trafficLightArray[trafficLightId].isActive = true;
			m_trafficLightArray[trafficLightId].stateIndex = 0;
			m_trafficLightArray[trafficLightId].stateTimer = GetTrafficLightStateTime(roadType, 0);
			int pathId = m_trafficTileArray[junctionTileId].pathId1;
			for( int i = 0 ; i < m_trafficPathArray[pathId].numberOfPoints ; i ++)
			{
				int pointId = m_trafficPathArray[pathId].firstPointId + i;
				if( m_trafficPointGlobalArray[pointId].pointType == NodeType.ExitJunction)
				{ continue; }
				
				// Point holds are reset from state 0 of the block table. i is the point's index
				// within the junction path, the same index that CreateJunctionTrafficLight uses.
				bool blockState = GetTrafficLightBlockState(roadType, 0, i);
				m_trafficPointGlobalArray[pointId].blockedByTrafficLight = blockState;
				if ( m_trafficPointGlobalArray[pointId].isLinked == true )
				{
					int linkPointId = m_trafficPointGlobalArray[pointId].linkPointId;
					m_trafficPointGlobalArray[linkPointId].blockedByTrafficLight = blockState;
				}
			}
		}
	}

	/// <summary>
	/// Creates one traffic light for each junction tile, in tile order, until the light array is
	/// full.
	/// </summary>
	private void CreateJunctionTrafficLights()
	{
		for( int i = 0 ; i < m_trafficTileCounter ; i ++ )
		{
			TrafficRoadType roadType = m_trafficTileArray[i].roadType;
			if(IsJunctionType(roadType) == false)
			{ continue; }
			
			CreateJunctionTrafficLight(i);
		}
	}

	/// <summary>
	/// Assigns the next free light to the tile, starts it at state 0 and applies state 0's holds to
	/// the junction's points. When no light is free, the tile keeps whatever trafficLightId it had
	/// before.
	/// </summary>
	private void CreateJunctionTrafficLight(int tileId)
	{
		if (m_trafficLightCounter >= m_trafficLightArray.Length)
		{ return; }

		TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;

		int lightId = m_trafficLightCounter;
		m_trafficLightCounter ++;
		
		m_trafficTileArray[tileId].trafficLightId = (short)lightId;
		
		m_trafficLightArray[lightId].trafficTileId = (short)tileId;
		m_trafficLightArray[lightId].stateIndex = 0;
		m_trafficLightArray[lightId].stateTimer = GetTrafficLightStateTime(roadType, 0);
		m_trafficLightArray[lightId].trafficTileId = (short)tileId;
		m_trafficLightArray[lightId].isActive = true;
		
		// Only pathId1 and pathId2 are read, so any further paths of the tile are skipped.
		for( int i = 0 ; i < m_trafficTileArray[tileId].numberOfPaths ; i ++)
		{
			int pathId;
			if ( i == 0 )
			{ pathId = m_trafficTileArray[tileId].pathId1; }
			else if ( i == 1 )
			{ pathId = m_trafficTileArray[tileId].pathId2;}
			else
			{ continue; }
			
			for( int j = 0 ; j < m_trafficPathArray[pathId].numberOfPoints ; j ++)
			{
				int pointId = m_trafficPathArray[pathId].firstPointId + j;
				NodeType nodeType = m_trafficPointGlobalArray[pointId].pointType;

				//The exit path from junction is always clear
				bool ignorePoint = nodeType == NodeType.ExitJunction;
				if (ignorePoint == true)
				{ continue; }
				
				m_trafficPointGlobalArray[pointId].trafficLightId = (short)lightId;
				// The hold is looked up by the point's index within its own path, together with
				// state 0.
				bool bBlock = GetTrafficLightBlockState(roadType, 0, j);
				m_trafficPointGlobalArray[pointId].blockedByTrafficLight = bBlock;
				
				// The road point linked to a junction point gets the same light id and hold, so
				// cars waiting on the incoming road obey the light.
				if ( m_trafficPointGlobalArray[pointId].isLinked == true )
				{
					int linkPointId = m_trafficPointGlobalArray[pointId].linkPointId;
				
					m_trafficPointGlobalArray[linkPointId].trafficLightId = (short)lightId;
					m_trafficPointGlobalArray[linkPointId].blockedByTrafficLight = bBlock;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks one encoded exit lane from a rule list. With forceRandom the pick is uniform.
	/// Otherwise it picks the lane whose destination megapath has the fewest cars per unit of
	/// average distance, and ties go to the longer megapath. If no candidate qualifies, the first
	/// list entry is returned.
	/// </summary>
	private int SelectPathLane(int[] exitPathLaneList, TrafficRoadType roadType, int tileId, bool forceRandom = false)
	{
		int number = exitPathLaneList.Length;
		if (forceRandom == true)
		{
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so any index
			// of the list can be picked.
			int index = UnityEngine.Random.Range(0, number);
			return exitPathLaneList[index];
		}

		int result = exitPathLaneList[0];
		if(number > 1)
		{
			bool foundOptimalPath = false;
			int optimalPath = -1;
			float minNumberOfCarsInMegaPath = 0.0f;
			float maxDistanceOfMegaPath = 0.0f;
			
			for( int i = 0 ; i < number ; i ++)
			{		
				if(exitPathLaneList[i] < 0)
				{ continue; }
			
				// Entries encode exit point index × m_maxNumberOfLanes + lane. With
				// m_maxNumberOfLanes = 2, entry 7 is exit point 3.
				int exitPointIndex = exitPathLaneList[i]/m_maxNumberOfLanes;
				int nextPathId = m_trafficTileArray[tileId].pathId1;
				int exitPointId = m_trafficPathArray[nextPathId].firstPointId+exitPointIndex;
				if (m_trafficPointGlobalArray[exitPointId].isLinked == false)
				{ continue; }
	
		    	int linkPointId = m_trafficPointGlobalArray[exitPointId].linkPointId;
				int linkPathId = m_trafficPointGlobalArray[linkPointId].pathId;
				float numberOfCarsInMegaPath, distanceOfMegaPath;
				int megaPathId = m_trafficPathArray[linkPathId].megaPathId;
				if (megaPathId >= 0)
				{
					distanceOfMegaPath = m_trafficMegaPathArray[megaPathId].averageDistance;
					// Example: 4 cars on a megapath of average distance 200 give a density of
					// 0.02, while 2 cars on 50 give 0.04, so the first is preferred.
					numberOfCarsInMegaPath = (float)(m_trafficMegaPathArray[megaPathId].numberOfCars)/distanceOfMegaPath;
				}
				else
				{
					//The path has not been parsed yet
					distanceOfMegaPath = 0.0f;
					// A megapath that has not been parsed yet gets density 10000, so it wins only
					// if no other candidate has a lower density.
					numberOfCarsInMegaPath = 10000.0f;
				}

				if(foundOptimalPath == false || 
				   numberOfCarsInMegaPath < minNumberOfCarsInMegaPath || 
				  (numberOfCarsInMegaPath == minNumberOfCarsInMegaPath && distanceOfMegaPath > maxDistanceOfMegaPath) )
				{
					foundOptimalPath = true;
					optimalPath = exitPathLaneList[i];
					minNumberOfCarsInMegaPath = numberOfCarsInMegaPath;
					maxDistanceOfMegaPath = distanceOfMegaPath;
				}
			}

			if (foundOptimalPath == true)
			{
				result = optimalPath;
			}
		}

		return result;
	}

	/// <summary>
	/// Finds the first exit whose exit point is not blocked, checking the other entries in order
	/// after entryPointIndex. It returns a plain exit point index with no lane encoding, or -1 when
	/// every exit is blocked.
	/// </summary>
	private int GetJunctionUnblockedExit(int tileId, TrafficRoadType roadType, int entryPointIndex, bool useShortcut = false)
	{
		int firstPathId = m_trafficTileArray[tileId].pathId1;
		int firstPointId = m_trafficPathArray[firstPathId].firstPointId;
		int numberOfPoints = m_trafficPathArray[firstPathId].numberOfPoints;
		
		for( int i = 0 ; i < numberOfPoints ; i += 2)
		{
			// Example for a four-way junction with 8 points and entry 4: i = 0, 2, 4, 6 gives
			// indices 4 (skipped as the entry itself), 6, 0 and 2. The exits checked are therefore
			// 7, 1 and 3.
			int indexPoint = (entryPointIndex+i)%numberOfPoints;
			if (indexPoint == entryPointIndex)
			{ continue; }
			
			// Unless useShortcut is set, the shortcut T junction never offers index 2, so its exit
			// 3 is excluded.
			if (useShortcut == false && roadType == TrafficRoadType.ShorcutJunctionT && indexPoint == 2)
			{ continue; }

			int exitPointIndex = indexPoint+1;

			int exitPointId = firstPointId + exitPointIndex;
			if (m_trafficPointGlobalArray[exitPointId].isBlocked == false)
			{
				return exitPointIndex;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns an encoded exit lane for a car entering at entryPointIndex under the light state
	/// stateIndex, or -1 when none applies. Out-of-range states or lanes, and entry indices without
	/// a rule table, give -1.
	/// </summary>
	private int GetJunctionExitPoint(int tileId, TrafficRoadType roadType, int stateIndex, int laneIndex, int entryPointIndex)
	{
		int exitPointIndex = -1;
		
		//If a tile have a blocked exit, we select a random valid path to per pass the trafficlight states, and avoid
		//conflicts with cars parking where are not registered on the state machines...
		int blockedExits = m_trafficTileArray[tileId].blockedExits;
		// Once any exit is blocked the light is off, so the light rules are bypassed. The first
		// free exit is used and encoded with the car's own lane.
		if (blockedExits > 0)
		{
			int freeExit = GetJunctionUnblockedExit(tileId, roadType, entryPointIndex);
			if (freeExit >= 0)
			{ exitPointIndex = freeExit*m_maxNumberOfLanes+laneIndex; }
			return exitPointIndex;
		}
		
		switch(roadType)
		{
		case TrafficRoadType.JunctionT:
		{
			// The limits of 6 states, 1 state and 4 states, and 2 lanes, match the index ranges
			// these rule tables are accessed with.
			if (stateIndex >= 6 || laneIndex >= 2)
			{ break; }
			
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTRulePoint0[stateIndex,laneIndex], roadType, tileId);
			}
			break;						
			case 2:
			{
				exitPointIndex = SelectPathLane(m_junctionTRulePoint2[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			case 4:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTRulePoint4[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			}
		} 
		break;
		case TrafficRoadType.ShorcutJunctionT:
		{
			if (stateIndex >= 1 || laneIndex >= 2)
			{ break; }
							
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRulePoint0[stateIndex,laneIndex], roadType, tileId);
			}
			break;						
			case 2:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRulePoint2[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			case 4:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRulePoint4[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			}
		} 
		break;
		case TrafficRoadType.JunctionX:
		{
			if (stateIndex >= 4 || laneIndex >= 2)
			{ break; }
							
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRulePoint0[stateIndex,laneIndex], roadType, tileId);
			}
			break;						
			case 2:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRulePoint2[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			case 4:
			{
				exitPointIndex = SelectPathLane(m_junctionXRulePoint4[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			case 6:
			{
				exitPointIndex = SelectPathLane(m_junctionXRulePoint6[stateIndex,laneIndex], roadType, tileId);
			}
			break;
			}
		} 
		break;
		}			
			
		return exitPointIndex;
	}

	/// <summary>
	/// Works like GetJunctionExitPoint but reads the unsafe rule tables. It passes useShortcut to
	/// the free-exit search and forceRandom to lane selection. With checkBlockedExits false, the
	/// rule tables are used even when exits are blocked.
	/// </summary>
	private int GetUnsafeJunctionExitPoint(int tileId, TrafficRoadType roadType, int stateIndex, int laneIndex, 
		                                       int entryPointIndex, bool useShortcut, 
		                                       bool forceRandom = false, bool checkBlockedExits = true) //true for test mode
	{
		int exitPointIndex = -1;
		
		//If a tile have a blocked exit, we select a random valid path to per pass the trafficlight states, and avoid
		//conflicts with cars parking where are not registered on the state machines...
		if (checkBlockedExits == true)
		{
		int blockedExits = m_trafficTileArray[tileId].blockedExits;
		if (blockedExits > 0)
		{
			int freeExit = GetJunctionUnblockedExit(tileId, roadType, entryPointIndex, useShortcut);
			if (freeExit >= 0)
			{ exitPointIndex = freeExit*m_maxNumberOfLanes+laneIndex; }
			return exitPointIndex;
		}
		}
		
		switch(roadType)
		{
		case TrafficRoadType.JunctionT:
		{
			if (stateIndex >= 6 || laneIndex >= 2)
			{ break; }
			
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTRuleUnsafeP0[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
				
			case 2:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTRuleUnsafeP2[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			case 4:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTRuleUnsafeP4[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			}
		} 
		break;
		case TrafficRoadType.ShorcutJunctionT:
		{
			if (stateIndex >= 1 || laneIndex >= 2)
			{ break; }
			
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRuleUnsafeP0[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
				
			case 2:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRuleUnsafeP2[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			case 4:
			{ 
				exitPointIndex = SelectPathLane(m_junctionTShortRuleUnsafeP4[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			}
		} 
		break;
		case TrafficRoadType.JunctionX:
		{
			if (stateIndex >= 4 || laneIndex >= 2)
			{ break; }
			
			switch (entryPointIndex)
			{
			case 0:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRuleUnsafeP0[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
				
			case 2:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRuleUnsafeP2[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			case 4:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRuleUnsafeP4[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			case 6:
			{ 
				exitPointIndex = SelectPathLane(m_junctionXRuleUnsafeP6[stateIndex,laneIndex], roadType, tileId, forceRandom);
			}
			break;
			}
		} 
		break;
		}
		
		return exitPointIndex;
	}

	/// <summary>
	/// Returns the number of light states for a junction type, taken from that type's state-time
	/// array. Non-junction types give 0.
	/// </summary>
	private int GetTrafficLightMaxStates(TrafficRoadType roadType)
	{
		switch(roadType)
		{
		case TrafficRoadType.JunctionT:
		{
			return m_stateTimeJunctionT.Length;
		} 
		case TrafficRoadType.ShorcutJunctionT:
		{
		    return m_stateTimeJunctionTShort.Length;
		} 
		case TrafficRoadType.JunctionX:
		{
			return m_stateTimeJunctionX.Length;
		} 
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns how long a light stays in a state. Unknown types or state indices past the end give
	/// 0.
	/// </summary>
	private float GetTrafficLightStateTime(TrafficRoadType roadType, int stateIndex)
	{
		switch(roadType)
		{
		case TrafficRoadType.JunctionT:
		{
			if (stateIndex < m_stateTimeJunctionT.Length)
			{ return m_stateTimeJunctionT[stateIndex]; }
		} break;
		case TrafficRoadType.ShorcutJunctionT:
		{
			if (stateIndex < m_stateTimeJunctionTShort.Length)
			{ return m_stateTimeJunctionTShort[stateIndex]; }
		} break;				
		case TrafficRoadType.JunctionX:
		{
			if (stateIndex < m_stateTimeJunctionX.Length)
			{ return m_stateTimeJunctionX[stateIndex]; }
		} break;
		}

		return 0.0f;
	}

	/// <summary>
	/// Converts a global point id into its index within its own path before looking up the hold.
	/// Unlike the overload below, this one takes roadType last.
	/// </summary>
	private bool GetTrafficLightBlockState(int pointId, int stateIndex, TrafficRoadType roadType)
	{
		int pathId = m_trafficPointGlobalArray[pointId].pathId;
		int index = pointId - m_trafficPathArray[pathId].firstPointId;

		return GetTrafficLightBlockState(roadType, stateIndex, index);
	}
	
	/// <summary>
	/// Returns whether the point at pointIndex is held by the light in this state. Indices outside
	/// the table, or non-junction types, give false, which means the point is not held.
	/// </summary>
	private bool GetTrafficLightBlockState(TrafficRoadType roadType, int stateIndex, int pointIndex)
	{
		switch(roadType)
		{
		case TrafficRoadType.JunctionT:
		{
			if (stateIndex <= m_stateBlockJunctionT.GetUpperBound(0) && pointIndex <= m_stateBlockJunctionT.GetUpperBound(1))
			{ return m_stateBlockJunctionT[stateIndex,pointIndex]; }
		} break;
		case TrafficRoadType.ShorcutJunctionT:
		{
			if (stateIndex <= m_stateBlockJunctionTShort.GetUpperBound(0) && pointIndex <= m_stateBlockJunctionTShort.GetUpperBound(1))
			{ return m_stateBlockJunctionTShort[stateIndex,pointIndex]; }
		} break;				
		case TrafficRoadType.JunctionX:
		{
			if (stateIndex <= m_stateBlockJunctionX.GetUpperBound(0) && pointIndex <= m_stateBlockJunctionX.GetUpperBound(1))
			{ return m_stateBlockJunctionX[stateIndex,pointIndex]; }
		} break;
		}

		return false;
	}
}
