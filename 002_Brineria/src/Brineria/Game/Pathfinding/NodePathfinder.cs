using System;
using System.Collections.Generic;
using Priority_Queue;

namespace Brineria.Game.Pathfinding
{
    /// <summary>
    /// Queue entry wrapping an INode, so that one INode has a single heap position.
    /// </summary>
    internal class PriorityNode : PriorityQueueNode
    {
        public INode node;
        public PriorityNode(INode node)
        {
            this.node = node;
        }
    }

    /// <summary>
    /// A* over connected buildings (INode), with a cost of 1 per hop.
    /// </summary>
    public class NodePathfinder
    {

        private static List<INode> ReconstructPath(PriorityNode pNode, Dictionary<PriorityNode, PriorityNode> FROM)
        {
            if (FROM.ContainsKey(pNode))
            {
                var path = ReconstructPath(FROM[pNode], FROM);
                path.Add(pNode.node);
                return path;
            }
            else
            {
                return new List<INode> { pNode.node };
            }
        }

        /// <summary>
        /// Returns nodes from pStart to pGoal inclusive, or an empty list when either end is null
        /// or the goal is unreachable.
        /// </summary>
        public static List<INode> Search(INode pStart, INode pGoal, Func<INode, INode, float> Heuristic, Func<INode, bool> wallTest = null)
        {
            // Result default empty list
            List<INode> result = new List<INode>();

            if(pStart != null && pGoal != null)
            {
                // This map uses default equality, so the goal check relies on Adjancent handing
                // back the same instance as pGoal.
                Dictionary<INode, PriorityNode> nodes = new Dictionary<INode, PriorityNode>();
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
                    var adjancent = current.node.Adjancent;
                    // Adjancent is enumerated with no null check, unlike in MicroPathfinder.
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
                        float tentativeGScore = gScore[current] + 1f;

                        // .. if this node is not evaluated or near ..
                        if (openSet.Contains(neighbour) == false || tentativeGScore < gScore[neighbour])
                        {
                            cameFrom[neighbour] = current;
                            gScore[neighbour] = tentativeGScore;

                            // .. the new travel cost, and count the heuristic score for further searches ..
                            fScore[neighbour] = tentativeGScore + Heuristic(neighbour.node, pGoal);

                            // .. then add it to the open cells to be tested.
                            if (openSet.Contains(neighbour) == false)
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
            return result;
        }


    }


}
