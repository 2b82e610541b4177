/*
 * Quest condition on the player's inventory: Satisfy checks it directly, and GetGameTriggers adds
 * the inventory trigger that matches its type.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game {
	public class InventoryCondition : IHaveTags, IGameConditionEntity, ITriggerable {
		public IObjectWithTags tags;

		public InventoryCondition(GameEntity entity, int count, InventoryConditionType type) {
			Entity = entity;
			Count = count;
			ConditionType = type;
		}

		public GameEntity Entity { get; protected set; }
		public int Count { get; protected set; }
		public InventoryConditionType ConditionType { get; protected set; }

		public bool Satisfy(Player player) {
			switch (ConditionType) {
			case InventoryConditionType.HasItem:
				return player.Inventory.Count(Entity) >= Count;
			// LowCapacity passes when the storage keyed by Entity.ID exists and has at most Count
			// free slots; a missing storage means false.
			case InventoryConditionType.LowCapacity:
				var storage = player.Inventory.GetStorage(Entity.ID);
				return storage != null && storage.FreeSlots <= Count;
			// HasSellingItem ignores Count and passes on the first sellable item in that storage.
			case InventoryConditionType.HasSellingItem:
				var s = player.Inventory.GetStorage(Entity.ID);
				if (s == null)
					return false;
				ItemEntity it;
				var t = s.GetEnumerator();
				while (t.MoveNext()) {
					if (t.entity.AsItem(out it) && it.CanSell) {
						return true;
					}
				}
				return false;
			default:
				// Any other type throws rather than passing.
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The int is the item count for HasItem, the free-slot limit for LowCapacity, and unused
		/// by Satisfy for HasSellingItem.
		/// </summary>
		public static InventoryCondition HasItem(GameEntity item, int value) {
			return new InventoryCondition(item, value, InventoryConditionType.HasItem);
		}

		public static InventoryCondition LowCapacity(GameEntity item, int value) {
			return new InventoryCondition(item, value, InventoryConditionType.LowCapacity);
		}

		public static InventoryCondition PlayerHasSellingItem(GameEntity item, int value) {
			return new InventoryCondition(item, value, InventoryConditionType.HasSellingItem);
		}

		public IObjectWithTags Tags { get { return tags; } }

		/// <summary>
		/// Returns true for HasItem and LowCapacity; HasSellingItem still adds a trigger but
		/// returns false, and the list-level GetGameTriggers ORs these results.
		/// </summary>
		public bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers) {
			switch (ConditionType) {
			case InventoryConditionType.HasItem:
				// This trigger uses value 1 whatever Count is.
				triggers.Add(new PlayerInventoryTriggerEntity {
					entity = Entity,
					type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMaxBound,
					value = 1
				});
				return true;
			case InventoryConditionType.LowCapacity:
				triggers.Add(new PlayerInventoryTriggerEntity {
					type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.LowCapacity,
					value = Count,
					entity = Entity
				});
				return true;
			case InventoryConditionType.HasSellingItem:
				triggers.Add(new PlayerInventoryTriggerEntity {
					type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.HasSellingItem,
					value = Count,
					entity = Entity
				});
				return false;
			default:
				return false;
			}
		}
	}
}
