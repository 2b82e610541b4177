using System;

namespace CityBuilder.Roads
{
	/// <summary>
	/// A grid step from one cell to another, in cells.
	/// </summary>
	[Serializable]
	public struct CellOffset : IEquatable<CellOffset>
	{
		public int offsetX;
		public int offsetY;

		public bool Equals(CellOffset other)
		{
			return offsetX == other.offsetX && offsetY == other.offsetY;
		}

		public override bool Equals(object obj)
		{
			return obj is CellOffset && Equals((CellOffset)obj);
		}

		public override int GetHashCode()
		{
			return (offsetX * 397) ^ offsetY;
		}
	}
}
