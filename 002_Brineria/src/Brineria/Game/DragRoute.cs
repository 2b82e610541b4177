/*
 * Walks a list of points as successive legs, each running from the current point to the next. With
 * three points, the legs are 0→1 and 1→2, then 2→2 once the last point is reached. Further calls
 * to FinishCurrentDrag stay clamped at the last index.
 */
using UnityEngine;

namespace Brineria.Game
{
	using System.Collections.Generic;

	public class DragRoute
	{
		protected int currentDragRouteIndex = 0;

		public DragRoute (List<Vector3> dragPoints)
		{
			DragPoints = dragPoints;
		}

		public List<Vector3> DragPoints { get; protected set; }

		public Vector3 CurrentDragStart
		{
			get
			{
				return DragPoints[currentDragRouteIndex];
			}
		}

		public Vector3 CurrentDragEndpoint
		{
			get
			{
				if (currentDragRouteIndex + 2 <= DragPoints.Count)
				{
					return DragPoints[currentDragRouteIndex + 1];
				}

				return CurrentDragStart;
			}
		}

		public void FinishCurrentDrag()
		{
			currentDragRouteIndex++;
			currentDragRouteIndex = Mathf.Clamp(currentDragRouteIndex, 0, DragPoints.Count - 1);
		}
	}
}
