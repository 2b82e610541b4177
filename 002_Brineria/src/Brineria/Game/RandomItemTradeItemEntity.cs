/*
 * Offers one item chosen from those the collection tools report as available for the player's
 * level window, tier and resource type.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class RandomItemTradeItemEntity : BaseItemTradeItemEntity
    {
        public RangeInt32 tier;
        public int resourceTypeId;
        public int levelRange;

        public RandomItemTradeItemEntity()
        {
        }

        public override ItemEntity GetItem(Player player, TraderEntity traderEntity)
        {
            DynamicArray<ItemEntity> nodeCache = DynamicArray<ItemEntity>.Lazy.Get();

            int maxLevel = player.Level - 1;
            // The window ends one below the player's level and spans levelRange levels, floored at
            // 0. Level 10 with range 3 gives 6..9, and a range of 0 or less gives 0..9.
            int minLevel = levelRange <= 0 ? 0 : BRARIMEXMath.Max(0, maxLevel - levelRange);

            AvailableItemsRequest request = new AvailableItemsRequest
            {
                maxLevel = maxLevel,
                minLevel = minLevel,
                tier = tier,
                resourceTypeId = resourceTypeId,
                player = player
            };

            CollectionItemTools.Mono.GetAvailableItems(request, nodeCache);
            nodeCache.Sort(CollectionItemTools.ItemLevelComparer.Default);

            ItemEntity result = nodeCache.Peek();
            DynamicArray<ItemEntity>.Lazy.Return(ref nodeCache);
            return result;
        }

    }
}
