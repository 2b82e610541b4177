/*
 * Takes a list of buildings and returns them as an ordered list.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
	public interface IQuestBuildingsSorter
	{
		List<BuildingEntity> OrderBy(List<BuildingEntity> buildings);
	}
}
