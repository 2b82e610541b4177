/*
 * Works out what a visiting trader gives the player. It filters the reward config by player level,
 * draws one reward kind, and then turns that kind into a concrete game entity. Kinds that need an
 * item look it up through CollectionItemTools with a resource-type filter. Some kinds then use
 * per-kind chance tables from the trader config, others a uniform random pick. One shared instance
 * is created lazily through Mono.
 */
using System;
using System.Xml.Serialization;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Trades
{
    public class VisitTradeTools
    {
        #region Singleton

        protected static VisitTradeTools mono;

        public VisitTradeTools()
        {
        }

        public static VisitTradeTools Mono
        {
            get
            {
                // Lazy creation with no locking, so first access is expected from a single thread.
                if (mono == null)
                {
                    mono = new VisitTradeTools();
                }

                return mono;
            }
        }

        #endregion

        /// <summary>
        /// Returns Void when no reward entry is unlocked for the player's level or when the drawn
        /// kind resolves to nothing. Otherwise it wraps the entity with the entry's amount.
        /// </summary>
        public GameEntityTransfer CalculateReward(VisitTradeRewardConfig config, Player player, VisitTraderConfig trade)
        {
            var playerLevel = player.Level;

            var availableRewards = DynamicArray<VisitTradeRewardItemConfig>.Lazy.Get();
            for (int i = 0; i < config.items.size; i++)
            {
                var item = config.items.array[i];
                // An entry is unlocked when its levelCondition is at or below the player level.
                // For example, a condition of 10 is skipped for a level 9 player.
                if (item.levelCondition > playerLevel)
                {
                    continue;
                }

                availableRewards.Add(item);
            }

            if (availableRewards.size <= 0)
            {
                DynamicArray<VisitTradeRewardItemConfig>.Lazy.Return(ref availableRewards);
                return GameEntityTransfer.Void;
            }

            var rewardItemConfig = GameBalanceTools.GetRandomValue(availableRewards);
            DynamicArray<VisitTradeRewardItemConfig>.Lazy.Return(ref availableRewards);

            var reward = CalculateReward(player, trade, rewardItemConfig);

            return reward.IsVoid ? GameEntityTransfer.Void : GameEntityTransfer.Player(reward, rewardItemConfig.amount);
        }

        /// <summary>
        /// The first switch either ends early for kinds that need no lookup or sets the resource
        /// filter. The second switch chooses how to pick among the found items.
        /// </summary>
        protected GameEntity CalculateReward(Player player, VisitTraderConfig config, VisitTradeRewardItemConfig rewardItemConfig)
        {
            // Items are limited to the player's current level as the maximum.
            var request = new AvailableItemsRequest();
            request.maxLevel = player.Level;
            request.player = player;

            switch (rewardItemConfig.type)
            {
                case VisitTradeRewardType.CollectionItem:
                    request.resourceTypeId = 10;
                    break;
                case VisitTradeRewardType.HardCurrency:
                    return GameEntity.Coins;
                case VisitTradeRewardType.StarPattern:
                    request.resourceTypeId = 9;
                    break;
                case VisitTradeRewardType.Tools:
                    request.resourceTypeId = 4;
                    break;
                case VisitTradeRewardType.ExpansionItems:
                    request.resourceTypeId = 8;
                    break;
                case VisitTradeRewardType.BazaarItem:
                    request.resourceTypeId = 5;
                    break;
                case VisitTradeRewardType.Empty:
                    return GameEntity.Void;
                default:
                    // Any reward kind not listed here throws instead of silently giving nothing.
                    throw new ArgumentOutOfRangeException();
            }

            var availableItems = DynamicArray<ItemEntity>.Lazy.Get();
            CollectionItemTools.Mono.GetAvailableItems(request, availableItems);

            // Void is the starting value, so the caller's IsVoid check covers any pick that finds
            // nothing.
            GameEntity reward = GameEntity.Void;

            switch (rewardItemConfig.type)
            {
                case VisitTradeRewardType.Tools:
                    reward = GameBalanceTools.GetRandomItemByChance(availableItems, config.toolsRewardChance);
                    break;
                case VisitTradeRewardType.ExpansionItems:
                    reward = GameBalanceTools.GetRandomItemByChance(availableItems, config.expansionsRewardChance);
                    break;
                case VisitTradeRewardType.StarPattern:
                    reward = GameBalanceTools.GetRandomItemByChance(availableItems, config.startPatternsChance);
                    break;
                // Reached only by CollectionItem and BazaarItem, since the other kinds returned or
                // were handled above.
                default:
                    reward = (GameEntity)availableItems.GetRandom();
                    break;
            }

            DynamicArray<ItemEntity>.Lazy.Return(ref availableItems);
            return reward;
        }
    }
}
