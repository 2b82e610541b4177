/*
 * Holds the weighted item tables that random chest rewards use for tools, warehouse upgrades,
 * collection items and charger items.
 */
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class ChestsConfig
	{
		//chances to item in the types
		public DynamicArray<GameEntityChance> toolsRewardChance;
		public DynamicArray<GameEntityChance> expansionsRewardChance;
		public DynamicArray<GameEntityChance> collectionItemsChance;
		public DynamicArray<GameEntityChance> collectionChargeItemsChance;
	}
}
