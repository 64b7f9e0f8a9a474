/*
 * Gives mission objectives HUD arrows and cached routes to targets. Arrows are stored by target
 * id, and each target id keeps one PathfindResult that GetPath reuses while the player's tile lies
 * on it and the target is still on its last tile. Otherwise NewFoundPath runs PathFindManager,
 * rebuilds the tile list from the end by parent links, and PathDisplayer builds a mesh for it.
 * GetPathfoundPosition turns a route into the centre of the next tile to head for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TrackableMissionObjective : MissionObjective
{
    /// <summary>
    /// Arrow objects by target id, filled and cleared by subclasses.
    /// </summary>
    protected Dictionary<int, GameObject> m_indexArrow = new Dictionary<int, GameObject>();
    protected Dictionary<int, TrafficManager.PathfindResult> m_id2TargetPath = new Dictionary<int, TrafficManager.PathfindResult>();

    private TrafficManager.PathfindResult NewFoundPath(int targetId, int startTileId, int endTileId, Vector3 startPos, Vector3 endPos)
    {
        // Negative tile ids, or a start already on the end tile, give no path.
        if (startTileId < 0 || endTileId < 0 || startTileId == endTileId)
            return null;
        var pathFound = MonoSingleton<PathFindManager>.Instance.FindPath(startTileId, endTileId, startPos, endPos);
        if (!pathFound)
        {
            return null;
        }

        TrafficManager.PathfindResult pathFoundResult;
        
        // A cached result object is refilled in place rather than replaced.
        if (m_id2TargetPath.TryGetValue(targetId, out pathFoundResult))
        {
            pathFoundResult.tileIdList.Clear();
            if (!pathFoundResult.isValid)
                pathFoundResult.isValid = true;
            if (pathFoundResult.vehicleId != targetId)
                pathFoundResult.vehicleId = targetId;
                
        }
        else
        {
            pathFoundResult = new TrafficManager.PathfindResult();
            pathFoundResult.isValid = true;
            pathFoundResult.vehicleId = targetId;
            m_id2TargetPath[targetId] = pathFoundResult;
        }
        pathFoundResult.startPos = startPos;
        pathFoundResult.targetPos = endPos;
        pathFoundResult.tileIdList.Add(endTileId);
        var targetTileId = endTileId;
        // Walks parent links back from the end tile, inserting at the front so the list runs from
        // start to end; with start 4 and parents 9, 7, 4 it grows [9], [7,9], [4,7,9].
        do
        {
            targetTileId = MonoSingleton<PathFindManager>.Instance.GetFatherIndex(targetTileId);
            pathFoundResult.tileIdList.Insert(0, targetTileId);
        } while(targetTileId != startTileId);

        return pathFoundResult;
    }
    
    public TrafficManager.PathfindResult GetPath(Vector3 sourcePos, Vector3 targetPos, int targetId)
    {
        var sourceTileId = MonoSingleton<TrafficManager>.Instance.GetTileAtPos(sourcePos);
        TrafficManager.PathfindResult pathFoundResult = null;
        if (m_id2TargetPath.TryGetValue(targetId, out pathFoundResult))
        {
            // A cached route still serves while the source tile is on it and its last tile is the
            // target's tile.
            if (pathFoundResult.tileIdList.Contains(sourceTileId) &&
                pathFoundResult.tileIdList[pathFoundResult.tileIdList.Count - 1] == MonoSingleton<TrafficManager>.Instance.GetTileAtPos(targetPos))
            {
                return pathFoundResult;
            }

            // When recomputing fails, the old entry stays in the cache and null is returned.
            pathFoundResult = NewFoundPath(targetId, sourceTileId, MonoSingleton<TrafficManager>.Instance.GetTileAtPos(targetPos), sourcePos, targetPos);
            if (pathFoundResult != null)
                MonoSingleton<PathDisplayer>.Instance.BuildFoundPathMesh (pathFoundResult);
            return pathFoundResult;
        }

        pathFoundResult = NewFoundPath(targetId, sourceTileId, MonoSingleton<TrafficManager>.Instance.GetTileAtPos(targetPos), sourcePos, targetPos);
        if (pathFoundResult != null)
            MonoSingleton<PathDisplayer>.Instance.BuildFoundPathMesh(pathFoundResult);
        
        return pathFoundResult;
    }

    public TrafficManager.PathfindResult GetPath(int targetId)
    {
        return GetPath(MissionHandler.s_playerTransform.position, MonoSingleton<TrafficManager>.Instance.getVehiclePosition(targetId), targetId);
    }

    public Vector3 GetPathfoundPosition(Vector3 sourcePos, Vector3 targetPos, int targetId)
    {
        var path = GetPath(sourcePos, targetPos, targetId);
        if (path == null)
        {
            return targetPos;
        }

        var sourceTileIndex = path.tileIdList.IndexOf(MonoSingleton<TrafficManager>.Instance.GetTileAtPos(sourcePos));
        // Falls back to the target itself when there is no route, the source tile is off the
        // route, or it is the last tile; with [4,7,9] a source on tile 4 heads for tile 7's
        // centre, one on tile 9 gets targetPos.
        if (0 > sourceTileIndex
            || path.tileIdList.Count == 1 + sourceTileIndex)
        {
            return targetPos;
        }

        var nextTile = MonoSingleton<TrafficManager>.Instance.GetTrafficTileInfo(path.tileIdList[sourceTileIndex + 1]);

        return nextTile.bounds.center;
    }

    public Vector3 GetPathfoundPosition(Vector3 sourcePos, int targetId)
    {
        var targetPos = MonoSingleton<TrafficManager>.Instance.getVehiclePosition(targetId);
        return GetPathfoundPosition(sourcePos, targetPos, targetId);
    }
}
