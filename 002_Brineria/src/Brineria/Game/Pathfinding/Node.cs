/*
 * Priority-queue entry holding one grid cell for pathfinding.
 */
using CityBuilder.Grid;
using Brineria.Game;
using Priority_Queue;
using UnityEngine;

namespace Brineria.Game.Pathfinding
{
	internal class Node : PriorityQueueNode
	{
		public Node(GridCell pCell) { this.gridCell = pCell; }
		public GridCell gridCell;
	}
}
