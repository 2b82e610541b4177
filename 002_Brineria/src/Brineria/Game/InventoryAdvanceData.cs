/*
 * Carries an inventory event for objectives to match: the item entity, an InventoryAction and a
 * quantity. There is a static helper for each action. Most copy the entity and count from a
 * GameEntityCount or sale entry, so the quantity reported is whatever the caller's pair holds.
 * Count defaults to 1, and both Count and Action stay settable after construction.
 */
using UnityEngine;

namespace Brineria.Game
{
	public class InventoryAdvanceData : IAdvanceData
	{
		public int Count { get; set; }

		public GameEntity Entity { get; protected set; }

		public InventoryAction Action { get; set; }

		public InventoryAdvanceData( GameEntity entity, InventoryAction action, int count = 1 )
		{
			Entity = entity;
			Count = count;
			Action = action;
		}

		public static IAdvanceData DepositEntity( GameEntityCount entity )
		{
			return new InventoryAdvanceData( entity.entity, InventoryAction.DepositItem, entity.count );
		}

		public static IAdvanceData WithdrawEntity( GameEntityCount entity )
		{
			return new InventoryAdvanceData( entity.entity, InventoryAction.WithdrawItem, entity.count );
		}

		public static IAdvanceData DepositRecipe( GameEntityCount entity )
		{
			return new InventoryAdvanceData( entity.entity, InventoryAction.DepositRecipe, entity.count );
		}



        /// <summary>
        /// Takes the sold item and amount from the sale entry, so selling 5 units reports Count 5
        /// under SaleEntity.
        /// </summary>
        public static IAdvanceData SaleEntity(PlayerSaleEntry sale)
        {
            return new InventoryAdvanceData(sale.item, InventoryAction.SaleEntity, sale.count);
        }

        public static IAdvanceData LaunchChest(GameEntityCount item)
        {
            return new InventoryAdvanceData(item.entity, InventoryAction.LaunchChest, item.count);
        }

        public static IAdvanceData OpenChest(GameEntityCount item)
        {
            return new InventoryAdvanceData(item.entity, InventoryAction.OpenChest, item.count);
        }

        public static IAdvanceData OpenMauiChest(GameEntityCount item)
        {
            return new InventoryAdvanceData(item.entity, InventoryAction.OpenMauiChest, item.count);
        }

        public static IAdvanceData CollectChestReward(GameEntityCount item)
        {
            return new InventoryAdvanceData(item.entity, InventoryAction.CollectChestReward, item.count);
        }

        public static IAdvanceData ExchangeCollection( GameEntityCount item )
        {
            return new InventoryAdvanceData( item.entity, InventoryAction.ExchangeCollection, item.count );
        }

        /// <summary>
        /// Takes the entity and count as separate arguments instead of a paired GameEntityCount.
        /// </summary>
        public static IAdvanceData CollectWorldTradeItem( GameEntity entity, int count )
        {
            return new InventoryAdvanceData( entity, InventoryAction.CollectWorldTradeItem, count );
        }

		/// <summary>
		/// Reports the given item and amount under HaveItem. The quantity comes from the caller,
		/// not from inventory.
		/// </summary>
		public static IAdvanceData HaveItem( GameEntityCount item )
		{
            return new InventoryAdvanceData( item.entity, InventoryAction.HaveItem, item.count );
        }

		/// <summary>
		/// Crop and item production default to one unit per event unless a count is passed.
		/// </summary>
		public static InventoryAdvanceData ProduceCrop(GameEntity entity, int count = 1)
		{
			return new InventoryAdvanceData(entity, InventoryAction.ProduceCrop, count);
		}

		public static InventoryAdvanceData ProduceItem(GameEntity entity, int count = 1)
		{
			return new InventoryAdvanceData(entity, InventoryAction.ProduceItem, count);
		}

		/// <summary>
		/// A storage upgrade always reports a count of 1.
		/// </summary>
		public static InventoryAdvanceData UpgradeStorage(GameEntity entity)
		{
			return new InventoryAdvanceData(entity, InventoryAction.UpgradeStorage, 1);
		}

		public override string ToString()
		{
			return string.Format( "InventoryAdvanceData {0} : {1}", Action, Entity );
		}
	}
}
