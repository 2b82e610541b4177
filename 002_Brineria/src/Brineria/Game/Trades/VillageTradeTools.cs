/*
 * Helpers for building village trade offers. GetVillageTradeItems tags each candidate item as
 * InCity or InStorage. FilterVillageTradeItems narrows those by a level window, by availability
 * and, optionally, by inventory count. GetVillageTradeReward converts a price list into money, XP,
 * reputation and trade time. CalculateDifficulty and CalculateTimeDifficulty score an existing
 * trade from config weights. Mono holds a lazily created shared instance, and temporary arrays are
 * taken from and returned to the DynamicArray pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Trades
{
	public class VillageTradeTools
	{
		protected static VillageTradeTools mono;

		public static VillageTradeTools Mono
		{
			get { return mono ?? (mono = new VillageTradeTools()); }
		}

		public struct TradeItem
		{
			public ItemEntity item;
			public int produceTime;

			/// <summary>
			/// Items of tier 0 or below add themselves. Higher tiers add each item found in their
			/// produce job's price, and nothing if they have no produce job.
			/// </summary>
			public void GetSubItems(DynamicArray<GameEntity> buffer)
			{
				if (item == null)
				{
					return;
				}
				if (item.Tier <= 0)
				{
					buffer.Add(item);
					return;
				}
				var job = item.ProduceJob;
				if (job != null)
				{
					for (int i = 0; i < job.price.Count; i++)
					{
						var cnt = job.price[i];
						if (cnt.entity.AsItem(out ItemEntity hasItem))
						{
							buffer.Add(hasItem);
						}
					}
				}
			}
		}

		public interface IHaveTradeItem
		{
			TradeItem TradeItem { get; set; }
		}

		/// <summary>
		/// Values combine as a bitmask; the filter tests for overlap with a bitwise AND.
		/// </summary>
		[Flags]
		public enum VillageTradeItemAvailability
		{
			InCity = 0x01,
			InStorage = 0x02,
		}

		public struct VillageTradeItem : IHaveTradeItem
		{
			public VillageTradeItemAvailability availability;

			public TradeItem TradeItem { get; set; }
		}

		public struct FilteredVillageTradeItem : IHaveTradeItem
		{
			public int count;
			public VillageTradeItemAvailability availability;

			public TradeItem TradeItem { get; set; }
		}

		public struct VillageTradeReward
		{
			public GameEntityCount moneyReward;
			public GameEntityCount xpReward;
			public GameEntityCount reputationReward;
			public int tradeTime;
		}

		public struct VillageTradeItemsFilter
		{
			public bool countFromInventory;
			public VillageTradeItemAvailability availability;
			/// <summary>
			/// Zero or negative means the window starts at level 0.
			/// </summary>
			public int levelRange;
		}

		public void GetVillageTradeItems(Player activePlayer, DynamicArray<ItemEntity> items, DynamicArray<VillageTradeItem> buffer)
		{
			// Walks the input in reverse, so the buffer ends up in reverse order. An item is
			// InCity when the main city (the default-level city, or the active city as a fallback)
			// has a finished building whose jobs include the item's produce job. Otherwise it is
			// InStorage, which is also the case when activePlayer is null.
			for (int i = items.size - 1; i >= 0; --i)
			{
				ItemEntity item = items.array[i];
				
				bool inCity = false;
				if (activePlayer != null)
				{
					CityMapEntity mainCityMap = GameData.Cities.GetByKey2(GameLevels.Default);
					PlayerCity city = activePlayer.country.GetCity(mainCityMap.ID) ?? activePlayer.City;
					var enumerator = city.Entity.buildings.GetEnumerator();
					while (!inCity && enumerator.MoveNext())
					{
						PlayerBuilding building = enumerator.Current.Value;
						inCity |= building != null && !building.IsUnderConstruction() && building.Building.jobs.Contains(item.produceJobID);
					}
				}
				buffer.Add(new VillageTradeItem()
				{
					TradeItem = new TradeItem()
					{
						item = item,
						produceTime = CollectionItemTools.Mono.GetFullProduceTime(item),
					},
					availability = inCity ? VillageTradeItemAvailability.InCity : VillageTradeItemAvailability.InStorage,
				});
			}
		}

		public void FilterVillageTradeItems(Player player, VillageTradeItemsFilter filter, DynamicArray<VillageTradeItem> items, DynamicArray<FilteredVillageTradeItem> buffer)
		{
			var level = new RangeInt32();
			level.max = player.Level;
			// Example: at level 12, a levelRange of 5 gives min 7, while a levelRange of 20 clamps
			// min to 0.
			level.min = filter.levelRange > 0 ? BRARIMEXMath.Max(0, level.max - filter.levelRange) : 0;

			var count =  filter.countFromInventory;
			var buildingCount = DynamicArray<BuildingEntity>.Lazy.Get();
			
			for (int i = 0; i < items.size; i++)
			{
				var tmpItem = items.array[i];
				var hasItem = tmpItem.TradeItem.item;
				if (!level.Contains(hasItem.MinLevel))
				{
					continue;
				}
				
				// Tree items skip the availability test: either their produce job is reproducible,
				// or some building holding that contract job is a tree building.
				bool isTree = (hasItem.ProduceJob != null) && hasItem.ProduceJob.IsReproducible();
				if (!isTree)
				{
					//find building
					buildingCount.Clear();
					CollectionItemTools.Mono.GetBuildingWithContractJob(hasItem.produceJobID, buildingCount);
					for (int j = 0; j < buildingCount.size; j++)
					{
						var tmpBuilding = buildingCount.array[j];
						if (!tmpBuilding.IsTreeBuilding())
						{
							continue;
						}
						isTree = true;
						break;
					}
				}
				
				if (isTree || (tmpItem.availability & filter.availability) != 0)
				{
					// With countFromInventory, the count is the inventory amount and items the
					// player has none of are dropped; otherwise the count is int.MaxValue.
					int countTo = count ? player.Inventory.Count(hasItem) : int.MaxValue;
					if (countTo > 0)
					{
						buffer.Add(new FilteredVillageTradeItem()
						{
							TradeItem = tmpItem.TradeItem,
							availability = tmpItem.availability,
							count = countTo,
						});
					}
				}
			}
			DynamicArray<BuildingEntity>.Lazy.Return(ref buildingCount);
		}
		
		#region Rewards

		public VillageTradeReward GetVillageTradeReward(Player player, IList<GameEntityCount> price, GameEntity assistant, PlayerTradeType type)
		{
			// Non-item price entries are left out when the items are tagged, but the full price
			// list is still passed to the reward calculation.
			DynamicArray<ItemEntity> numbers = DynamicArray<ItemEntity>.Lazy.Get();
			for (int i = 0; i < price.Count; i++)
			{
				GameEntityCount numberCount = price[i];
				ItemEntity number = numberCount.entity.AsItem();
				if (number != null)
				{
					numbers.Add(number);
				}
			}
			
			var items = DynamicArray<VillageTradeItem>.Lazy.Get();
			this.GetVillageTradeItems(player, numbers, items);
			var ret = this.GetVillageTradeReward(price, type, items);
			
			DynamicArray<ItemEntity>.Lazy.Return(ref numbers);
			DynamicArray<VillageTradeItem>.Lazy.Return(ref items);

			return ret;
		}

		public VillageTradeReward GetVillageTradeReward<T>(IList<GameEntityCount> price, PlayerTradeType type, DynamicArray<T> items) where T : IHaveTradeItem
		{
			VillageTradesDynamicConfig config = GameData.DynamicConfig.villageTrades;

			int tTime = 0;
			int xp = 0;
			int money = 0;
			int i, j;
			// Each price line uses its first matching trade item and adds produceTime, XP and
			// money, each times the line's count. Lines with no match add nothing.
			for (i = 0; i < price.Count; i++)
			{
				GameEntityCount priceItem = price[i];
				int count = priceItem.count;
				for (j = 0; j < items.size; j++)
				{
					T tradeItem = items.array[j];
					if (priceItem.entity == tradeItem.TradeItem.item)
					{
						tTime += tradeItem.TradeItem.produceTime * count;
						xp += tradeItem.TradeItem.item.SaleConfig.GetXPReward(config.xpRewardTime) * count;
						money += tradeItem.TradeItem.item.SaleConfig.GetMoneyPrice(config.moneyRewardTime) * count;
						break;
					}
				}
			}

			// Example: a tTime of 5400 seconds is 90 minutes after the ceiling, so rtime is the
			// square root of 90, about 9.49.
			float rtime = Mathf.Sqrt(Mathf.CeilToInt(tTime / 60f));
			
			float scale = config.rewardScale.Lerp(UnityEngine.Random.value);
			float mul = config.rewardBonus.TryGet(type, 1f);
			float subtotal = xp + money + rtime;
			// Example: XP 40, money 60 and rtime 9.49 give a subtotal of 109.49. A scale of 0.5
			// gives moneytotal 55; with mul 1, exptotal is 55 and playertotal is ceil(54.49),
			// which is 55. Each total is at least 1.
			int moneytotal = BRARIMEXMath.Max(1, Mathf.CeilToInt(subtotal * scale));
			int exptotal = BRARIMEXMath.Max(1, Mathf.CeilToInt(moneytotal * mul));
			int playertotal = BRARIMEXMath.Max(1, Mathf.CeilToInt((subtotal - moneytotal) * mul));

			var finalReward = new VillageTradeReward
			{
				moneyReward = new GameEntityCount(GameEntity.Money, playertotal),
				xpReward = new GameEntityCount(GameEntity.XP, exptotal),
				reputationReward = new GameEntityCount(GameEntity.XP, BRARIMEXMath.Max(1, Mathf.CeilToInt(rtime))),
				tradeTime = tTime,
			};
			
			return finalReward;
		}

		public int CalculateDifficulty(PlayerTrade trade, int playerLevel)
		{
			float difficulty = 0;
			
			int maxTier = 0;
			int maxTierCount = 0;
			// The highest item tier wins on a strict greater-than, so among lines of equal tier
			// the first one supplies maxTierCount.
			for (int c = 0; c < trade.Price.Count; c++)
			{
				GameEntityCount line = trade.Price[c];
				if (line.entity.type == GameEntityType.Items)
				{
					int typeTier = line.entity.AsItem().Tier;
					if (typeTier > maxTier)
					{
						maxTier = typeTier;
						maxTierCount = line.count;
					}
				}
			}
			
			float tierMax = GameData.DynamicConfig.villageTrades.villageDifficultyTierMax;
			float tierWeight = GameData.DynamicConfig.villageTrades.villageDifficultyTierWeight;
			float timeMax = GameData.DynamicConfig.villageTrades.villageDifficultyTimeMax;
			float timeWeight = GameData.DynamicConfig.villageTrades.villageDifficultyTimeWeight;
			float qtWeight = GameData.DynamicConfig.villageTrades.villageDifficultyQtWeight;
			float itcWeight = GameData.DynamicConfig.villageTrades.villageDifficultyItemsCountWeight;
			float itcMax = GameData.DynamicConfig.villageTrades.villageDifficultyItemsCountMax;
						
			float tierByPlayerLevel = GameData.VillageTradesConfig.GetMaxTierCount(maxTier, playerLevel);
			// Floored at 1 so the quantity term never divides by a value below 1.
			if (tierByPlayerLevel < 1)
			{
				tierByPlayerLevel = 1f;
			}
			
			// Sums four weighted ratios: tier, time in minutes, top-tier quantity and line count,
			// then rounds up. Example: maxTier 2 with tierMax 4 and weight 1 adds 0.75.
			difficulty += ((maxTier + 1) / tierMax) * tierWeight;
			difficulty += (float)((trade.time / 60f) / timeMax) * timeWeight; 
			difficulty += ((maxTierCount / tierByPlayerLevel) * qtWeight); 
			difficulty += ((trade.Price.Count / itcMax) * itcWeight); 

			return Mathf.CeilToInt(difficulty);
		}

		public float CalculateTimeDifficulty(PlayerTrade trade, int level)
		{
			VillageTradeLevelConfig levelConfig = GameData.VillageTradesConfig.GetTradesConfig(level);
			VillageTradeOrderConfig tradeConfig = levelConfig.GetOrder(trade.type);
			RangeInt32 tradeTime = tradeConfig.time;
			// Gives the trade time's position within the configured range for its level and type,
			// clamped to 0..1. Example: a min of 600 with Width 1200 and a time of 1200 gives 0.5.
			return BRARIMEXMath.Clamp01(((float)(trade.time - tradeTime.min)) / ((float)tradeTime.Width));			
		}
		
		#endregion
	}
}
