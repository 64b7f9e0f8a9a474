/*
 * Runs A* searches over traffic tiles that link to at most four neighbours, with every tile id
 * indexing fixed 1000-entry arrays. Tiles come from SetPathfindInfo and costs from the cost
 * setters. FindPath pops the lowest costF from a binary min-heap, while m_nodeStateListGrid marks
 * each tile unseen, open or closed. On success each reached tile keeps its father, so callers
 * follow GetFatherIndex from the destination back to the start, whose father is itself. Each
 * search overwrites the last one.
 */
using System;
using UnityEngine;

public class PathFindManager : MonoSingleton<PathFindManager>
{
	private const byte m_nodeStateNone       = 0;
	private const byte m_nodeStateOpenList   = 1;
	private const byte m_nodeStateClosedList = 2;

	private int m_numberOfTiles;

	private TrafficManager.PFTrafficTileInfo[] m_grid = new TrafficManager.PFTrafficTileInfo[1000];
	private byte[]       m_nodeStateListGrid = new byte[1000];
	/// <summary>
	/// Open list as a min-heap of tile ids in a 0-based array. Each tile's binaryHeapIndex mirrors
	/// its slot so that UpdateBinaryHeap can find it.
	/// </summary>
	private int[]        m_binaryHeap = new int[1000];
	private int          m_openListNumNodes;
	
	private int m_startTileId;
	private int m_destinationTileId;
	
	private Vector3 m_startTilePosition;
	private Vector3 m_endTilePosition;

	protected override void OnAwake()
	{
	}
	
	public int GetFatherIndex( int tileId )
	{
		return m_grid[tileId].fatherIndex;
	}

	public void SetTileCost( int tileId, float cost )
	{
		m_grid[tileId].terrainCost = cost;
	}
	
	/// <summary>
	/// A negative cost marks a tile that CheckNeighbor skips, and this variant keeps such tiles
	/// blocked.
	/// </summary>
	public void SetTileCostIfValid( int tileId, float cost )
	{
		if( m_grid[tileId].terrainCost >= 0 )
		{
			m_grid[tileId].terrainCost = cost;
		}
	}
	
	/// <summary>
	/// Replaces tiles 0 to numberOfTiles-1 with fresh entries that hold only size, centre and
	/// links, so costs set earlier for those ids are lost. Set costs after this call.
	/// </summary>
	public void SetPathfindInfo( TrafficManager.PFTrafficTileInfo[] tilesArray, int numberOfTiles )
	{
		for( int i = 0; i < numberOfTiles; i++ )
		{
			m_grid[i] = new TrafficManager.PFTrafficTileInfo();
			m_grid[i].averageSize     = tilesArray[i].averageSize;
			m_grid[i].centerPositionX = tilesArray[i].centerPositionX;
			m_grid[i].centerPositionZ = tilesArray[i].centerPositionZ;
			m_grid[i].linkTileId1     = tilesArray[i].linkTileId1;
			m_grid[i].linkTileId2     = tilesArray[i].linkTileId2;
			m_grid[i].linkTileId3     = tilesArray[i].linkTileId3;
			m_grid[i].linkTileId4     = tilesArray[i].linkTileId4;
		}
		
		m_numberOfTiles = numberOfTiles;
	}

	private void SwapBinaryHeapItems( int index1, int index2 )
	{
		int tmpTileId  = m_binaryHeap[index1];
		int tmpTileId2 = m_binaryHeap[index2];
		
		m_binaryHeap[index1] = tmpTileId2;
		m_binaryHeap[index2] = tmpTileId;
		
		m_grid[tmpTileId2].binaryHeapIndex = index1;
		m_grid[tmpTileId].binaryHeapIndex  = index2;
	}

	/// <summary>
	/// Expects the tile to go into slot m_openListNumNodes before the caller increments it. It
	/// sifts up with 1-based positions, where slot i-1 has parent slot i/2-1: slot 4 (i = 5) is
	/// compared with slot 1. Ties also swap.
	/// </summary>
	private void InsertNodeInBinaryHeap( int nodeIndex )
	{
		m_binaryHeap[m_openListNumNodes]                    = nodeIndex;
		m_grid[nodeIndex].binaryHeapIndex = m_openListNumNodes;
		
		int i = m_openListNumNodes+1;
		while( i != 1 )
		{
			int childIndex  = i-1;
			int parentIndex = i / 2 - 1;
			
			if( m_grid[m_binaryHeap[childIndex]].costF <= m_grid[m_binaryHeap[parentIndex]].costF )
			{
				SwapBinaryHeapItems( childIndex, parentIndex );
				i = i / 2;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Takes slot 0, moves the last item to the root and sifts it down. A node at 1-based position
	/// p has children in slots 2p-1 and 2p, so the root compares slots 1 and 2. The count is left
	/// for PutInClosedList to decrement.
	/// </summary>
	private int RemoveNodeFromBinaryHeap()
	{
		int nodeIndex    = m_binaryHeap[0];

		int itemCount    = m_openListNumNodes-1;
		
		if( itemCount == 0 )
		{
			return nodeIndex;
		}
		
		m_binaryHeap[0]                     = m_binaryHeap[itemCount];
		m_grid[m_binaryHeap[0]].binaryHeapIndex = 0;
		int indexPos = 1;
		while( true )
		{
			int parentPos    = indexPos;
			int leftChildPos = ( 2 * parentPos );
			
			if( leftChildPos+1 <= itemCount )
			{
				if( m_grid[m_binaryHeap[parentPos-1]].costF >= m_grid[m_binaryHeap[leftChildPos-1]].costF )
				{
					indexPos = leftChildPos;
				}
				
				if( m_grid[m_binaryHeap[indexPos-1]].costF >= m_grid[m_binaryHeap[leftChildPos]].costF )
				{
					indexPos = leftChildPos+1;
				}
			}
			else if( leftChildPos <= itemCount )
			{
				if( m_grid[m_binaryHeap[parentPos-1]].costF >= m_grid[m_binaryHeap[leftChildPos-1]].costF )
				{
					indexPos = leftChildPos;
				}
			}
			
			if( indexPos != parentPos )
			{
				SwapBinaryHeapItems( parentPos-1, indexPos-1 );
			}
			else
			{
				break;
			}
		}
		
		return nodeIndex;
	}

	/// <summary>
	/// Sifts a tile up from its slot after its costF drops. Callers only ever lower it, so no
	/// sift-down is needed.
	/// </summary>
	private void UpdateBinaryHeap( int nodeIndex )
	{
		int i = m_grid[nodeIndex].binaryHeapIndex + 1;
		
		while( i != 1 )
		{
			int childIndex  = i-1;
			int parentIndex = i / 2 - 1;
			
			if( m_grid[m_binaryHeap[childIndex]].costF <= m_grid[m_binaryHeap[parentIndex]].costF )
			{
				SwapBinaryHeapItems( childIndex, parentIndex );
				i = i / 2;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Inserts ten tiles with random costs from 1 to 99, lowers the last slot's cost to 0 and
	/// re-sifts it, then pops all ten. It overwrites costF on tiles 0 to 9.
	/// </summary>
	public void TestBinaryHeap()
	{
		m_openListNumNodes                    = 0;
		int numberOfItems = 10;
		
		for( int i = 0; i < numberOfItems; i++ )
		{
			int cost = UnityEngine.Random.Range( 1, 100 );
			m_grid[i].costF = ( short )cost;
			
			InsertNodeInBinaryHeap( i );
			m_openListNumNodes++;
			for( int j = 0; j < m_openListNumNodes; j++ )
			{
			}
		}
		
		m_grid[m_binaryHeap[m_openListNumNodes-1]].costF = 0;
		UpdateBinaryHeap( m_binaryHeap[m_openListNumNodes-1] );
		
		for( int j = 0; j < m_openListNumNodes; j++ )
		{
		}
		
		for( int i = 0; i < numberOfItems; i++ )
		{
			int id = RemoveNodeFromBinaryHeap();
			m_openListNumNodes--;
		}
	}

	/// <summary>
	/// Mixes straight-line and Manhattan distance on XZ to the destination centre: dx 3 and dz 4
	/// give 0.1 × 5 + 0.9 × 7 = 6.8.
	/// </summary>
	private float DistanceHeuristic( int tileId )
	{
		float distX = m_endTilePosition.x - m_grid[tileId].centerPositionX; 
		float distZ = m_endTilePosition.z - m_grid[tileId].centerPositionZ; 
		
	   //Diagonal distance		
		float distance = 0.1f * Mathf.Sqrt( (distX * distX) + ( distZ * distZ) ) + 
						( ( Mathf.Abs( distX ) + Mathf.Abs( distZ ) ) * 0.9f );
		return distance;
	}

	private void AddNodeToOpenList( int nodeIndex )
	{
		m_nodeStateListGrid[nodeIndex] = m_nodeStateOpenList;
		InsertNodeInBinaryHeap( nodeIndex );
		m_openListNumNodes++;
	}

	private void PutInClosedList( int nodeIndex )
	{
		m_nodeStateListGrid[nodeIndex] = m_nodeStateClosedList;
		m_openListNumNodes--;
	}

	/// <summary>
	/// The step cost is half of each tile's averageSize plus the neighbour's terrainCost, added to
	/// the father's costG: sizes 10 and 6 with terrainCost 2 add 5 + 3 + 2 = 10. A cheaper route
	/// re-sifts an open tile and reopens a closed one, so the saving reaches its neighbours.
	/// </summary>
	private void CheckNeighbor( int nodeIndex, int fatherIndex, float fatherHalfCost )
	{
		TrafficManager.PFTrafficTileInfo nodeInfo = m_grid[nodeIndex];
		
		if( nodeInfo.terrainCost < 0 )
		{
			return;
		}
		
		float costG = fatherHalfCost + ( nodeInfo.averageSize * 0.5f );
		costG += nodeInfo.terrainCost;

		switch( m_nodeStateListGrid[nodeIndex] )
		{
			case m_nodeStateNone:
				nodeInfo.fatherIndex = fatherIndex;
				nodeInfo.costG = m_grid[fatherIndex].costG + costG;
				nodeInfo.costH = DistanceHeuristic( nodeIndex );
				nodeInfo.costF = nodeInfo.costG + nodeInfo.costH;
				
				AddNodeToOpenList( nodeIndex );
				break;

			case m_nodeStateOpenList:
				float newCost = m_grid[fatherIndex].costG + costG;
				if( newCost < nodeInfo.costG )
				{
					nodeInfo.costG = newCost;
					nodeInfo.costF = newCost + nodeInfo.costH;
					nodeInfo.fatherIndex = fatherIndex;
					UpdateBinaryHeap( nodeIndex );
				}
				break;
			
			case m_nodeStateClosedList:
				float newCost2 = m_grid[fatherIndex].costG + costG;
				if( newCost2 < nodeInfo.costG )
				{
					nodeInfo.costG = newCost2;
					nodeInfo.costF = newCost2 + nodeInfo.costH;
					nodeInfo.fatherIndex = fatherIndex;
					AddNodeToOpenList( nodeIndex );
				}
				break;
		}
	}
	
	/// <summary>
	/// The first negative link stops the scan, so valid links must come first. A tile with link 1
	/// at -1 and link 2 at 5 never reaches tile 5.
	/// </summary>
	private void PutNeighborsInOpenList( int fatherIndex )
	{	
		TrafficManager.PFTrafficTileInfo fatherInfo = m_grid[fatherIndex];
		
		float fatherHalfAverageSize = fatherInfo.averageSize * 0.5f;
		
		if( fatherInfo.linkTileId1 >= 0 )
		{			
			CheckNeighbor( fatherInfo.linkTileId1, fatherIndex, fatherHalfAverageSize );
		
			if( fatherInfo.linkTileId2 >= 0 )
			{
				CheckNeighbor( fatherInfo.linkTileId2, fatherIndex, fatherHalfAverageSize );
				
				if( fatherInfo.linkTileId3 >= 0 )
				{
					CheckNeighbor( fatherInfo.linkTileId3, fatherIndex, fatherHalfAverageSize );
					
					if( fatherInfo.linkTileId4 >= 0 )
					{
						CheckNeighbor( fatherInfo.linkTileId4, fatherIndex, fatherHalfAverageSize );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fails without searching when no tiles are loaded or when start equals destination. The
	/// destination counts as reached only when it is popped, so a cheaper route found while it is
	/// still open can replace its father. An emptied open list means the destination is
	/// unreachable.
	/// </summary>
	public bool FindPath( int startTileId, int destinationTileId, Vector3 startPosition, Vector3 endPosition )
	{
		if( m_numberOfTiles <= 0 )
		{
			return false;
		}
		
		if( startTileId == destinationTileId )
		{
			return false;
		}
		
		m_startTileId             = startTileId;
		m_destinationTileId       = destinationTileId;
		
		m_endTilePosition = new Vector3( m_grid[m_destinationTileId].centerPositionX, 0.0f, m_grid[m_destinationTileId].centerPositionZ );
		
		m_openListNumNodes  = 0;

		System.Array.Clear( m_nodeStateListGrid, 0, m_numberOfTiles );
		
		m_grid[m_startTileId].fatherIndex = m_startTileId;
		m_grid[m_startTileId].costG       = 0.0f;
		m_grid[m_startTileId].costH       = DistanceHeuristic( m_startTileId );
		m_grid[m_startTileId].costF       = m_grid[m_startTileId].costH;
		
		AddNodeToOpenList( m_startTileId );
		
		while( m_openListNumNodes > 0 )
		{
			int tileId = RemoveNodeFromBinaryHeap();
			PutInClosedList( tileId );
			
			if( tileId == m_destinationTileId )
			{
				return true;
			}
			
			PutNeighborsInOpenList( tileId );
		}

		return false;
	}

	/// <summary>
	/// Repeats the same search and returns the last result, or false when tests is zero or less.
	/// </summary>
	public bool TestPathfind( int startTileId, int destinationTileId, Vector3 startPosition, Vector3 endPosition, int tests )
	{
		bool b = false;
		
		for( int i = 0; i < tests; i++ )
		{
			b = FindPath( startTileId, destinationTileId, startPosition, endPosition );
		}
		
		return b;
	}
	
}
