/*
 * Describes chest definitions and the reward entries a chest can yield. ChestEntity holds the
 * chest's reward list, its slot range and a preview list, and GetVisibleReward samples that
 * preview for display. Each BaseChestReward subclass rolls its own outcome for a player into a
 * shared transfer buffer. Each subclass can also report whether a given transfer could have come
 * from it. ItemChestReward yields one fixed entity with a rolled count. RandomItemChestReward
 * picks an item from the items available to the player by tier, resource type and level window.
 */
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.Jobs;

namespace Brineria.Game
{
	public class ChestEntity : IHaveID
	{
		public int ID { get; set; }

		public int unlockTime;
		public int itemId;
		public int altarDecorId;
		public DynamicArray<BaseChestReward> reward;
        public DynamicArray<GameEntityCount> visibleReward;
		public RangeInt32 slotsCount;
		public AssetUri view3D;

		/// <summary>
		/// A chest with zero or negative unlock time opens without waiting.
		/// </summary>
		public bool IsInstantly => unlockTime <= 0;

		public ItemEntity Item => GameEntity.Item(itemId).AsItem();

		/// <summary>
		/// Appends to the buffer without clearing it: first up to pets distinct draws among
		/// pet-carving entries, then up to items draws among the other item entries. Entries whose
		/// entity is not an item are never drawn.
		/// </summary>
		public void GetVisibleReward(DynamicArray<GameEntityCount> buffer, int pets = 3, int items = 2)
		{
			GetVisibleReward(true, pets, buffer);
			GetVisibleReward(false, items, buffer);
		}

		private void GetVisibleReward(bool pet, int count, DynamicArray<GameEntityCount> buffer)
		{
			DynamicArray<GameEntityCount> selection = DynamicArray<GameEntityCount>.Lazy.Get();
			for (int i = 0; i < visibleReward.size; i++)
			{
				GameEntityCount entry = visibleReward.array[i];
				if (entry.entity.AsItem(out ItemEntity itemEntity) && pet == (itemEntity.ResourceTypeID == GameConstants.PET_CARVINGS_RESOURCE_TYPE))
				{
					selection.Add(entry);
				}
			}

			// Each drawn entry is removed from the pool, so no entry repeats and the loop stops
			// early once the pool is empty; for example, two non-pet entries with items = 3 yield
			// only two draws.
			for (int i = 0; i < count && selection.size > 0; i++)
			{
				GameEntityCount entity = selection.Random();
				buffer.Add(entity);
				selection.Remove(entity);
			}

			DynamicArray<GameEntityCount>.Lazy.Return(ref selection);
		}
	}

	public abstract class BaseChestReward : IHaveChance
	{
		public RangeInt32 levelBounds;
		public int group;
		public RangeInt32 count;
		public bool strict;

		public abstract bool GetOutcome(int playerLevel, Player player, DynamicArray<GameEntityTransfer> buffer);

		public abstract bool HasInReward(GameEntityTransfer transfer);

		public virtual float Chance { get; set; }
	}

	public class ItemChestReward : BaseChestReward
	{
		public ProbableRewardItem probableReward;

		public override float Chance
		{
			get => probableReward.probability;
			set => probableReward.probability = (int)value;
		}

		public override bool GetOutcome(int playerLevel, Player player, DynamicArray<GameEntityTransfer> buffer)
		{
			GameEntityTransfer entry = probableReward.delivery;

			// An empty level range means no level restriction; otherwise a player outside it gets
			// nothing.
			if (!levelBounds.IsEmpty && !levelBounds.Contains(playerLevel))
			{
				return false;
			}

			if (!CollectionItemTools.Mono.IsAllowedGameEntity(entry.item.entity, player))
			{
				return false;
			}

			if (entry.item.entity.type == GameEntity.ITEM)
			{
				ItemEntity itemEntity = entry.item.entity.AsItem();
				if (itemEntity != null && itemEntity.MinLevel > playerLevel)
				{
					return false;
				}
			}

			entry.item.count = count.Lerp(UnityEngine.Random.value);

			// Money counts are rolled as coins and converted to money for this player; the
			// balance's player is set only for this call and reset to null afterwards.
			if (entry.item.entity == GameEntity.Money)
			{
				GameBalance balance = GameBalance.Mono;
				balance.Player = player;
				entry.item.count = balance.ExchangeCoinsToMoney(entry.item.count);
				balance.Player = null;
			}

			// The count is raised to at least 1, so a roll or exchange that gives 0 still grants
			// one unit.
			if (entry.item.count < 1)
			{
				entry.item.count = 1;
			}

			buffer.Add(entry);

			return true;
		}

		public override bool HasInReward(GameEntityTransfer transfer)
		{
			// Matches on actor and entity, and accepts any count up to the top of the configured
			// range.
			return transfer.actor == probableReward.delivery.actor &&
				transfer.item.entity == probableReward.delivery.item.entity &&
			       transfer.item.count <= count.max;
		}
	}


	public class RandomItemChestReward : BaseChestReward
	{
		public RangeInt32 tier;
		public int resourceTypeId;
		public int levelRange;

		public override bool GetOutcome(int playerLevel, Player player, DynamicArray<GameEntityTransfer> buffer)
		{
			if (!levelBounds.IsEmpty && !levelBounds.Contains(playerLevel))
			{
				return false;
			}

			int maxLevel = playerLevel;
			// Example: player level 12 with levelRange 5 gives the window 7..12; levelRange 20
			// gives 0..12; a levelRange of 0 or less gives 0..12.
			int minLevel = levelRange <= 0 ? 0 : BRARIMEXMath.Max(0, maxLevel - levelRange);

			AvailableItemsRequest request = new AvailableItemsRequest()
			{
				maxLevel = maxLevel,
				minLevel = minLevel,
				gen = ItemGenType.All,
				tier = tier,
				resourceTypeId = resourceTypeId,
				player = player
			};

			DynamicArray<ItemEntity> items = DynamicArray<ItemEntity>.Lazy.Get();
			CollectionItemTools.Mono.GetAvailableItems(request, items);

			if (items.size <= 0)
			{
				DynamicArray<ItemEntity>.Lazy.Return(ref items);
				return false;
			}

			int n = count.Lerp(UnityEngine.Random.value);
			DynamicArray<GameEntityCount> selection = DynamicArray<GameEntityCount>.Lazy.Get();

			GameEntity rewardItem;
			
			// Four resource types draw weighted by their tables in ChestsConfig; any other type
			// picks uniformly among the available items.
			switch (resourceTypeId)
			{
				case GameConstants.TOOL_RESOURCE_TYPE:
					rewardItem = GameBalanceTools.GetRandomItemByChance(items, GameData.ChestsConfig.toolsRewardChance);
					break;
				case GameConstants.WAREHOUSE_UPGRADE_RESOURCE_TYPE:
					rewardItem = GameBalanceTools.GetRandomItemByChance(items, GameData.ChestsConfig.expansionsRewardChance);
					break;
				case GameConstants.COLLECTIONS_RESOURCE_TYPE:
					rewardItem = GameBalanceTools.GetRandomItemByChance(items, GameData.ChestsConfig.collectionItemsChance);
					break;
				case GameConstants.CHARGER_ITEMS_RESOURCE_TYPE:
					rewardItem = GameBalanceTools.GetRandomItemByChance(items, GameData.ChestsConfig.collectionChargeItemsChance);
					break;
				default:
					rewardItem = (GameEntity)items.GetRandom();
					break;
			}
			
			// A Void pick adds no entry, so the method ends up returning false.
			if (rewardItem != GameEntity.Void)
			{
				selection.Add(new GameEntityCount(rewardItem, n));
			}

			GameEntityTools.Minify(selection, true);

			for (int i = 0; i < selection.size; i++)
			{
				buffer.Add(GameEntityTransfer.Player(selection.array[i]));
			}

			bool result = selection.size > 0;

			DynamicArray<GameEntityCount>.Lazy.Return(ref selection);
			DynamicArray<ItemEntity>.Lazy.Return(ref items);

			return result;
		}

		public override bool HasInReward(GameEntityTransfer transfer)
		{
			if (!transfer.IsPlayerActor)
			{
				return false;
			}

			if (!transfer.item.entity.AsItem(out ItemEntity item))
			{
				return false;
			}

			return tier.Contains(item.Tier) && item.ResourceTypeID == resourceTypeId;
		}
	}
}
