/*
 * Fills the caller's buffer with buildings chosen for a player and level.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
	public interface IQuestBuildings
	{
		void Select(Player player, int playerLevel, List<BuildingEntity> buffer);
	}
}
