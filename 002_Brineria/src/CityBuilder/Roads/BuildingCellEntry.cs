using System.Collections.Generic;
using CityBuilder.Buildings.Data;

namespace CityBuilder.Roads
{
	/// <summary>
	/// A building on the grid and the placements it moved from, the latest on top.
	/// </summary>
	public class BuildingCellEntry
	{
		public IPlacingBuilding placingBuilding;
		public Stack<IBuildingMovementResult> history = new Stack<IBuildingMovementResult>();
	}
}
