using System;

namespace CityBuilder.Roads
{
	/// <summary>
	/// Marks a field holding road cell sides, for the editor to show them as flags.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RoadCellSidesAttribute : Attribute
	{
	}
}
