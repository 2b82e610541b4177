using System.Collections.Generic;
using Brineria.Game.Trades;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// The village orders config: orders[level - 1] holds the orders of that level, slotsByLevel is
	/// sorted by level.
	/// </summary>
	public class VillageTradesConfig
	{
		public int ID;
		public DynamicArray<VillageTradeLevelConfig> orders;
		public DynamicArray<VillageTradesSlotConfig> slotsByLevel;
		public DynamicArray<VillageTradesTierConfig> tiersConfig;
		public Dictionary<PlayerTradeType, int> levelRanges;

		/// <summary>
		/// The orders of this level; past the last configured level the last one holds, below the
		/// first the first one.
		/// </summary>
		public VillageTradeLevelConfig GetTradesConfig(int level)
		{
			if (orders == null || orders.size == 0)
				return new VillageTradeLevelConfig { level = level, orders = new DynamicArray<VillageTradeOrderConfig>() };
			int index = level - 1;
			if (index < 0) index = 0;
			if (index >= orders.size) index = orders.size - 1;
			return orders.array[index];
		}

		/// <summary>
		/// The slots of the highest configured level not above this one (the first when all are
		/// above).
		/// </summary>
		public VillageTradesSlotConfig GetSlotsConfig(int level)
		{
			if (slotsByLevel == null || slotsByLevel.size == 0)
				return default(VillageTradesSlotConfig);
			var result = slotsByLevel.array[0];
			for (int i = 1; i < slotsByLevel.size; i++)
			{
				if (slotsByLevel.array[i].level > level)
					break;
				result = slotsByLevel.array[i];
			}
			return result;
		}

		/// <summary>
		/// The most items of this tier an order may ask at this player level; 0 when not
		/// configured.
		/// </summary>
		public int GetMaxTierCount(int tier, int playerLevel)
		{
			if (tiersConfig == null) return 0;
			VillageTradesTierConfig best = null;
			for (int i = 0; i < tiersConfig.size; i++)
			{
				var config = tiersConfig.array[i];
				if (config == null || config.level > playerLevel) continue;
				if (best == null || config.level > best.level) best = config;
			}
			if (best == null || best.maxCount == null || tier < 0 || tier >= best.maxCount.size)
				return 0;
			return best.maxCount.array[tier];
		}
	}
}
