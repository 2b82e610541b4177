using System;
using System.Collections.Generic;
using CityBuilder.Managers;
using UnityEngine;

namespace CityBuilder.Grid
{
	/// <summary>
	/// One cell of the city grid. Cells are shared: Get gives the same instance for the same
	/// coordinates, so cells compare and hash by their coordinates.
	/// </summary>
	public class GridCell : IEquatable<GridCell>
	{
		static readonly Dictionary<long, GridCell> cells = new Dictionary<long, GridCell>();

		readonly int x;
		readonly int y;

		GridCell(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X { get { return x; } }

		public int Y { get { return y; } }

		/// <summary>
		/// The cell's corner with the lowest x and z.
		/// </summary>
		public Vector3 Pivot
		{
			get { return new Vector3(x * GridManager.CellSize, 0f, y * GridManager.CellSize); }
		}

		public Vector3 Center
		{
			get { return new Vector3((x + 0.5f) * GridManager.CellSize, 0f, (y + 0.5f) * GridManager.CellSize); }
		}

		public static GridCell Get(int x, int y)
		{
			long key = ((long)x << 32) | (uint)y;
			GridCell cell;
			lock (cells)
			{
				if (!cells.TryGetValue(key, out cell))
				{
					cell = new GridCell(x, y);
					cells.Add(key, cell);
				}
			}
			return cell;
		}

		public static GridCell FromPosition(Vector3 position)
		{
			return Get((int)Math.Floor(position.x / GridManager.CellSize), (int)Math.Floor(position.z / GridManager.CellSize));
		}

		/// <summary>
		/// The four cells that share a side with this one.
		/// </summary>
		public List<GridCell> CellsOnSides()
		{
			return new List<GridCell>(4)
			{
				Get(x + 1, y),
				Get(x - 1, y),
				Get(x, y + 1),
				Get(x, y - 1)
			};
		}

		public bool Equals(GridCell other)
		{
			return !ReferenceEquals(other, null) && other.x == x && other.y == y;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as GridCell);
		}

		public override int GetHashCode()
		{
			return (x * 397) ^ y;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", x, y);
		}
	}
}
