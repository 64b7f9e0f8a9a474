/*
 * Handles traffic light timing, junction and road-type lookups, mapping world positions to grid
 * tiles and path points, building sub-points along curved and diagonal tiles, and setting up
 * vehicles. UpdateTrafficLightState counts each active light down, moves it to its next state and
 * writes the resulting block flags onto the tile's path points through SetTilePointsLightState.
 * CheckTrafficLightBlockState later reads those flags and can also look ahead to the light's next
 * state. Position queries turn x/z into grid columns and rows, measured from the level bounds
 * minimum in tile-sized steps, clamp them and read m_matrixTileId. Vehicle setup fills the
 * m_trafficVehicleArray slot at index m_trafficVehicleCounter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class TrafficManager : MonoSingleton<TrafficManager>
{
    /// <summary>
    /// Decides whether a vehicle must stop at a point. The checks run cheapest first: the stored
    /// light flag, then whether any active light is attached, then the global stop, then a
    /// look-ahead to the next light state.
    /// </summary>
    private bool CheckTrafficLightBlockState(int pointId)
    {
        if (m_trafficPointGlobalArray[pointId].blockedByTrafficLight)
        {
            return true;
        }

        // A negative id means no light controls this point, so the point is never blocked by a
        // light.
        int trafficLightId = m_trafficPointGlobalArray[pointId].trafficLightId;
        if (trafficLightId < 0 || !m_trafficLightArray[trafficLightId].isActive)
        {
            return false;
        }

        // When the global stop is on, every active light blocks, except lights on ShorcutJunctionT
        // tiles, which fall through to the normal checks.
        if (m_puStopTraffic)
        {
            int tileId = m_trafficLightArray[trafficLightId].trafficTileId;
            if(m_trafficTileArray[tileId].roadType != TrafficRoadType.ShorcutJunctionT)
            {
                return true;
            }
        }

        // If the current time is < 2 secs, check if the crossing will be blocked when the traffic light changes.
        // So the vehicle can slow down smoothly and stop before the crossing, not only when the traffic light state changes.
        if (m_trafficLightArray[trafficLightId].stateTimer <= m_trafficLightSoftBlockTime)
        {
            int tileId          = m_trafficLightArray[trafficLightId].trafficTileId;
            TrafficRoadType roadTypeX   = m_trafficTileArray[tileId].roadType;
            int statIndex       = m_trafficLightArray[trafficLightId].stateIndex;
            // Wraps to the first state after the last one. With 4 states and stateIndex 3, the
            // next index is (3 + 1) % 4 = 0.
            int nextStatIndex   = (statIndex + 1) % GetTrafficLightMaxStates(roadTypeX);
            bool blockStateNext = GetTrafficLightBlockState(pointId, nextStatIndex, roadTypeX);
            if (blockStateNext)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Per-exit lane count for junction tiles, read from the table for the tile's junction kind.
    /// Any other road type gets the default of 2 lanes. exitPointIndex must fall inside the chosen
    /// table.
    /// </summary>
    private int GetJunctionNumberOfLanes(TrafficRoadType roadType, int exitPointIndex)
    {
        int numberOfLanes = 2;

        switch (roadType)
        {
            case TrafficRoadType.JunctionT:         numberOfLanes = m_laneNumberJunctionT[exitPointIndex]; break;
            case TrafficRoadType.ShorcutJunctionT:  numberOfLanes = m_laneNumberJunctionTShort[exitPointIndex]; break;
            case TrafficRoadType.JunctionX:         numberOfLanes = m_laneNumberJunctionX[exitPointIndex]; break;
            default:                                break;
        }

        return numberOfLanes;
    }

    /// <summary>
    /// Per-exit lane spacing for junction tiles, read the same way as the lane count. Any other
    /// road type gets the default of 4.0.
    /// </summary>
    private float GetJunctionLaneDistance(TrafficRoadType roadType, int exitPointIndex)
    {
        float distanceBetweenLanes = 4.0f;

        switch (roadType)
        {
            case TrafficRoadType.JunctionT:         distanceBetweenLanes = m_laneDistanceJunctionT[exitPointIndex]; break;
            case TrafficRoadType.ShorcutJunctionT:  distanceBetweenLanes = m_laneDistanceJunctionTShort[exitPointIndex]; break;
            case TrafficRoadType.JunctionX:         distanceBetweenLanes = m_laneDistanceJunctionX[exitPointIndex]; break;
            default:                                break;
        }

        return distanceBetweenLanes;
    }

    /// <summary>
    /// Advances every active light by dt, with at most one state change per light per call, even
    /// when dt is longer than a whole state.
    /// </summary>
    private void UpdateTrafficLightState(float dt)
    {
        for(int trafficLightCounter = 0; trafficLightCounter < this.m_trafficLightCounter; trafficLightCounter++)
        {
            if (!m_trafficLightArray[trafficLightCounter].isActive)
            {
                continue;
            }

            // The timer carries any overshoot into the next state because the new state time is
            // added, not assigned. For example, a timer of 0.1 with dt 0.3 reaches -0.2, and a
            // next state time of 5 leaves 4.8.
            m_trafficLightArray[trafficLightCounter].stateTimer -= dt;
            if (m_trafficLightArray[trafficLightCounter].stateTimer > 0.0f)
            {
                continue;
            }

            int tileId = m_trafficLightArray[trafficLightCounter].trafficTileId;
            TrafficRoadType roadType = m_trafficTileArray[tileId].roadType;

            m_trafficLightArray[trafficLightCounter].stateIndex++;
            int maxStates = GetTrafficLightMaxStates(roadType);
            if (m_trafficLightArray[trafficLightCounter].stateIndex >= maxStates)
            {
                m_trafficLightArray[trafficLightCounter].stateIndex = 0;
            }
            m_trafficLightArray[trafficLightCounter].stateTimer += GetTrafficLightStateTime(roadType, m_trafficLightArray[trafficLightCounter].stateIndex);

            // The point flags must be refreshed right after the state changes, because
            // CheckTrafficLightBlockState reads blockedByTrafficLight before anything else.
            SetTilePointsLightState(tileId, roadType, m_trafficLightArray[trafficLightCounter].stateIndex);
        }
    }

    /// <summary>
    /// Writes the block flag for the given light state onto each point of the tile's first two
    /// paths. Points beyond two paths are skipped by the continue.
    /// </summary>
    private void SetTilePointsLightState(int tileId, TrafficRoadType roadType, int stateIndex)
    {
        // Which paths belong to the tile?
        for (int i = 0; i < m_trafficTileArray[tileId].numberOfPaths; i++)
        {
            int pathId;

            if (i == 0)
            {
                pathId = m_trafficTileArray[tileId].pathId1;
            }
            else if (i == 1)
            {
                pathId = m_trafficTileArray[tileId].pathId2;
            }
            else
            {
                continue;
            }

            // Update the points list for traffic light
            int pathNumberOfPoints = m_trafficPathArray[pathId].numberOfPoints;
            for (int p = 0; p < pathNumberOfPoints; p++)
            {
                int pointIdx = m_trafficPathArray[pathId].firstPointId + p;

                NodeType pointType = m_trafficPointGlobalArray[pointIdx].pointType;
                bool isLinkExit = (pointType == NodeType.ExitJunction);
                if (isLinkExit)
                {
                    // Junction exit points keep their flag unchanged. Only entry and other points
                    // are driven by the light.
                    continue;
                }

                // p is the point's index inside its path, not its global index, so the block
                // lookup is per path position.
                bool blocked = GetTrafficLightBlockState(roadType, stateIndex, p);
                m_trafficPointGlobalArray[pointIdx].blockedByTrafficLight = blocked;
                // A linked point mirrors the flag, so both ends of a link agree on whether traffic
                // may pass.
                if (m_trafficPointGlobalArray[pointIdx].isLinked)
                {
                    int linkPointIdx = m_trafficPointGlobalArray[pointIdx].linkPointId;
                    m_trafficPointGlobalArray[linkPointIdx].blockedByTrafficLight = blocked;
                }
            }
        }
    }

    private bool IsJunctionType(TrafficRoadType roadType)
    {
        return  roadType == TrafficRoadType.JunctionT ||
            roadType == TrafficRoadType.JunctionX ||
            roadType == TrafficRoadType.ShorcutJunctionT;
    }

    private bool IsJunctionType(int pointId)
    {
        TrafficRoadType roadType = GetRoadType(pointId);
        return IsJunctionType(roadType);
    }

    private int GetJunctionExits(TrafficRoadType roadType)
    {
        switch (roadType)
        {
            case TrafficRoadType.JunctionT:         return 3;
            case TrafficRoadType.ShorcutJunctionT:  return 3;
            case TrafficRoadType.JunctionX:         return 4;
            default:                                return 0;
        }
    }

    /// <summary>
    /// Straight kinds without the shortcut variant. IsStraightType below also accepts
    /// ShorcutStraight.
    /// </summary>
    private bool IsNormalStraightType(TrafficRoadType roadType)
    {
        return  roadType == TrafficRoadType.Straight ||
            roadType == TrafficRoadType.StraightBridge ||
            roadType == TrafficRoadType.StraightParkingT;
    }

    private bool IsStraightType(TrafficRoadType roadType)
    {
        return  roadType == TrafficRoadType.Straight ||
            roadType == TrafficRoadType.StraightBridge ||
            roadType == TrafficRoadType.StraightParkingT ||
            roadType == TrafficRoadType.ShorcutStraight;
    }

    /// <summary>
    /// Follows the chain point, then path, then tile to get the road type. It relies on every point
    /// having a valid pathId and every path a valid tile id.
    /// </summary>
    private TrafficRoadType GetRoadType(int pointId)
    {
        int pathId              = m_trafficPointGlobalArray[pointId].pathId;
        int tileId              = m_trafficPathArray[pathId].trafficTileId;
        TrafficRoadType roadType    = m_trafficTileArray[tileId].roadType;
        return roadType;
    }

    /// <summary>
    /// Returns -1 only when the grid has no tiles. Positions outside the level clamp to the edge
    /// tile. Example: with bounds min x 0 and tile size 10, x = 35 gives column 3. The cell itself
    /// may still hold a negative id where a tile has no road.
    /// </summary>
    public int GetTileAtPos(Vector3 position)
    {
        if (this.m_levelTilesInX <= 0 || this.m_levelTilesInZ <= 0)
        {
            return -1;
        }

        // The int cast truncates toward zero, so -0.5 becomes 0, not -1. The clamp then handles
        // anything further out.
        int x_coord = (int)((position.x - this.m_levelBounds.min.x) / m_trafficTileSizeX);
        int z_coord = (int)((position.z - this.m_levelBounds.min.z) / m_trafficTileSizeZ);
        x_coord = Mathf.Clamp(x_coord, 0, this.m_levelTilesInX - 1);
        z_coord = Mathf.Clamp(z_coord, 0, this.m_levelTilesInZ - 1);

        int tileId = this.m_matrixTileId[x_coord, z_coord];

        return tileId;
    }

    /// <summary>
    /// Like GetTileAtPos, but when the cell has no road it tries the four direct neighbours in the
    /// order left, right, lower z, higher z, and returns the first one with a road. Diagonal
    /// neighbours are not checked, and -1 means none of the five cells has a road.
    /// </summary>
    public int GetNearestTileToPos(Vector3 position)
    {
        int x_coord = (int)((position.x - this.m_levelBounds.min.x) / m_trafficTileSizeX);
        int z_coord = (int)((position.z - this.m_levelBounds.min.z) / m_trafficTileSizeZ);
        x_coord = Mathf.Clamp(x_coord, 0, this.m_levelTilesInX - 1);
        z_coord = Mathf.Clamp(z_coord, 0, this.m_levelTilesInZ - 1);

        // If the selected tile has no road, use an adjacent one
        int tileId = this.m_matrixTileId[x_coord, z_coord];
        if(tileId >= 0)
            return tileId;

        if(x_coord > 0)
        {
            tileId = this.m_matrixTileId[x_coord-1, z_coord];
            if(tileId >= 0)
                return tileId;
        }
        if(x_coord < this.m_levelTilesInX-1)
        {
            tileId = this.m_matrixTileId[x_coord+1, z_coord];
            if(tileId >= 0)
                return tileId;
        }
        if(z_coord > 0)
        {
            tileId = this.m_matrixTileId[x_coord, z_coord-1];
            if(tileId >= 0)
                return tileId;
        }
        if(z_coord < this.m_levelTilesInZ-1)
        {
            tileId = this.m_matrixTileId[x_coord, z_coord+1];
            if(tileId >= 0)
                return tileId;
        }

        return -1;
    }

    /// <summary>
    /// Gives the tile indices plus the fractional position inside the tile. Example: with tile size
    /// 10, x = 35 gives tileX 3 and fracX 0.5.
    /// </summary>
    public void GetTileInfoAtPosition(Vector3 position, out int tileX, out int tileZ, out float fracX, out float fracZ)
    {
        float val_x     = (position.x-this.m_levelBounds.min.x) / m_trafficTileSizeX;
        float val_z     = (position.z-this.m_levelBounds.min.z) / m_trafficTileSizeZ;
        tileX           = (int)val_x;
        tileZ           = (int)val_z;
        // The fractions are taken before clamping. For positions outside the grid they can be
        // negative or at least 1 while the index is clamped; for example, val_x -0.5 gives tileX 0
        // and fracX -0.5.
        fracX           = val_x - tileX;
        fracZ           = val_z - tileZ;

        tileX = Mathf.Clamp(tileX, 0, this.m_levelTilesInX-1);
        tileZ = Mathf.Clamp(tileZ, 0, this.m_levelTilesInZ-1);
    }

    /// <summary>
    /// The range check uses the array length, so it accepts any allocated slot. An invalid id
    /// returns false with Straight and coordinates of -1.
    /// </summary>
    public bool GetRoadInfoForTileId(int tileId, out TrafficRoadType roadType, out int coordX, out int coordZ)
    {
        if (tileId >= 0 && tileId < this.m_trafficTileArray.Length)
        {
            roadType    = this.m_trafficTileArray[tileId].roadType;
            coordX      = this.m_trafficTileArray[tileId].mapX;
            coordZ      = this.m_trafficTileArray[tileId].mapZ;
            return true;
        }

        roadType    = TrafficRoadType.Straight;
        coordX      = -1;
        coordZ      = -1;
        return false;
    }

    /// <summary>
    /// Finds the point nearest by squared distance over the tile's paths, optionally skipping
    /// blocked paths. selectedLaneIndex is always 0, and selectedPathId stays 0 when nothing is
    /// found. The result is false only when no point was examined.
    /// </summary>
    private bool GetNearestPointInTile(int tileId, Vector3 position, out int selectedPathId, out int selectedPointId, out int selectedLaneIndex, bool checkBlockedPaths = false)
    {
        selectedPathId      = 0;
        selectedPointId     = -1;
        selectedLaneIndex   = 0;

        float closest = Mathf.Infinity;

        // Which paths belong to the tile?
        for (int i = 0; i < m_trafficTileArray[tileId].numberOfPaths; i++)
        {
            int pathId;

            if (i == 0)
            {
                pathId = m_trafficTileArray[tileId].pathId1;
            }
            else
            {
                pathId = m_trafficTileArray[tileId].pathId2;
            }

            if (checkBlockedPaths && m_trafficPathArray[pathId].isBlocked)
            {
                continue;
            }

            int pathFirstPointId        = m_trafficPathArray[pathId].firstPointId;
            int pathNumberOfPoints      = m_trafficPathArray[pathId].numberOfPoints;
            for (int p = 0; p < pathNumberOfPoints; p++)
            {
                int pointIdx    = pathFirstPointId + p;
                Vector3 pointVec    = m_trafficPointGlobalArray[pointIdx].position;

                float distance  = Vector3.SqrMagnitude(pointVec - position);
                if(distance < closest)
                {
                    closest = distance;
                    selectedPathId = pathId;

                    // When the nearest point is the last one of its path, the point before it is
                    // chosen. This keeps pointId + 1 inside the same path, which callers use as
                    // the target point.
                    if (p == (pathNumberOfPoints-1))
                    {
                        selectedPointId = pointIdx-1;
                    }
                    else
                    {
                        selectedPointId = pointIdx;
                    }
                }
            }
        }

        if(selectedPointId < 0)
            return false;

        return true;
    }

    /// <summary>
    /// Points in the first path come in pairs: even offsets are entry points and the following odd
    /// offset is the matching exit. The nearest entry is chosen, then an exit is picked as the
    /// target. For example, with firstPointId 100 on a JunctionX, entries are 100, 102, 104 and
    /// 106, and exits are 101, 103, 105 and 107.
    /// </summary>
    private void GetNearestPointInJunctionTile(int tileId, TrafficRoadType roadType, Vector3 position, out int pathId, out int pointId, out int targetPointId, out int laneIndex)
    {
        // Must use only 1st path, 2nd path continas input points
        pathId = m_trafficTileArray[tileId].pathId1;

        // Obtain the nearest point starting from an entry point
        pointId = -1;
        targetPointId = -1;
        int pathFirstPointId    = m_trafficPathArray[pathId].firstPointId;
        int pathNumberOfPoints  = m_trafficPathArray[pathId].numberOfPoints;
        int numberOfExitTargets = GetJunctionExits(roadType);
        // The number of exits still open. It drives which of the selection branches below runs.
        int exitTargetsToUse    = numberOfExitTargets - m_trafficTileArray[tileId].blockedExits;

        float closest = float.PositiveInfinity;
        for (int p = 0; p < pathNumberOfPoints; p += 2)
        {
            int globalPointIdx  = pathFirstPointId + p;
            float distance      = (m_trafficPointGlobalArray[globalPointIdx].position - position).sqrMagnitude;
            if (distance < closest)
            {
                pointId = globalPointIdx;
                closest = distance;
            }
        }

        // With a single open exit, the first unblocked exit is taken. This branch does not exclude
        // the exit paired with the chosen entry.
        if (exitTargetsToUse == 1)
        {
            for (int p = 0; p < pathNumberOfPoints; p += 2)
            {
                int globalPointIdx = pathFirstPointId + p + 1;

                if (!m_trafficPointGlobalArray[globalPointIdx].isBlocked)
                {
                    targetPointId = globalPointIdx;
                    break;
                }
            }
        }
        else if (exitTargetsToUse > 1)
        {
            // Cannot use the same direction    
            List<int> availableExits = new List<int>();
            // With several open exits, one is picked at random from the unblocked exits other than
            // pointId + 1. For example, entering at 102 excludes 103.
            for (int p = 0; p < pathNumberOfPoints; p += 2)
            {
                int globalPointIdx = pathFirstPointId + p + 1;

                if (!m_trafficPointGlobalArray[globalPointIdx].isBlocked)
                {
                    // Cannot use the same direction
                    if (globalPointIdx != pointId + 1)      // We have here our exit point, the next point in the array
                    {
                        availableExits.Add(globalPointIdx);
                    }
                }
            }

            if (availableExits.Count > 0)
            {
                // Range with int arguments excludes the upper bound, so the index stays within the
                // list.
                targetPointId = availableExits[UnityEngine.Random.Range(0, availableExits.Count)];
            }
        }

        // No blocked exit
        if (exitTargetsToUse == 0 || targetPointId < 0)
        {
            // Cannot use the same direction    
            List<int> argAvailableExits = new List<int>();
            for (int p = 0; p < pathNumberOfPoints; p += 2)
            {
                int globalPointIdx = pathFirstPointId + p + 1;

                // Cannot use the same direction
                if (globalPointIdx != pointId + 1)      // We have here our exit point, the next point in the array
                {
                    argAvailableExits.Add(globalPointIdx);
                }
            }

            if (argAvailableExits.Count > 0)
            {
                targetPointId = argAvailableExits[UnityEngine.Random.Range(0, argAvailableExits.Count)];
            }
        }

        laneIndex = 0;
    }

    /// <summary>
    /// Returns the path that holds the single nearest point, or -1 when the tile's paths have no
    /// points. Unlike GetNearestPointInTile, it has no option to skip blocked paths.
    /// </summary>
    private int GetNearestPathInTile(int tileId, Vector3 position)
    {
        int selectedPathId = -1;

        float closest = Mathf.Infinity;

        // Which paths belong to the tile?
        for (int i = 0; i < m_trafficTileArray[tileId].numberOfPaths; i++)
        {
            int pathId;

            if (i == 0)
            {
                pathId = m_trafficTileArray[tileId].pathId1;
            }
            else
            {
                pathId = m_trafficTileArray[tileId].pathId2;
            }

            int pathFirstPointId    = m_trafficPathArray[pathId].firstPointId;
            int pathNumberOfPoints  = m_trafficPathArray[pathId].numberOfPoints;
            for (int p = 0; p < pathNumberOfPoints; p++)
            {
                int pointIdx        = pathFirstPointId + p;
                Vector3 pointVec    = m_trafficPointGlobalArray[pointIdx].position;

                float distance      = Vector3.SqrMagnitude(pointVec - position);
                if(distance < closest)
                {
                    closest         = distance;
                    selectedPathId  = pathId;
                }
            }
        }

        return selectedPathId;
    }

    /// <summary>
    /// Appends a smoothed centre-line for turn and diagonal tiles and returns 0 for every other
    /// road type. The return value is subPoints.Count, which includes any entries the caller
    /// already had in the list.
    /// </summary>
    public int GetTileSubPoints(int tileId, TrafficRoadType roadType, Vector3 basePoint, List<Vector3> subPoints, bool basePointAtTheEnd = false)
    {
        // turnX20, turnX40, diagonalShort, diagonalLong
        if (roadType != TrafficRoadType.TurnX20 &&
            roadType != TrafficRoadType.TurnX40 &&
            roadType != TrafficRoadType.DiagonalShort &&
            roadType != TrafficRoadType.DiagonalLong)
        {
            return 0;
        }

        // Paths
        int pathFstId           = m_trafficTileArray[tileId].pathId1;
        int pathSndId           = m_trafficTileArray[tileId].pathId2;

        // Points
        int pathFstFirstPointId     = m_trafficPathArray[pathFstId].firstPointId;
        int pathFstLastPointId      = pathFstFirstPointId + m_trafficPathArray[pathFstId].numberOfPoints - 1;
        Vector3 pointFstFirst       = m_trafficPointGlobalArray[pathFstFirstPointId].position;
        Vector3 pointFstLast        = m_trafficPointGlobalArray[pathFstLastPointId].position;

        int pathSndFirstPointId     = m_trafficPathArray[pathSndId].firstPointId;
        int pathSndLastPointId      = pathSndFirstPointId + m_trafficPathArray[pathSndId].numberOfPoints - 1;
        Vector3 pointSndFirst       = m_trafficPointGlobalArray[pathSndFirstPointId].position;
        Vector3 pointSndLast        = m_trafficPointGlobalArray[pathSndLastPointId].position;

        // The two paths run in opposite directions, so the first path's start and the second
        // path's end meet at one side of the tile. Their midpoint is the road centre at that side,
        // and endGroupCtr is the centre at the other side.
        Vector3 beginGroupCtr       = (pointFstFirst + pointSndLast) * 0.5f;
        Vector3 endGroupCtr         = (pointSndFirst + pointFstLast) * 0.5f;

        bool basePONearestB;
        // basePONearestB true means the output runs from beginGroupCtr to endGroupCtr. Normally
        // that happens when basePoint is nearer the begin side. With basePointAtTheEnd, it happens
        // when basePoint is nearer the end side (or equally near), so the list finishes next to
        // it.
        if(basePointAtTheEnd)
        {
            basePONearestB          = (Vector3.SqrMagnitude(beginGroupCtr - basePoint) >= Vector3.SqrMagnitude(endGroupCtr - basePoint));
        }
        else
        {
            basePONearestB          = (Vector3.SqrMagnitude(beginGroupCtr - basePoint) < Vector3.SqrMagnitude(endGroupCtr - basePoint));
        }

        switch(roadType)
        {
            case TrafficRoadType.TurnX20:
            case TrafficRoadType.TurnX40:
            {
                // We need the center of the corner
                Vector3 ctrPoint            = m_trafficTileArray[tileId].bounds.center;

                // The two candidate arc centres are the other corners of the box spanned by the
                // two side centres. The one farther from the tile centre is taken, so the arc
                // bends around the tile's centre.
                Vector3 prposCenP1          = new Vector3(beginGroupCtr.x, 0, endGroupCtr.z);
                Vector3 prposCenP2          = new Vector3(endGroupCtr.x, 0, beginGroupCtr.z);

                float   sqrDstP1            = (ctrPoint - prposCenP1).sqrMagnitude;
                float   sqrDstP2            = (ctrPoint - prposCenP2).sqrMagnitude;

                Vector3 cornerCenter;
                if (sqrDstP1 > sqrDstP2)    cornerCenter    = prposCenP1;
                else                        cornerCenter    = prposCenP2;

                // Generate sub points
                int numberOfSubSlots;
                // The slot count includes both endpoints, so 4 slots give 2 interior arc points
                // and 7 give 5.
                if (roadType == TrafficRoadType.TurnX20)    numberOfSubSlots    = 4;
                else                                        numberOfSubSlots    = 7;

                Vector3 firstPoint, lastPoint;
                if (basePONearestB)
                {
                    firstPoint  = beginGroupCtr;
                    lastPoint   = endGroupCtr;
                }
                else
                {
                    firstPoint  = endGroupCtr;
                    lastPoint   = beginGroupCtr;
                }

                subPoints.Add(firstPoint);
                if (numberOfSubSlots > 2)
                {
                    // Splits a quarter turn evenly. For TurnX20 the step is 90 / 3 = 30 degrees,
                    // so the interior points sit at 30 and 60 degrees.
                    float angleToUse    = 90.0f / (numberOfSubSlots - 1);
                    angleToUse          *= Mathf.Deg2Rad;

                    Vector3 backToCC    = firstPoint - cornerCenter;
                    Vector3 backToEP    = lastPoint - cornerCenter;
                    for (int i = 0; i < numberOfSubSlots - 2; i++)
                    {
                        // A maxMagnitudeDelta of 0 keeps the length of backToCC, so every interior
                        // point lies on a circle whose radius is the distance from the corner
                        // centre to the first point.
                        Vector3 interpolDnI = Vector3.RotateTowards(backToCC, backToEP, angleToUse * (i + 1), 0.0f);
                        subPoints.Add(cornerCenter + interpolDnI);
                    }
                }

                subPoints.Add(lastPoint);
                return subPoints.Count;
            }

            case TrafficRoadType.DiagonalShort:
            case TrafficRoadType.DiagonalLong:
            {
                // Pairs point p of the first path with the point p places from the far end of the
                // second path and takes their midpoint. This assumes both paths have at least as
                // many points as the first path.
                int pathNumberOfPoints = m_trafficPathArray[pathFstId].numberOfPoints;
                for (int p = 0; p < pathNumberOfPoints; p++)
                {
                    if (basePONearestB)
                    {
                        int diagPointFstIdx = pathFstFirstPointId + p;
                        int diagPointSndIdx = pathSndLastPointId - p;

                        Vector3 diagPointSumm   = m_trafficPointGlobalArray[diagPointFstIdx].position + m_trafficPointGlobalArray[diagPointSndIdx].position;
                        subPoints.Add(diagPointSumm * 0.5f);
                    }
                    else
                    {
                        int diagPointFstIdx = pathFstLastPointId - p;
                        int diagPointSndIdx = pathSndFirstPointId + p;

                        Vector3 diagPointSumm = m_trafficPointGlobalArray[diagPointFstIdx].position + m_trafficPointGlobalArray[diagPointSndIdx].position;
                        subPoints.Add(diagPointSumm * 0.5f);
                    }
                }

                return subPoints.Count;
            }

            default: break;
        }

        return 0;
    }

    #region Vehicle Creation && Reset

    /// <summary>
    /// Fills the area between the two corners with vehicles, at most one attempt per tile, in tile
    /// order. The area test uses the tile centre. The player's tile is never used, so no vehicle
    /// appears on top of the player.
    /// </summary>
    private void CreateRoadVehicles()
    {
        // Min and Max let the corners be given in any order. The corners' y component is compared
        // against world z.
        float minFromDimX = Mathf.Min(this.m_areaBLCorner.x, this.m_areaURCorner.x);
        float maxFromDimX = Mathf.Max(this.m_areaBLCorner.x, this.m_areaURCorner.x);
        float minFromDimZ = Mathf.Min(this.m_areaBLCorner.y, this.m_areaURCorner.y);
        float maxFromDimZ = Mathf.Max(this.m_areaBLCorner.y, this.m_areaURCorner.y);

        int npcToCreate = m_maxNumberOfVehicles;
        // A hint of 0 or more replaces the maximum, so a hint of 0 creates no vehicles.
        if(m_numberOfVehiclesHint >= 0)
        {
            npcToCreate = m_numberOfVehiclesHint;
        }

        if (m_NpcPrefabs.Length > 0 && npcToCreate > 0)
        {
            int createdVehicles = 0;

            Vector3 playerPos   = MissionHandler.s_playerTransform.position;
            int playerTileId    = GetTileAtPos(playerPos);

            for (int i = 0; i < m_trafficTileCounter; i++)
            {
                Vector3 tileCenterPos = m_trafficTileArray[i].bounds.center;
                if (tileCenterPos.x < minFromDimX || tileCenterPos.x > maxFromDimX || tileCenterPos.z < minFromDimZ || tileCenterPos.z > maxFromDimZ || playerTileId == i)
                {
                    continue;
                }

                if (CreateStraightRoadVehicle(m_trafficTileArray[i].roadType, i))
                {
                    createdVehicles++;

                    // Only successful creations count toward the target. A tile where creation
                    // fails does not use up a slot.
                    if(createdVehicles == npcToCreate)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts a vehicle back into service. With resetPositionInfo false, position, heading, target
    /// and speed are kept, but health and the status fields below are still reset.
    /// </summary>
    public void ResetVehicle(int vehicleId, int health, Vector3 position, Quaternion rotation, bool resetPositionInfo = true)
    {
        position.y = 0.0f; // Reset Y to make sure it's in the floor

        float yawAngle      = rotation.eulerAngles.y * Mathf.Deg2Rad;
        // Builds the forward vector from yaw only, which makes any pitch or roll in rotation
        // irrelevant.
        Vector3 forward_dir = new Vector3(Mathf.Sin(yawAngle), 0.0f, Mathf.Cos(yawAngle));

        TrafficVehicleInfo trafficVehicle = m_trafficVehicleArray[vehicleId];

        // This method is general, not all args can be used
        if(resetPositionInfo)
        {
            trafficVehicle.position             = position;
            trafficVehicle.oldPosition          = position;
            trafficVehicle.forward              = forward_dir;
            // Atan2 turns the forward vector back into a yaw in the range -180 to 180. For
            // example, a yaw of 270 gives forward (-1, 0, 0) and an angle of -90.
            trafficVehicle.angleYDegrees        = Mathf.Atan2(forward_dir.x, forward_dir.z) * Mathf.Rad2Deg;

            trafficVehicle.targetPos            = position;
            trafficVehicle.targetForward        = forward_dir;
            trafficVehicle.currentSpeed         = 0.0f;
            trafficVehicle.frontVehicleId       = -1;

            if (trafficVehicle.hasModel && trafficVehicle.vehicleInstance != null)
            {
                trafficVehicle.vehicleInstance.transform.position   = position;
                trafficVehicle.vehicleInstance.transform.rotation   = rotation;

                if (trafficVehicle.rigidbody != null)
                {
                    // Clearing the velocity keeps a moving body from carrying its old motion into
                    // the new position.
                    trafficVehicle.rigidbody.velocity = Vector3.zero;
                }
            }
        }

        trafficVehicle.vehicleHealth        = health;
        trafficVehicle.isBlocked            = false;
        trafficVehicle.wasCrashed           = false;
        trafficVehicle.isActive             = true;
        trafficVehicle.stopTimer            = 0.0f;
        trafficVehicle.waitForPlayerRadius  = 0.0f;
        trafficVehicle.pathfindId           = -1;
        trafficVehicle.specialBehaviour     = SpecialBehaviour.None;
        trafficVehicle.specialActionTimer   = 0.0f;
    }

    /// <summary>
    /// Places a mission vehicle on the road near realPosition, in the slot at index
    /// m_trafficVehicleCounter. It fails when the array is full, when no nearby tile has a road, or
    /// when that tile is a junction. Junctions are refused because pointId + 1 below must be the
    /// next point along the same road path.
    /// </summary>
    private bool CreateSpecialVehicle(Vector3 realPosition, VehicleType type, Quaternion rotation, bool forceRotation)
    {
        if (this.m_trafficVehicleCounter >= m_trafficVehicleArray.Length)
        {
            return false;
        }

        realPosition.y      = 0.0f; // Reset Y to make sure it's in the floor
        int tileId          = GetNearestTileToPos(realPosition);
        if (tileId < 0)
        {
            return false;
        }

        GameObject tile     = this.m_trafficTileArray[tileId].transform.gameObject;
        TrafficRoadType roadType = this.m_trafficTileArray[tileId].roadType;
        if (IsJunctionType(roadType))
        {
            return false;
        }

        // Id to Path
        int pathId;
        int pointId;
        int laneIndex;
        // When no point is found, the vehicle starts at the first point of the tile's first path.
        if (!GetNearestPointInTile(tileId, realPosition, out pathId, out pointId, out laneIndex))
        {
            pathId      = m_trafficTileArray[tileId].pathId1;
            pointId     = m_trafficPathArray[pathId].firstPointId;
        }

        int vehicleId   = this.m_trafficVehicleCounter;

        // Set the correct lane index
        laneIndex       = 0;
        float laneSideOffset    = GetLaneSideOffset(laneIndex, m_trafficPathArray[pathId].numberOfLanes, m_trafficPathArray[pathId].distanceBetweenLanes);

        // Set the forward/backward direction
        Vector3 position = realPosition;
        Vector3 foward_dir;
        if(forceRotation)
        {
            float yawAngle  = rotation.eulerAngles.y * Mathf.Deg2Rad;
            foward_dir  = new Vector3(Mathf.Sin(yawAngle), 0.0f, Mathf.Cos(yawAngle));
        }
        else
        {
            // Without a forced rotation, the vehicle faces its next path point, so it starts out
            // driving along the road.
            foward_dir  = (m_trafficPointGlobalArray[pointId + 1].position - position).normalized;
        }

        Quaternion teleportRot  = Quaternion.identity;
        teleportRot.SetLookRotation(foward_dir, Vector3.up);

        // Set Data
        if (type == VehicleType.Suspect)
        {
            // Only these three types get a new info object. It must be assigned before the fields
            // are filled in below, since the fields are set on the object held in the slot.
            m_trafficVehicleArray[vehicleId] = new SuspectVehicleInfo();
        }
        else if (type == VehicleType.EscortMe)
        {
            m_trafficVehicleArray[vehicleId] = new EscortVehicleInfo();
        }
        else if(type == VehicleType.AttackEscort)
        {
            m_trafficVehicleArray[vehicleId] = new EscortAttackerVehicleInfo();
        }

        TrafficVehicleInfo trafficVehicle = m_trafficVehicleArray[vehicleId];
        trafficVehicle.currentPointId               = (short)pointId;
        trafficVehicle.targetPointId                = (short)(pointId + 1);
        trafficVehicle.laneIndex                    = (short)laneIndex;
        trafficVehicle.laneOffset                   = laneSideOffset;
        trafficVehicle.position                     = position;
        trafficVehicle.oldPosition                  = position;
        trafficVehicle.forward                      = foward_dir;
        trafficVehicle.angleYDegrees                = Mathf.Atan2(foward_dir.x, foward_dir.z) * Mathf.Rad2Deg;
        Vector3 tgtPosition                         = this.m_trafficPointGlobalArray[pointId + 1].position;
        // The target point is shifted sideways by the lane offset minus 0.2, so the vehicle heads
        // for a spot inside its lane rather than the path's centre line.
        tgtPosition                                 = GetTargetPosWithLaneOffset(tgtPosition, foward_dir, laneSideOffset - 0.2f);
        trafficVehicle.targetPos                    = tgtPosition;
        trafficVehicle.targetForward                = foward_dir;
        trafficVehicle.squaredDistanceToTarget      = Vector3.SqrMagnitude(tgtPosition - position);
        trafficVehicle.currentSpeed                 = 0.0f;
        // This is always false here, because junction tiles were rejected above.
        trafficVehicle.inAJunction                  = IsJunctionType(roadType);
        trafficVehicle.pathId                       = (short)pathId;
        trafficVehicle.trafficTileId                = (short)tileId;
        trafficVehicle.frontVehicleId               = -1;
        trafficVehicle.isBlocked                    = false;
        trafficVehicle.wasCrashed                   = false;
        trafficVehicle.isActive                     = true;
        trafficVehicle.stopTimer                    = 0.0f;
        trafficVehicle.waitForPlayerRadius          = 0.0f;
        trafficVehicle.pathfindId                   = -1;
        trafficVehicle.type                         = type;
        trafficVehicle.specialBehaviour             = SpecialBehaviour.None;
        trafficVehicle.specialActionTimer           = 0.0f;
        return true;
    }

    /// <summary>
    /// Creates a mission vehicle with no road binding. The point, path and tile ids are -1 and the
    /// target is its own position at zero distance, so it starts off any traffic path. It only
    /// fails when the vehicle array is full.
    /// </summary>
    private bool CreateSpecialTrainingVehicle(Vector3 realPosition, VehicleType type, Quaternion rotation, bool forceRotation)
    {
        if (this.m_trafficVehicleCounter >= m_trafficVehicleArray.Length)
        {
            return false;
        }

        realPosition.y  = 0.0f; // Reset Y to make sure it's in the floor
        int vehicleId   = this.m_trafficVehicleCounter;

        // Set the forward/backward direction
        Vector3 position = realPosition;
        float yawAngle      = rotation.eulerAngles.y * Mathf.Deg2Rad;
        // The heading always comes from rotation here. The forceRotation argument does not affect
        // the result.
        Vector3 foward_dir  = new Vector3(Mathf.Sin(yawAngle), 0.0f, Mathf.Cos(yawAngle));

        Quaternion teleportRot  = Quaternion.identity;
        teleportRot.SetLookRotation(foward_dir, Vector3.up);

        // Set Data
        if (type == VehicleType.Suspect)
        {
            m_trafficVehicleArray[vehicleId] = new SuspectVehicleInfo();
        }
        else if (type == VehicleType.EscortMe)
        {
            m_trafficVehicleArray[vehicleId] = new EscortVehicleInfo();
        }
        else if(type == VehicleType.AttackEscort)
        {
            m_trafficVehicleArray[vehicleId] = new EscortAttackerVehicleInfo();
        }

        TrafficVehicleInfo trafficVehicle = m_trafficVehicleArray[vehicleId];
        trafficVehicle.currentPointId               = -1;
        trafficVehicle.targetPointId                = -1;
        trafficVehicle.laneIndex                    = 0;
        trafficVehicle.laneOffset                   = 0.0f;
        trafficVehicle.position                     = position;
        trafficVehicle.oldPosition                  = position;
        trafficVehicle.forward                      = foward_dir;
        trafficVehicle.angleYDegrees                = Mathf.Atan2(foward_dir.x, foward_dir.z) * Mathf.Rad2Deg;
        // Setting the target to the current position, with a squared distance of 0, means the
        // vehicle has no point to drive toward.
        trafficVehicle.targetPos                    = position;
        trafficVehicle.targetForward                = foward_dir;
        trafficVehicle.squaredDistanceToTarget      = 0.0f;
        trafficVehicle.currentSpeed                 = 0.0f;
        trafficVehicle.inAJunction                  = false;
        trafficVehicle.pathId                       = -1;
        trafficVehicle.trafficTileId                = -1;
        trafficVehicle.frontVehicleId               = -1;
        trafficVehicle.isBlocked                    = false;
        trafficVehicle.wasCrashed                   = false;
        trafficVehicle.isActive                     = true;
        trafficVehicle.stopTimer                    = 0.0f;
        trafficVehicle.waitForPlayerRadius          = 0.0f;
        trafficVehicle.pathfindId                   = -1;
        trafficVehicle.type                         = type;
        trafficVehicle.specialBehaviour             = SpecialBehaviour.None;
        trafficVehicle.specialActionTimer           = 0.0f;
        return true;
    }

    #endregion
}
