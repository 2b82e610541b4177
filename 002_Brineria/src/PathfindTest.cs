/*
 * A MonoBehaviour that draws debug lines for buildings, their waypoints and NodePathfinder routes.
 * Its Start coroutine polls every end of frame until WaypointManager can be resolved, and the
 * waypoint drawing methods read that field. Lines use Debug.DrawLine with durations of a few
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Behave.Runtime;

using Brineria.Game.Pathfinding;

using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Buildings.Data;

using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;

using Brineria.Game.Waypoints;

public class PathfindTest : MonoBehaviour
{
    private WaypointManager wpman;
    private Vector3 posA = Vector3.zero;

    IEnumerator Start()
    {
        while ((wpman = Services.Get<WaypointManager>()) == null)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    void DebugNode(INode n)
    {
        var colors = new System.Collections.ArrayList();
        colors.Add(Color.magenta);
        colors.Add(Color.cyan);
        colors.Add(Color.yellow);


        // The integer Random.Range excludes its upper bound, so the index is 0 or 1.
        var color = (Color)colors[UnityEngine.Random.Range(0, 2)];
        var randomOffset = UnityEngine.Random.Range(5f, 9f);
        // The hard cast needs n to be an IPlacingBuilding; any other INode throws.
        var node = (IPlacingBuilding)n;
        var nodeOrigin = n.Position;

        Debug.DrawLine(nodeOrigin, nodeOrigin + Vector3.up * 10f, color, 30);
        
        foreach (var i in node.Adjancent)
        {
            Debug.DrawLine(nodeOrigin + Vector3.up * 5f, i.Position + Vector3.up * randomOffset, color, 10f);
        }
    }

    void DebugWaypoints(INode n, WaypointsLayerCode layerCode)
    {
        BuildingWaypoints bwp;
        // Buildings with no registered waypoints are skipped without drawing.
        if (!wpman.buildingWaypoints.TryGetValue((IPlacingBuilding)n, out bwp))
            return;

        var waypoints = bwp.GetWaypoints(layerCode);
        var lows = new List<GameObject>();
        foreach(var wp in waypoints)
        {

            GameObject mb = bwp.Wrapper.RootGameObject;
            // Waypoints below y = -5 log their building's root object once per call, passing it as
            // context so the editor can select it.
            if(wp.position.y < -5 && !lows.Contains(mb))
            {
                lows.Add(mb);
                Debug.Log("LOW " + mb, mb);
            }
            DebugWaypoint(wp, layerCode);
        }
    }

    void DebugWaypoint(Waypoint wp, WaypointsLayerCode layerCode)
    {

        var color = wp.CanBeWandered ? Color.blue : Color.magenta;
        Debug.DrawLine(wp.position, wp.position + Vector3.up * 2f, color, 10f);
        var adjancent = wpman.GetAdjancentWaypoints(wp, layerCode);
        if (adjancent == null)
            return;
        // Equals 1, so adjacency lines start halfway up the 2-unit vertical mark.
        var aoffset = 2f / 2f;
        foreach (var i in adjancent)
        {
            Debug.DrawLine(wp.position + Vector3.up * aoffset, i.position + Vector3.up * aoffset, Color.cyan, 10f);
        }
    }

    


    void Test(INode r0, INode r1)
    {
        var gm = Services.Get<GridManager>();
        var path = NodePathfinder.Search(r0, r1, (a, b) => (a.Position - b.Position).magnitude);
        Debug.Log(path + ";" + path.Count);
        var colors = new System.Collections.ArrayList();
        colors.Add(Color.red);
        colors.Add(Color.green);
        colors.Add(Color.blue);


        // Index 0 or 1 again, so red or green.
        var color = (Color)colors[UnityEngine.Random.Range(0, 2)];
        foreach (var s in path)
        {
            // Shifts each mark by half a cell along x and z.
            var markPosition = s.Position + new Vector3(0.5f, 0, 0.5f) * gm.cellSize;
            Debug.DrawLine(markPosition, markPosition + Vector3.up * 10, color, 3f);
        }
    }
    static float DistanceHeuristic(INode a, INode b)
    {
        return (a.Position - b.Position).magnitude;
    }
}
