/*
 * Sorts pairs of a module point and its runtime module by the module's IndexID, and by the point's
 * layer when the IndexIDs are equal.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game
{
	internal class ModulePointsLayerSort : IComparer<BRARIMEX.KeyValue<ModulePointEntity, RuntimeBuildingModule>>
	{
		public int Compare(BRARIMEX.KeyValue<ModulePointEntity, RuntimeBuildingModule> x, BRARIMEX.KeyValue<ModulePointEntity, RuntimeBuildingModule> y)
		{
			var indexComparison = x.value.IndexID.CompareTo(y.value.IndexID);
			return indexComparison != 0 ? indexComparison : x.key.layer.CompareTo(y.key.layer);
		}
	}
}
