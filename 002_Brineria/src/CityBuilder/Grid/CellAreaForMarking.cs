using System;
using System.Collections.Generic;

namespace CityBuilder.Grid
{
	/// <summary>
	/// The cells of the rectangle spanned by two corner cells, both corners included, in either
	/// order.
	/// </summary>
	public class CellAreaForMarking
	{
		public readonly HashSet<GridCell> GridCells = new HashSet<GridCell>();

		public CellAreaForMarking(GridCell start, GridCell end)
		{
			int minX = Math.Min(start.X, end.X), maxX = Math.Max(start.X, end.X);
			int minY = Math.Min(start.Y, end.Y), maxY = Math.Max(start.Y, end.Y);
			for (int x = minX; x <= maxX; x++)
			{
				for (int y = minY; y <= maxY; y++)
				{
					GridCells.Add(GridCell.Get(x, y));
				}
			}
		}
	}
}
