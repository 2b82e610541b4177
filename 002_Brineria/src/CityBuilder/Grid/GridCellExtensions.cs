using System.Collections.Generic;
using CityBuilder.Managers;
using UnityEngine;

namespace CityBuilder.Grid
{
	public static class GridCellExtensions
	{
		/// <summary>
		/// The flat box covering the cells' squares; an empty box at the origin when there is none.
		/// </summary>
		public static void GetBounds(this IList<GridCell> cells, out Bounds bounds)
		{
			bounds = new Bounds(Vector3.zero, Vector3.zero);
			for (int i = 0; i < cells.Count; i++)
			{
				var pivot = cells[i].Pivot;
				var far = pivot + new Vector3(GridManager.CellSize, 0f, GridManager.CellSize);
				if (i == 0)
					bounds = new Bounds(pivot, Vector3.zero);
				else
					bounds.Encapsulate(pivot);
				bounds.Encapsulate(far);
			}
		}
	}
}
