using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Waypoints;
using Priority_Queue;

namespace Brineria.Game.Pathfinding
{
    /// <summary>
    /// A* over waypoint adjacency inside one building, where each step costs 0.1.
    /// </summary>
    public class MicroPathfinder
    {

        private static List<Waypoint> ReconstructPath(PriorityNode pNode, Dictionary<PriorityNode, PriorityNode> FROM)
        {
            if (FROM.ContainsKey(pNode))
            {
                var path = ReconstructPath(FROM[pNode], FROM);
                path.Add(pNode.node);
                return path;
            }
            else
            {
                return new List<Waypoint> { pNode.node };
            }
        }

        /// <summary>
        /// Returns an empty list if either end is null or the goal is unreachable. The caller
        /// chooses the heuristic; with a fixed step of 0.1, a heuristic larger than that scale
        /// makes the search behave close to greedy.
        /// </summary>
        public static List<Waypoint> Search(Waypoint pStart, Waypoint pGoal, Func<Waypoint, Waypoint, float> Heuristic, Func<Waypoint, bool> wallTest = null)
        {
            // Result default empty list
            List<Waypoint> result = new List<Waypoint>();

            if (pStart != null && pGoal != null)
            {
                // Waypoints are keyed through WaypointEqualityComparer, so a neighbour equal to
                // pGoal maps to the same goal node that the reference check compares against.
                Dictionary<Waypoint, PriorityNode> nodes = new Dictionary<Waypoint, PriorityNode>(new WaypointEqualityComparer());
                Dictionary<PriorityNode, bool> closedSet = new Dictionary<PriorityNode, bool>();
                HeapPriorityQueue<PriorityNode> openSet = new HeapPriorityQueue<PriorityNode>(10000);

                Dictionary<PriorityNode, PriorityNode> cameFrom = new Dictionary<PriorityNode, PriorityNode>();
                
                // For each node, cost of getting from the start node to that node.
                Dictionary<PriorityNode, float> gScore = new Dictionary<PriorityNode, float>();
                // For each node, cost of getting from the start node to the goal through that node.
                // Fully Estimated Travel Cost
                Dictionary<PriorityNode, float> fScore = new Dictionary<PriorityNode, float>();

                PriorityNode current;
                var start = new PriorityNode(pStart);
                var goal = new PriorityNode(pGoal);
                nodes[pStart] = start;
                nodes[pGoal] = goal;

                openSet.Enqueue(start, 0);
                gScore[start] = 0f;
                fScore[start] = Heuristic(pStart, pGoal);

                while (openSet.Count > 0)
                {
                    current = openSet.First;

                    // Goal has been hit ...
                    if (current == goal)
                    {
                        // .. trace the path back.
                        return ReconstructPath(goal, cameFrom);
                    }

                    // Evaluate this node
                    closedSet[current] = true;
                    openSet.Dequeue();

                    // For each neighbour, get their cost to be evaluated.
                    var adjancent = current.node.adjancent;
                    // A waypoint with no adjacency list is treated as a dead end.
                    if(adjancent != null) {
                        foreach (var c in adjancent)
                        {
                            PriorityNode neighbour;
                            if (nodes.ContainsKey(c))
                            {
                                neighbour = nodes[c];
                            }
                            else
                            {
                                neighbour = nodes[c] = new PriorityNode(c);
                            }


                            // If this node was evaluated in the past or is impossible to walk, skip it.
                            if (closedSet.ContainsKey(neighbour) || (wallTest != null && wallTest(neighbour.node)))
                            {
                                continue;
                            }
                            // The walking distance from the start to this node + 1 ...
                            float tentativeGScore = gScore[current] + 0.1f;

                            // .. if this node is not evaluated or near ..
                            if (openSet.Contains(neighbour) == false || tentativeGScore < gScore[neighbour])
                            {
                                cameFrom[neighbour] = current;
                                gScore[neighbour] = tentativeGScore;

                                // .. the new travel cost, and count the heuristic score for further searches ..
                                fScore[neighbour] = gScore[neighbour] + Heuristic(neighbour.node, pGoal);

                                // .. then add it to the open cells to be tested.
                                if (!openSet.Contains(neighbour))
                                {
                                    openSet.Enqueue(neighbour, fScore[neighbour]);
                                }
                                else
                                {
                                    openSet.UpdatePriority(neighbour, fScore[neighbour]);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        private class PriorityNode : PriorityQueueNode
        {
            public Waypoint node;
            public PriorityNode(Waypoint node)
            {
                this.node = node;
            }
        }

        /// <summary>
        /// Fills the gap between pStart and pGoal without actual checks, targetting to be used when waypoints are really tiny.
        /// </summary>
        public static List<Waypoint> FakePath(Waypoint pStart, Waypoint pGoal, Predicate<Waypoint> allowedWaypoints)
        {
            // The HashSet both prevents revisits (Add returns false for a repeat) and holds the
            // path; the list order relies on insertion order, since nothing is removed.
            var result = new HashSet<Waypoint>();
            var current = pStart;
            result.Add(pStart);
            do
            {
                // The allowedWaypoints check runs before Add, so a rejected waypoint is not marked
                // as visited.
                current = current.adjancent == null ? null : current.adjancent.FirstOrDefault((x) => allowedWaypoints(x) && result.Add(x));
                if (current == pGoal)
                    break;
            } while (current != null && current != pGoal);

            result.Add(pGoal);

            return result.ToList();
        }


    }


}
