/*
 * Holds the world market tables and picks from them. GetRandomItem draws one item weighted by
 * toolsChance, and GetRandomItemChanceConfig rolls a tier under a cap from the night or default
 * table. GetPriceConfig and GetCountConfig look up a row by item type and tier, and they never
 * return null.
 */
using Brineria.Game.Trades;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// How the world market's emulated traders and their offers are made up.
	/// </summary>
	public class WorldTradesConfig
	{
		public DynamicArray<WorldTradeScatterLevelConfig> scatterLevel;
		public DynamicArray<WorldTradeConfig> slots;
		public DynamicArray<WorldTradeItemConfig> items;
		public DynamicArray<WorldTradeItemCountConfig> itemsCount;
		public DynamicArray<WorldTradePriceConfig> slotPrices;
		public DynamicArray<WorldTradeTierChanceConfig> defaultItemsChance;
		public DynamicArray<WorldTradeTierChanceConfig> nightItemsChance;
		public DynamicArray<WorldTradeItemChance> toolsChance;

		/// <summary>
		/// Picks one of the items weighted by toolsChance; items without a chance are left out
		/// unless none has one, then the pick is uniform.
		/// </summary>
		public WorldTradeTools.WorldTradeItem GetRandomItem(DynamicArray<WorldTradeTools.WorldTradeItem> availableItems)
		{
			if (availableItems == null || availableItems.size == 0)
				return default(WorldTradeTools.WorldTradeItem);

			// Weights line up with availableItems by index, and each starts at zero.
			var weights = new float[availableItems.size];
			float sum = 0f;
			for (int i = 0; i < availableItems.size; i++)
			{
				var item = availableItems.array[i].item;
				// A null item, or no toolsChance table, leaves that item's weight at zero.
				if (item == null || toolsChance == null) continue;
				for (int j = 0; j < toolsChance.size; j++)
				{
					if (toolsChance.array[j].itemID == item.ID)
					{
						// The first toolsChance entry with this item's ID sets the weight, and any
						// later duplicates are ignored.
						weights[i] = toolsChance.array[j].Chance;
						break;
					}
				}
				sum += weights[i];
			}

			// With no positive total, the pick is uniform, so zero-chance items can still come
			// out.
			if (sum <= 0f)
				return availableItems.array[UnityEngine.Random.Range(0, availableItems.size)];

			// Walks down the weights, for example [2, 0, 3] with sum 5 and roll 3.5: 3.5 − 2 =
			// 1.5, then 1.5 − 0 = 1.5, then 1.5 − 3 = −1.5, so index 2 is chosen.
			float roll = UnityEngine.Random.Range(0f, sum);
			for (int i = 0; i < availableItems.size; i++)
			{
				roll -= weights[i];
				if (roll < 0f && weights[i] > 0f)
					return availableItems.array[i];
			}
			// A roll equal to sum never goes below zero, so the last item with a positive weight
			// is taken instead.
			for (int i = availableItems.size - 1; i >= 0; i--)
			{
				if (weights[i] > 0f)
					return availableItems.array[i];
			}
			return availableItems.array[0];
		}

		/// <summary>
		/// Rolls a tier no higher than maxTier, from the night chances for night items and the
		/// default ones otherwise; maxTier itself when none fits.
		/// </summary>
		public WorldTradeTierChanceConfig GetRandomItemChanceConfig(WorldTradeItemType type, int maxTier)
		{
			// Only the Night type reads nightItemsChance; every other type uses
			// defaultItemsChance.
			var chances = type == WorldTradeItemType.Night ? nightItemsChance : defaultItemsChance;
			var fitting = new DynamicArray<WorldTradeTierChanceConfig>();
			if (chances != null)
			{
				for (int i = 0; i < chances.size; i++)
				{
					var chance = chances.array[i];
					if (chance != null && chance.tier <= maxTier)
						fitting.Add(chance);
				}
			}
			// The fallback is a new object, so it is not stored in either table.
			if (fitting.size == 0)
				return new WorldTradeTierChanceConfig { tier = maxTier, Chance = 1f };
			return GameBalanceTools.GetRandomValue(fitting);
		}

		/// <summary>
		/// Returns an exact type-and-tier row if there is one. Otherwise it returns the first row
		/// with the same tier, and failing that a new config with only type and tier set.
		/// </summary>
		public WorldTradePriceConfig GetPriceConfig(WorldTradeItemType type, int tier)
		{
			WorldTradePriceConfig sameTier = null;
			if (slotPrices != null)
			{
				for (int i = 0; i < slotPrices.size; i++)
				{
					var config = slotPrices.array[i];
					if (config == null || config.tier != tier) continue;
					// Returning at once lets an exact match win over a same-tier row found
					// earlier.
					if (config.type == type) return config;
					if (sameTier == null) sameTier = config;
				}
			}
			// For example, asking for Night at tier 3 when only another type has a tier-3 row
			// returns that row.
			return sameTier ?? new WorldTradePriceConfig { type = type, tier = tier };
		}

		public WorldTradeItemCountConfig GetCountConfig(WorldTradeItemType type, int tier)
		{
			WorldTradeItemCountConfig sameTier = null;
			if (itemsCount != null)
			{
				for (int i = 0; i < itemsCount.size; i++)
				{
					var config = itemsCount.array[i];
					if (config == null || config.tier != tier) continue;
					if (config.type == type) return config;
					if (sameTier == null) sameTier = config;
				}
			}
			// Uses the same lookup order as GetPriceConfig, and the built fallback allows a
			// maxCount of 2.
			return sameTier ?? new WorldTradeItemCountConfig { type = type, tier = tier, maxCount = 2 };
		}
	}
}
