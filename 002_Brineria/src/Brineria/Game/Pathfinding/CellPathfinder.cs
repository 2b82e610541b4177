/*
 * Finds routes over grid cells, always taking neighbours from CellsOnSides. Search runs A* between
 * two cells with step cost 1 and a Manhattan estimate by default. FindCell runs a breadth-first
 * search for the nearest cell that passes a predicate. PathfindingCoroutine grows the reached area
 * one layer per loop until a target appears, and reports by writing the request's result field, so
 * the caller keeps the request and reads it once the enumerator ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CityBuilder.Grid;
using CityBuilder.Managers;

using BRARIMEX.ServiceLocation;

using Priority_Queue;

namespace Brineria.Game.Pathfinding
{
    public class CellPathfinder {


        /// <summary>
        /// Grid distance without diagonals: cells (2,3) and (5,1) give |2-5| + |3-1| = 5.
        /// </summary>
        private static int Manhattan(GridCell n1, GridCell n2)
        {
            return UnityEngine.Mathf.Abs(n1.X - n2.X) + UnityEngine.Mathf.Abs(n1.Y - n2.Y);
        }

        /// <summary>
        /// Recurses back through FROM to the start, which has no entry and ends the recursion, then
        /// appends cells while unwinding, so the list runs from start to goal inclusive.
        /// </summary>
        private static List<GridCell> ReconstructPath(Node pNode, Dictionary<Node, Node> FROM)
        {
            if (FROM.ContainsKey(pNode))
            {
                var path = ReconstructPath(FROM[pNode], FROM);
                path.Add(pNode.gridCell);
                return path;
            }
            else
            {
                return new List<GridCell> { pNode.gridCell };
            }
        }

        /// <summary>
        /// Returns the cells from start to goal, or an empty list if the goal is unreachable;
        /// wallTest can block any cell, the goal included, but the start is never tested.
        /// </summary>
        public static List<GridCell> Search(GridCell pStart, GridCell pGoal, Func<GridCell, bool> wallTest = null, Func<GridCell, GridCell, int> Heuristic = null)
        {
            if (Heuristic == null) Heuristic = Manhattan;

            // Result default empty list
            List<GridCell> result = new List<GridCell>();

            // One Node per cell, so every later lookup of a cell returns the instance that the
            // scores, sets and queue are keyed on.
            Dictionary<GridCell, Node> nodes = new Dictionary<GridCell, Node>();
            Dictionary<Node, bool> closedSet = new Dictionary<Node, bool>();
            HeapPriorityQueue<Node> openSet = new HeapPriorityQueue<Node>(10000);

            Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();

            // For each node, cost of getting from the start node to that node.
            Dictionary<Node, int> gScore = new Dictionary<Node, int>();
            // For each node, cost of getting from the start node to the goal through that node.
            // Fully Estimated Travel Cost
            Dictionary<Node, int> fScore = new Dictionary<Node, int>();

            Node current;
            var start = new Node(pStart);
            var goal = new Node(pGoal);
            nodes[pStart] = start;
            // Pre-registering the goal makes the neighbour lookup for pGoal return this same
            // object, which the current == goal check relies on.
            nodes[pGoal] = goal;


            openSet.Enqueue(start, 0);
            gScore[start] = 0;
            fScore[start] = Heuristic(pStart, pGoal);

            while (openSet.Count > 0)
            {
                // The goal test runs when a node leaves the queue, not when it is first seen as a
                // neighbour.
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
                var adjancent = current.gridCell.CellsOnSides();
                foreach (var c in adjancent)
                {
                    Node neighbour;
                    if (nodes.ContainsKey(c))
                    {
                        neighbour = nodes[c];
                    }
                    else
                    {
                        neighbour = nodes[c] = new Node(c);
                    }


                    // If this node was evaluated in the past or is impossible to walk, skip it.
                    if (closedSet.ContainsKey(neighbour) || (wallTest != null && wallTest(neighbour.gridCell)))
                    {
                        continue;
                    }
                    // The walking distance from the start to this node + 1 ...
                    int tentativeGScore = gScore[current] + 1;

                    // .. if this node is not evaluated or near ..
                    if (openSet.Contains(neighbour) == false || tentativeGScore < gScore[neighbour])
                    {
                        // The Contains check short-circuits, so gScore[neighbour] is only read for
                        // queued nodes; a node queued with gScore 5 and now reached from one with
                        // gScore 3 drops to 4 and takes that predecessor.
                        cameFrom[neighbour] = current;
                        gScore[neighbour] = tentativeGScore;

                        // .. the new travel cost, and count the heuristic score for further searches ..
                        fScore[neighbour] = tentativeGScore + Heuristic(neighbour.gridCell, pGoal);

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
            return result;
        }

        /// <summary>
        /// Returns the first cell passing goal in breadth-first order, so one with the fewest
        /// side-steps, or null if none is reachable; pStart is tested by goal but not by wallTest.
        /// </summary>
        public static GridCell FindCell(GridCell pStart, Func<GridCell, bool> goal, Func<GridCell,bool> wallTest = null)
        {
            var result = default(GridCell);
            var closedSet = new Dictionary<GridCell, bool>();
            var openSet = new Queue<GridCell>();
            openSet.Enqueue(pStart);
            // Cells are marked when queued, so each is queued once; only ContainsKey is read, so
            // the stored bool has no effect.
            closedSet.Add(pStart, false);
            GridCell current = null;
            while (openSet.Count > 0)
            {
                current = openSet.Dequeue();
                closedSet[current] = true;
                if (goal(current))
                {
                    result =  current;
                    break;
                }
                var adjancent = current.CellsOnSides();
                foreach (var c in adjancent)
                {
                    if (!closedSet.ContainsKey(c))
                    {
                        if ((wallTest == null || !wallTest(c)))
                        {
                            openSet.Enqueue(c);
                            closedSet.Add(c, false);
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Layer j holds the cells first reached in j steps, each linked to its parent; after
        /// GridOperations.MaxRadialSearchLayer layers with no target, request.result is left
        /// unchanged.
        /// </summary>
        public static IEnumerator PathfindingCoroutine(PathfindingRequest request)
        {
            yield return null;

            var mTraversedCells = new HashSet<GridCell> { };
            var mPreviousNodes = new List<PathfindingNode>
                {
                    new PathfindingNode { cell = request.start },
                };
            for (int j = 0; j < GridOperations.MaxRadialSearchLayer; j++)
            {
                // The whole layer is tested before it is expanded; at j = 0 the only candidate is
                // the start cell.
                var mTarget = mPreviousNodes.FirstOrDefault(item => request.targetCheck(item.cell));
                if (mTarget != null)
                {
                    var mPath = new List<GridCell>();
                    PathfindingNode mNode = mTarget;
                    // Follows parents from the target, so the list runs target-first, and it stops
                    // at the node whose parent is the start, leaving the start out unless it is
                    // the target; a target two steps out gives [target, middle cell].
                    do
                    {
                        mPath.Add(mNode.cell);
                        if (mNode.parent != null)
                        {
                            mNode = mNode.parent;
                        }
                    } while (mNode.parent != null);
                    request.result = mPath;
                    yield break;
                }
                // The query is lazy and runs at ToList. Add returns false for a cell already seen,
                // so each cell joins one layer at most; Add runs before the prohibition test, so a
                // prohibited cell is marked too.
                IEnumerable<PathfindingNode> mQ =
                    from mPrevious in mPreviousNodes
                    from mCell in mPrevious.cell.CellsOnSides()
                    // Bind 
                    let a = new { mPrevious, mCell }
                    // Condition 
                    where mTraversedCells.Add(a.mCell) && !request.prohibition(a.mCell)
                    // Pseudo selection of the resulting collection 
                    select new PathfindingNode
                    {
                        cell = a.mCell,
                        parent = a.mPrevious
                    };

                mPreviousNodes = mQ.ToList();
                // Layers 0 to 10 run without pausing; from j = 11 on, each layer yields once.
                if(j > 10)
                    yield return null;
            }
        }

    }

    public class PathfindingRequest
    {
        public GridCell start;
        public Predicate<GridCell> targetCheck;
        public Predicate<GridCell> prohibition;

        public List<GridCell> result; 
    }
    public class PathfindingTicket : AsyncTicket
    {
        public List<GridCell> path = new List<GridCell>();
    }

    public class PathfindingNode
    {
        public PathfindingNode parent;
        public GridCell cell;
    }
}
