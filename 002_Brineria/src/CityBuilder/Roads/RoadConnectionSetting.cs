using System;
using System.Collections.Generic;

namespace CityBuilder.Roads
{
	/// <summary>
	/// Which road piece, turned how, joins a road to neighbours at these offsets.
	/// </summary>
	[Serializable]
	public class RoadConnectionSetting
	{
		public List<CellOffset> offsets;
		public RoadType roadType;
		public PlacableRotation rotation;

		/// <summary>
		/// True when the other offsets are the same set as these, in any order.
		/// </summary>
		public bool HasSameOffsets(List<CellOffset> other)
		{
			int count = offsets != null ? offsets.Count : 0;
			int otherCount = other != null ? other.Count : 0;
			if (count != otherCount) return false;
			for (int i = 0; i < count; i++)
			{
				if (!other.Contains(offsets[i])) return false;
				if (!offsets.Contains(other[i])) return false;
			}
			return true;
		}
	}
}
