using UnityEngine;

/// <summary>
/// This component implements the random decal generation for missions. It divides the map (cTileSize units, configurable) in blocks, 
/// and will create the decals whenever the player get near one, removing them when it goes outside the range.
/// It also allows you to define a series of blocks to be skipped.
/// </summary>
/// <remarks>
/// This component was meant to use it with a proper design by having in mind circular mission areas, therefore its design
/// and parameters make it work better for these circular areas. If used for any other area, then it will need iterations
/// to adjust it to proper parameters and areas.
/// </remarks>
public class RandomDecalsManager : MonoSingleton<RandomDecalsManager>
{
    /// <summary>
    /// Tile edge in world units on X and Z. A 20x20 district covers 400x400 units, starting at this
    /// transform's position and extending toward +X and +Z.
    /// </summary>
    private const float cTileSize = 20;

    /// <summary>
    /// Marks "no activation tile". The starting area uses it, so the first Update that has a player
    /// always sees a change of tile and spawns decals.
    /// </summary>
    private static TileCoords cInvalidTile = new TileCoords(-1, -1);

    #region ExcludedArea
    /// <summary>
    /// How a excluded (no decals created) area is defined. Areas are defined in terms of tiles
    /// (each tile has a cTileSize unities size), and must be contained inside the bounds.
    /// </summary>
    [System.Serializable]
    struct ExcludedArea
    {
        public TileCoords Origin;
        /// <summary>
        /// Always use positive values. 
        /// </summary>
        public TileCoords Size;
    }

    [SerializeField]
    private ExcludedArea[] m_excludedAreas;
    #endregion

    #region TileCoords
    /// <summary>
    /// Simple class to define tile coordinates.
    /// </summary>
    [System.Serializable]
    private struct TileCoords
    {
        public int x;
        public int y;

        public TileCoords (int newX, int newY)
        {
            x = newX;
            y = newY;
        }

        public override bool Equals(object obj)
        {
            if (obj is TileCoords)
            {
                return this == (TileCoords)obj;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Matches Equals, which compares x and y. Tiles with x in 0..999 get distinct hashes,
            // e.g. (5,3) gives 3005.
            return (1000 * y + x);
        }

        public override string ToString()
        {
            return x.ToString() + "," + y.ToString();
        }

        public static bool operator ==(TileCoords a, TileCoords b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(TileCoords a, TileCoords b)
        {
            return !(a == b);
        }
    }
    #endregion

    #region ActivationArea
    /// <summary>
    /// Contains the tiles that are activated currently. Given the position of the player we are going to deactivate
    /// the decals for the tiles that are inside this area, and destroy the ones that are outside.
    /// </summary>
    private class ActivationArea
    {
        /// <summary>
        /// Radius in tiles. The active tiles are those with |dx|+|dy| &lt;= 3, which is 25 tiles
        /// forming a diamond inside a 7x7 bounding square.
        /// </summary>
        private const int cActivationAreaBoundsSize = 3;

        private TileCoords mActivationTile = cInvalidTile;
        private TileCoords mMinBounds = cInvalidTile;
        private TileCoords mMaxBounds = cInvalidTile;

        public ActivationArea (TileCoords activationTile)
        {
            mActivationTile = activationTile;

            // If the new activation tile is invalid, then all current tiles are considered 
            // outside the area so we want to remove the decals in all of them.
            if (mActivationTile == cInvalidTile)
            {
                // Bounds of -1 are never iterated, because UpdateActiveTiles skips both loops when
                // the activation tile is invalid.
                mMinBounds = cInvalidTile;
                mMaxBounds = cInvalidTile;
            }
            else // The tiles in this area will be the ones in which we are going to generate new decals.
            {
                // The bounding square is clamped to the matrix so the loops always index
                // m_tilesMatrix in range. For example, tile (1,18) in a 20x20 district gives min
                // (0,15) and max (4,19).
                var instance = Instance;
                mMinBounds.x = Mathf.Max(mActivationTile.x - cActivationAreaBoundsSize, 0);
                mMinBounds.y = Mathf.Max(mActivationTile.y - cActivationAreaBoundsSize, 0);
                
                mMaxBounds.x = Mathf.Min(mActivationTile.x + cActivationAreaBoundsSize, instance.m_districtSizeInTiles.x - 1);
                mMaxBounds.y = Mathf.Min(mActivationTile.y + cActivationAreaBoundsSize, instance.m_districtSizeInTiles.y - 1);
            }
        }

        public TileCoords ActivationTile { get { return mActivationTile; } }
        public TileCoords MinBounds { get { return mMinBounds; } }
        public TileCoords MaxBounds { get { return mMaxBounds; } }

        /// <summary>
        /// Checks if a tile is active or outside the active area.
        /// </summary>
        public bool IsInActiveArea(int tileX, int tileY)
        {
            // For no square regions we are going to use the sum of the absolute differences.
            var radius = Mathf.Abs(tileX - mActivationTile.x) + Mathf.Abs(tileY - mActivationTile.y);
            // No bounds check is done here. Callers only pass tiles from inside
            // MinBounds..MaxBounds.
            return radius <= cActivationAreaBoundsSize;
        }
    }
    #endregion

    #region TileDecals
    /// <summary>
    /// Part of the tiles matrix, stores the decal generation logic.
    /// </summary>
    private class TileDecals
    {
        private bool mIsActive;

        private Vector3[] mPositions;
        private Quaternion[] mOrientations;
        private GameObject[] mInstances;
        private int[] mDecalIndices;

        public TileDecals() { }

        /// <summary>
        /// Checks if this tile already has decals active or not.
        /// </summary>
        public bool IsActive() { return mIsActive; }

        /// <summary>
        /// Pre-calculates decal positions using the density passed for the mission.
        /// </summary>
        public void PrecacheDecalPositions(float density, Vector3 tileWorldPos, PoolSystem.PoolHandler[] pools)
        {
            // The fractional part is rounded at random, so the mean count equals the density. With
            // 2.3, the tile gets 2 decals, plus a third with probability 0.3. A density of 0 gives
            // empty arrays, but the tile is still marked active.
            int decalsInTile = (int)density;
            if (UnityEngine.Random.value < (density - decalsInTile))
            {
                ++decalsInTile;
            }

            mPositions = new Vector3[decalsInTile];
            mOrientations = new Quaternion[decalsInTile];
            mInstances = new GameObject[decalsInTile];
            mDecalIndices = new int[decalsInTile];

            var decalTypesCount = pools.Length;

            for (int i = 0; i < decalsInTile; ++i)
            {
                // Positions are in world space, anywhere in the square from tileWorldPos to
                // tileWorldPos + cTileSize on X and Z, at a fixed height of 0.1.
                mPositions[i] = new Vector3(UnityEngine.Random.value * cTileSize + tileWorldPos.x, 0.1f, UnityEngine.Random.value * cTileSize + tileWorldPos.z);
                mOrientations[i] = Quaternion.Euler(0, UnityEngine.Random.value * 360, 0);

                // The int overload of Range excludes its max, so indices run from 0 to
                // pools.Length - 1.
                mDecalIndices[i] = UnityEngine.Random.Range(0, decalTypesCount);
            }
        }

        /// <summary>
        /// Creates the decals from the pools passed in the passed parent component, and given the tile world position.
        /// </summary>
        public void SpawnDecals(float density, PoolSystem.PoolHandler[] pools, GameObject parent, Vector3 tileWorldPos)
        {
            // Spawning again while active is a no-op, so an already active tile never takes a
            // second set of instances.
            if (mIsActive) return;

            mIsActive = true;

            // Positions are computed only on first spawn and then reused. A tile shows the same
            // layout each time it comes back into range, and later density changes do not affect
            // it.
            if (mPositions == null)
            {
                PrecacheDecalPositions(density, tileWorldPos, pools);
            }

            for (int i = 0; i < mPositions.Length; ++i)
            {
                var decal = pools[mDecalIndices[i]].GetInstance();
                decal.transform.parent = parent.transform;
                decal.transform.position = mPositions[i];
                decal.transform.rotation = mOrientations[i];
                mInstances[i] = decal;
            }
        }

        /// <summary>
        /// Removes all the decals from this tile.
        /// </summary>
        public void RemoveDecals()
        {
            if (!mIsActive) return;

            mIsActive = false;

            // Instances are only deactivated. mInstances keeps the references until the next spawn
            // overwrites them.
            foreach (var decal in mInstances)
            {
                decal.SetActive(false);
            }
        }
    }
    #endregion

    private TileDecals[,] m_tilesMatrix;
    private PoolSystem.PoolHandler[] m_decalPoolHandlers;
    
    [SerializeField]
    private GameObject[] m_decalPrefabs;
    
    [SerializeField]
    private float m_activationDistance = 20;
    
    [SerializeField]
    private float m_decalsDensity = 10;

    [SerializeField]
    private TileCoords m_districtSizeInTiles = new TileCoords(20, 20);

    /// <summary>
    /// Starts invalid so the first player position always counts as a new tile.
    /// </summary>
    private ActivationArea mActivationArea = new ActivationArea(cInvalidTile);

    void Start ()
    {
        // One handler per prefab, at the same index as in m_decalPrefabs. This is the index stored
        // in mDecalIndices.
        m_decalPoolHandlers = new PoolSystem.PoolHandler[m_decalPrefabs.Length];
        for (int i = 0; i < m_decalPrefabs.Length; ++i)
        {
            m_decalPoolHandlers[i] = PoolSystem.PoolManager.Instance.GetPoolHandler(m_decalPrefabs[i]);
        }

        CreateTilesMatrix();
    }

    private void OnDrawGizmosSelected()
    {
        // Draw an origin cube and the bounds
        Vector3 districtSize = new Vector3(m_districtSizeInTiles.x * cTileSize, 1, m_districtSizeInTiles.y * cTileSize);
        // The district extends from the transform toward +X and +Z, so the cube's center is
        // shifted by half the size.
        Vector3 center = transform.position + districtSize * 0.5f;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(center, districtSize);

        foreach (var excluded in m_excludedAreas)
        {
            Vector3 excludedAreaSize = new Vector3(excluded.Size.x * cTileSize, 1, excluded.Size.y * cTileSize);
            Vector3 excludedAreaCenter = new Vector3(excluded.Origin.x, 0, excluded.Origin.y) * cTileSize + transform.position + excludedAreaSize * 0.5f;

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(excludedAreaCenter, excludedAreaSize);
        }
    }

    void Update()
    {
        // Without a player transform nothing changes, and the current decals stay as they are.
        if (MissionHandler.s_playerTransform == null) return;

        CheckActivationTile();
    }

    /// <summary>
    /// Creates all the tiles and then processes the excluded areas, making the tiles inside
    /// invalid (null), so no decals are generated there.
    /// </summary>
    private void CreateTilesMatrix()
    {
        int xSize = m_districtSizeInTiles.x;
        int ySize = m_districtSizeInTiles.y;

        bool[,] excludedMatrix = new bool[xSize, ySize];
        foreach (var excluded in m_excludedAreas)
        {
            for (int x = 0; x < excluded.Size.x; ++x)
            {
                for (int y = 0; y < excluded.Size.y; ++y)
                {
                    // Clamp to final tile if inexact amounts were defined.
                    var tileX = Mathf.Clamp(excluded.Origin.x + x, 0, m_districtSizeInTiles.x - 1);
                    var tileY = Mathf.Clamp(excluded.Origin.y + y, 0, m_districtSizeInTiles.y - 1);
                    excludedMatrix[tileX, tileY] = true;
                }
            }
        }

        m_tilesMatrix = new TileDecals[xSize, ySize];
        for (int x = 0; x < xSize; ++x)
            for (int y = 0; y < ySize; ++y)
            {
                // Excluded tiles stay null, and every loop over the matrix checks for null before
                // use.
                if (!excludedMatrix[x, y])
                {
                    m_tilesMatrix[x, y] = new TileDecals();
                }
            }
    }

    /// <summary>
    /// Gets the current tile according to the player position.
    /// </summary>
    private void CheckActivationTile()
    {
        var playerPosition = MissionHandler.s_playerTransform.position;

        // We use center cast position as a base, for that ahead of the player we use the camera direction ignoring the y direction.
        var cameraForward = Camera.main.transform.forward;
        // Flattened onto the XZ plane, so the cast point depends only on the horizontal heading.
        cameraForward.y = 0;

        // If you are directly looking up or down...
        if (cameraForward.magnitude <= float.Epsilon)
        {
            // When looking straight up or down, the camera's up vector is horizontal and gives the
            // heading instead.
            cameraForward = Camera.main.transform.up;
            cameraForward.y = 0;
        }
        cameraForward.Normalize();

        // The cast point is m_activationDistance ahead of the player. With the default of 20, that
        // is one tile ahead.
        var castPosition = playerPosition + cameraForward * m_activationDistance;
        var tileCoords = WorldPosToTile(castPosition);

        // While the cast point stays in the same tile, the per-frame cost is a single tile lookup.
        if (tileCoords == mActivationArea.ActivationTile) return; // No need for changes.

        UpdateActiveTiles(tileCoords);
    }

    /// <summary>
    /// Handles the actual logic to create tiles when entering the active area and hiding the ones that are already out of it.
    /// </summary>
    private void UpdateActiveTiles(TileCoords newActivationTile)
    {
        var newActivationArea = new ActivationArea(newActivationTile);

        // Remove future outside tiles first.
        if (mActivationArea.ActivationTile != cInvalidTile)
        {
            // We are gonna navigate into the bounding square of tiles, which can extend beyond the active area, so we 
            // remove all future outside ones on the "remove loop" and then on the "create loop" loop all the future active
            // ones.
            for (int currTileX = mActivationArea.MinBounds.x; currTileX <= mActivationArea.MaxBounds.x; ++currTileX)
                for (int currTileY = mActivationArea.MinBounds.y; currTileY <= mActivationArea.MaxBounds.y; ++currTileY)
                {
                    if (m_tilesMatrix[currTileX, currTileY] != null && !newActivationArea.IsInActiveArea(currTileX, currTileY))
                    {
                        m_tilesMatrix[currTileX, currTileY].RemoveDecals();
                    }
                }
        }

        // Must be assigned after the remove loop, which walks the old bounds and tests each tile
        // against the new area.
        mActivationArea = newActivationArea;

        // No need to activate anything in an invalid area, this may legit happen for instance if the player is out of bounds.
        // Better testing each tile check at each update than always checking if the tile get out of the bounds.
        if (newActivationTile == cInvalidTile) return;

        // The decal density is scaled by the district's crime rate as a percentage.
        var crimeRate = PlayerStatsManager.Instance.GetCrimeRate(GameManager.Instance.GetCurrentDriveMissionDistrict());
        // For example, a density of 10 at a 35 crime rate gives 3.5 decals per tile. This only
        // applies to tiles whose positions are not cached yet.
        var density = m_decalsDensity * crimeRate / 100;

        for (int currTileX = mActivationArea.MinBounds.x; currTileX <= mActivationArea.MaxBounds.x; ++currTileX)
            for (int currTileY = mActivationArea.MinBounds.y; currTileY <= mActivationArea.MaxBounds.y; ++currTileY)
            {
                if (m_tilesMatrix[currTileX, currTileY] != null && mActivationArea.IsInActiveArea(currTileX, currTileY))
                {
                    // If the tile is already active it will not generate the decals again.
                    m_tilesMatrix[currTileX, currTileY].SpawnDecals(density, m_decalPoolHandlers, gameObject, TilePosToWorld(currTileX, currTileY));
                }
            }
    }

    private TileCoords WorldPosToTile(Vector3 position)
    {
        // The int cast truncates toward zero. Positions outside the district clamp onto the border
        // tiles, so the player keeps an activation tile while out of bounds. An offset of 45 units
        // maps to tile 2.
        return new TileCoords(Mathf.Clamp((int)((position.x - transform.position.x) / cTileSize), 0, m_districtSizeInTiles.x - 1),
            Mathf.Clamp((int)((position.z - transform.position.z) / cTileSize), 0, m_districtSizeInTiles.y - 1));
    }

    private Vector3 TilePosToWorld(int tileX, int tileY)
    {
        // Returns the tile's minimum corner, at height 0.
        return new Vector3(tileX * cTileSize + transform.position.x, 0, tileY * cTileSize + transform.position.z);
    }
}
