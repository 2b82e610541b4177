using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CityBuilder.Buildings.Data;
using CityBuilder.Managers;

using Brineria.Game.Waypoints;

using BRARIMEX.ServiceLocation;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Collections;

namespace Brineria.Game.Pathfinding
{
    /// <summary>
    /// Builds a waypoint route between two world positions: building to building, then waypoint to
    /// waypoint inside each building.
    /// </summary>
    public class Pathfinder
    {
        private static List<Waypoint> FindMicroPath(Waypoint start, Waypoint goal, WaypointsLayerCode layerCode)
        {
            // Uses squared distance as the heuristic. It grows much faster than the 0.1 step cost,
            // so the search is near-greedy.
            return MicroPathfinder.Search(start, goal, (a, b) => (a.position - b.position).sqrMagnitude);
        }

        public static List<Waypoint> Search(Vector3 pStart, Vector3 pGoal, WaypointsLayerCode layerCode, WaypointType mask, WaypointType prohibitedMask)
        {
            var result = new List<Waypoint>();

            var gridMgr = Services.Get<IBuildingManager>();
            var wpman = Services.Get<WaypointManager>();

            var node_a = gridMgr.GetByPosition(pStart);
            var node_b = gridMgr.GetByPosition(pGoal);

            if (node_a != null && node_b != null)
            {
                // When both points are in the same building, no building-level search is run.
                if(node_a == node_b)
                {
                    // If inside the same node, go directly to waypoint.
                    var wpa = wpman.FindNearestWaypoint(
                        node_a,
                        pStart,
                        layerCode,
                        mask,
                        prohibitedMask
                     );
                    var wpb = wpman.FindNearestWaypoint(
                        node_b,
                        pGoal,
                        layerCode,
                        mask,
                        prohibitedMask
                     );
                    if (wpa != wpb)
                    {
                        result.AddRange(FindMicroPath(wpa, wpb, layerCode));
                    } else
                    {
                        result.Add(wpa);
                    }

                }
                else
                {
                    var path = NodePathfinder.Search(node_a, node_b, (a, b) => (a.Position - b.Position).magnitude);
                    // A single-building path still enters this loop and reads path[1], which is
                    // out of range. An empty path adds nothing.
                    for (int i = 0; i < path.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The first building routes from the waypoint nearest pStart to its
                            // exit, which is added again with the next building's entrance.
                            var con = wpman.FindConnectionWaypoints(path[i], path[i + 1], layerCode);
                            var wpa = wpman.FindNearestWaypoint(node_a, pStart, layerCode, mask, prohibitedMask);
                            if (con.Count == 2 && wpa != con[0])
                                result.AddRange(FindMicroPath(wpa, con[0], layerCode));
                            result.AddRange(con);
                        }
                        else if (i + 1 < path.Count)
                        {
                            var con = wpman.FindConnectionWaypoints(path[i], path[i + 1], layerCode);
                            // A link that returns anything other than exactly two waypoints is
                            // dropped, and the route jumps from the last waypoint to the next
                            // building's.
                            if (con.Count == 2)
                            {
                                var con_0 = con[0];
                                var con_1 = con[1];

                                var last = result.GetLast();
                                // Routes from the waypoint where this building was entered to its
                                // exit toward the next building. The waypoint where the inner
                                // route starts is added again, because MicroPathfinder includes
                                // its start.
                                var inner = FindMicroPath(last, con_0, layerCode);
                                result.AddRange(inner);
                                result.Add(con_1);
                            }
                        }
                        else
                        {
                            // The last building routes from its entry waypoint to the one nearest
                            // pGoal, with no route when it was never entered.
                            var wpb = wpman.FindNearestWaypoint(node_b, pGoal, layerCode, mask, prohibitedMask);
                            result.AddRange(FindMicroPath(result.GetLastOrDefault(), wpb, layerCode));
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Random walk of up to n steps. A rejected step still uses up an iteration, so the result
        /// can be shorter than n. The start waypoint wp is not included.
        /// </summary>
        public static List<Waypoint> GetRandomWaypointSequence(Waypoint wp, WaypointsLayerCode layerCode, int n, WaypointType mask, WaypointType prohibitedMask)
        {
            var wpman = Services.Get<WaypointManager>();

            var hs = HashSetPool<Waypoint>.Lazy.Get();
            var current = wp;

            // Get n random waypoints
            for (int i = 0; i < n; i++)
            {

                // Get a random waypoint adjancent to the current
                var t = wpman.GetAdjancentWaypoints(current, layerCode).GetRandom();

                // No waypoint found.
                if (t == null)
                    continue;

                // Waypoint is busy (another unit is passing it) forget it
                if (t.Busy)
                    continue;


                // If mask type is not zero, apply the mask.
                // (WaypointType.Straight | WaypointType.Corner) & WaypointType.LeftSide == -> FALSE
                // (WaypointType.Straight | WaypointType.Corner) & WaypointType.Corner == -> TRUE
                if (mask != 0)
                {
                    if ((t.Type & mask) == 0)
                        continue;
                }

                // If prohibition type is not zero, apply it
                // (WaypointType.Straight | WaypointType.Corner) & WaypointType.LeftSide == -> FALSE
                // (WaypointType.Straight | WaypointType.Corner) & WaypointType.Corner == -> TRUE
                if (prohibitedMask != 0)
                {
                    // A waypoint is dropped if it shares any bit with prohibitedMask, while mask
                    // needs at least one shared bit to accept it.
                    if (((int)t.Type & (int)prohibitedMask) > 0)
                        continue;
                }


                // If waypoint was already walked, forget it.
                if (!hs.Add(t))
                    continue;


                // Confirm waypoint as the next current value.
                current = t;
            }

            // Convert it to path.
            var final = new List<Waypoint>(hs);

            HashSetPool<Waypoint>.Lazy.Return(hs);

            return final;
        }

    }
}
