using CityBuilder.Buildings.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CityBuilder.Grid
{
	/// <summary>
	/// Per the remarks, a building is replaced only when every test passes. ConflictingCells
	/// delivers a list of grid cells to subscribers.
	/// </summary>
	public interface IGroupCellWatcher
	{
		/// <summary>
		/// Tests the building.
		/// </summary>
		/// <param name="runtimeBuilding">The runtime building.</param>
		/// <returns></returns>
		/// <remarks>If all test are true then replace building</remarks>
		bool TestBuilding( IRuntimeBuilding runtimeBuilding );

		/// <summary>
		/// Tests a cell.
		/// </summary>
		/// <param name="cell">The cell to test.</param>
		/// <returns><c>true</c> if the cell passes; otherwise <c>false</c>.</returns>
		/// <remarks>If all test are true then replace building</remarks>
		bool TestCell( GridCell cell );

		/// <summary>
		/// Occurs when [conflicting cells].
		/// </summary>
		event Action<List<GridCell>> ConflictingCells;
	}
}
