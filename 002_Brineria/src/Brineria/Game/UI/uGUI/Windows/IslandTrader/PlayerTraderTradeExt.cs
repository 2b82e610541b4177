/*
 * Extension queries on a trader offer that decide how its row is shown: the lock, cooldown or sale
 * state, the first price, the non-XP reward, the level lock, and whether the reward is a chest.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader
{
    using System;
    using BRARIMEX.Collections;

    public static class PlayerTraderTradeExt
    {
        public static IslandTradeItemState GetItemState(this PlayerTraderTrade trade)
        {
            var player = GameService.ActivePlayer;
            var levelLock = trade.GetLevelLock();
            
            // Locked takes precedence over cooldown, so a trade that is level-locked and also
            // cooling down reports Locked.
            if (levelLock > player.Level)
            {
                return IslandTradeItemState.Locked;
            }
            
            if (trade.CooldownTimer != null)
            {
                return IslandTradeItemState.Colldown;
            }
            
            return IslandTradeItemState.OnSale;
        }
        
        
        public static GameEntityCount GetPrice(this PlayerTraderTrade trade)
        {
            return trade.PlayerTrade.Price[0];
        }
        
        public static GameEntityCount GetReward(this PlayerTraderTrade trade)
        {
            // Returns the first reward that is not XP; a trade that rewards only XP throws.
            foreach(var reward in trade.PlayerTrade.Reward)
            {
                if (reward.item.entity != GameEntity.XP)
                    return reward.item;
            }
            throw new ArgumentException("Undefined reward for player trader trade.");            
        }

        /// <summary>
        /// Returns the MinLevel of the first reward item not allowed for the active player, or -1
        /// when there is no such item or PlayerTrade is null.
        /// </summary>
        public static int GetLevelLock(this PlayerTraderTrade trade)
        {
            var player = GameService.ActivePlayer;
            
            if (trade.PlayerTrade != null)
            {
                foreach (var r in trade.PlayerTrade.Reward)
                {
                    if (r.item.entity.AsItem(out var item))
                    {
                        var allowedItem = CollectionItemTools.Mono.IsAllowedItem(item, player, true);
                        if (!allowedItem)
                        {
                            return item.MinLevel;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// True only when the non-XP reward is an item marked as a chest.
        /// </summary>
        public static bool IsRare(this PlayerTraderTrade trade)
        {
            var reward = trade.GetReward();
            reward.entity.AsItem(out var item);
            if (item != null)
            {
                return item.IsChest;
            }

            return false;
        }
    }
}
