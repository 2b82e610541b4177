/*
 * Picks one random item from a configured list of item IDs for a trade offer, after a reputation
 * check on the player's trader proficiency.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class ItemTradeItemEntity : BaseItemTradeItemEntity
    {
        public DynamicArray<int> items;
        public RangeInt32 reputation;

        public ItemTradeItemEntity()
        {
        }

        public override ItemEntity GetItem(Player player, TraderEntity traderEntity)
        {
            PlayerTrader trader = player.Traders.GetTrader(traderEntity);
            // The check applies only when the player has a trader record with a Prof. An empty
            // reputation range lets any level through; otherwise a level outside the range yields
            // null.
            if (trader != null && trader.Prof != null)
            {
                reputation.FixMaxValue();
                if (!reputation.IsEmpty && !reputation.Contains(trader.Prof.Proficiency.Level))
                    return null;
            }

            DynamicArray<ItemEntity> itemsCache = DynamicArray<ItemEntity>.Lazy.Get();
            for (int n = 0; n < items.size; n++)
            {
                int itemID = items.array[n];
                ItemEntity itemEntity = GameEntity.Item(itemID).AsItem();
                if (itemEntity == null)
                    continue;
                // Unknown IDs and items that IsAllowedItem rejects for this player are dropped
                // before the random pick.
                if (!CollectionItemTools.Mono.IsAllowedItem(itemEntity, player, false))
                    continue;

                itemsCache.Add(itemEntity);
            }

            ItemEntity result = itemsCache.Random();
            DynamicArray<ItemEntity>.Lazy.Return(ref itemsCache);
            return result;
        }

    }
}
