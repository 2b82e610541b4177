/*
 * Generates computer-made "world" traders and their offers, topping the player's world-trade list
 * up to a fixed target. Update works out how many traders are missing and builds each one. For
 * each trader it creates a random name and level near the player's, then fills a random number of
 * slots. Each slot picks an item type, narrows the candidate items, chooses an item by tier or
 * config, and prices it as a money-for-items job. A trader whose slots all came out empty is
 * dropped. The new entries get the current Player attached before use.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;
using BRARIMEX;

namespace Brineria.Game.Trades
{
    public class ContentWorldTradesGenerator : WorldTradesGenerator
    {
        /// <summary>
        /// Read from GameData on every access, so config changes take effect on the next generation
        /// without caching here.
        /// </summary>
        private WorldTradesConfig WorldTradesConfig
        {
            get { return GameData.WorldTradesConfig; }
        }

        public override void Update()
        {
            // The target count comes from the base class and does not depend on the level passed
            // in. For example, 16 wanted with 11 existing gives 5 new traders.
            int count = GetWorldTradesCount(Player.Level);

            int newTradesCount = count - PlayerTrades.WorldTrades.size;
            if (newTradesCount <= 0)
            {
                return;
            }

            // A null from CreateWorldTrade is skipped without retrying, so one Update can end with
            // fewer than the target count.
            for (int i = 0; i < newTradesCount; i++)
            {
                var worldTrade = CreateWorldTrade();
                if (worldTrade == null)
                {
                    continue;
                }

                PlayerTrades.WorldTrades.Add(worldTrade);
                worldTrade.SetPlayer(Player);
            }
        }

        /// <summary>
        /// Produces a trader with random identity and filled slots, or null when no slot could be
        /// built.
        /// </summary>
        private WorldTrade CreateWorldTrade()
        {
            var playerInfo = CreatePlayer();
            var trade = new WorldTrade
            {
                playerInfo = playerInfo
            };

            FillWorldTrade(trade);

            // Happens when every CreateTrade call found no usable item, for example when all
            // filtered item lists were empty.
            if (trade.Trades.size == 0)
            {
                return null;
            }

            return trade;
        }

        /// <summary>
        /// Picks how many slots this trader gets for the player's level, fills them, attaches the
        /// player, and then makes sure at least one slot stays open to buy.
        /// </summary>
        protected void FillWorldTrade(WorldTrade trade)
        {
            var tradeConfig = GameBalanceTools.GetBoundedValue(WorldTradesConfig.slots, this.Player.Level);

            // The integer Range excludes its upper bound, so adding 1 makes maxSlots reachable.
            // With maxSlots 4 the result is 1 to 4.
            int slots = UnityEngine.Random.Range(1, tradeConfig.maxSlots + 1);
            // Counts only the slots still missing, so a trader that already holds trades gets
            // fewer new ones, or none.
            int count = slots - trade.Trades.size;

            FillWorldTrade(trade, count);
            trade.SetPlayer(this.Player);

            // The flag stays true only when every slot is already complete or unavailable. It
            // drops to false at the first open, available slot and ends the loop.
            bool hasAvailableTrade = trade.Trades.size > 0;
            for (int i = 0; hasAvailableTrade && i < trade.Trades.size; i++)
            {
                var tradeBlock = trade.Trades.array[i];
                if (tradeBlock.IsComplete || !tradeBlock.IsAvailable())
                {
                    continue;
                }

                hasAvailableTrade = false;
            }

            // Reopens one randomly chosen available slot, so a trader never shows only finished
            // offers when something could be offered. If none is available, nothing changes.
            if (hasAvailableTrade)
            {
                var tradeBlock = trade.Trades.GetRandom(it => it.IsAvailable());
                if (tradeBlock != null)
                {
                    tradeBlock.IsComplete = false;
                }
            }
        }

        /// <summary>
        /// Adds up to count trades. A slot whose item lookup fails is left out instead of added as
        /// a blank.
        /// </summary>
        protected void FillWorldTrade(WorldTrade trade, int count)
        {
            if (count <= 0)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                var trd = this.CreateTrade(trade.playerInfo);
                if (trd != null)
                {
                    trade.Trades.Add(trd);
                }
            }
        }

        /// <summary>
        /// Uses the trader's own level, not the player's, to pick the slot config, so the sold
        /// fraction follows the scattered trader level.
        /// </summary>
        private PlayerTrade CreateTrade(PlayerInfo playerInfo)
        {
            var tradeConfig = GameBalanceTools.GetBoundedValue(this.WorldTradesConfig.slots, playerInfo.level);

            var tradeItem = GetTradeItem(playerInfo, tradeConfig);
            if (tradeItem.item == null)
            {
                return null;
            }

            var trade = CreateWorldTrade(playerInfo, tradeItem);
            if (trade != null)
            {
                // The float cast avoids integer division. For example, maxSoldItems 2 over
                // maxSlots 6 marks about one third of trades as already sold.
                var completedTradeChance = (float)tradeConfig.maxSoldItems / tradeConfig.maxSlots;
                trade.IsComplete = UnityEngine.Random.value < completedTradeChance;
            }

            return trade;
        }

        /// <summary>
        /// Chooses one item for a slot. The item type is drawn from config, the candidates are
        /// narrowed step by step, and the final pick depends on the type. Each pooled array taken
        /// here is handed back to the pool before returning.
        /// </summary>
        private WorldTradeTools.WorldTradeItem GetTradeItem(PlayerInfo playerInfo, WorldTradeConfig tradeConfig)
        {
            var availableItems = DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Get();
            
            var itemTypeConfig = GameBalanceTools.GetRandomValue(WorldTradesConfig.items);
            var itemType = itemTypeConfig.type;
            WorldTradeTools.Mono.GetAvailableItems(playerInfo, availableItems);

            var filteredItems = DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Get();
            WorldTradeTools.Mono.FilterItemByType(itemType, availableItems, filteredItems);

            // When no item matches the drawn type, the full unfiltered list is kept and the type
            // falls back to Default, so the pick below uses tier selection.
            if (filteredItems.size <= 0)
            {
                itemType = WorldTradeItemType.Default;
                DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(ref filteredItems);
            }
            else
            {
                DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(ref availableItems);
                availableItems = filteredItems;
            }

            // An empty list means the trader can be offered nothing. The default struct has a null
            // item, which CreateTrade treats as "no trade".
            if (availableItems.size == 0)
            {
                DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(ref availableItems);
                return default(WorldTradeTools.WorldTradeItem);
            }

            // Same ratio idea as the completed chance. When it triggers, the list is narrowed to
            // items the player currently needs, but only if that narrowing leaves something.
            var neededItemChance = (float)tradeConfig.maxNeededItems / tradeConfig.maxSlots;
            if (UnityEngine.Random.value < neededItemChance)
            {
                var neededItems = DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Get();

                WorldTradeTools.Mono.FilterNeededItems(Player, availableItems, neededItems);
                if (neededItems.size <= 0)
                {
                    DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(neededItems);
                }
                else
                {
                    DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(availableItems);
                    availableItems = neededItems;
                }
            }

            WorldTradeTools.WorldTradeItem tradeItem;
            
            // Tools and Special items are picked straight from the config. Every other type first
            // draws a tier, capped by the highest tier on offer, and then picks among items of
            // exactly that tier.
            switch (itemType)
            {
                case WorldTradeItemType.Tools:
                case WorldTradeItemType.Special:
                    tradeItem = WorldTradesConfig.GetRandomItem(availableItems);
                    break;
                default:
                    var maxTier = availableItems.GetMax(it => it.item.Tier);
                    var tierChance = WorldTradesConfig.GetRandomItemChanceConfig(itemType, maxTier);
                    var tier = tierChance.tier;

                    tradeItem = availableItems.GetRandom(it => it.item.Tier == tier);
                    break;
            }

            DynamicArray<WorldTradeTools.WorldTradeItem>.Lazy.Return(availableItems);

            return tradeItem;
        }

        /// <summary>
        /// Turns the chosen item into a job that the player pays money for and that rewards the
        /// item count. The offer's duration is taken from the item's produce duration.
        /// </summary>
        private PlayerTrade CreateWorldTrade(PlayerInfo playerInfo, WorldTradeTools.WorldTradeItem item)
        {
            var entity = item.item;
            var price = WorldTradesConfig.GetPriceConfig(item.type, entity.Tier);
            var count = WorldTradesConfig.GetCountConfig(item.type, entity.Tier);

            // The unit price is a random discount off the sale max. With MaxPrice 100 and percent
            // 0.2 the unit price is between 80 and 100.
            float goldValue = entity.SaleConfig.MaxPrice * UnityEngine.Random.Range(1f - price.percent, 1f);
            // The integer Range excludes maxCount, so the quantity is 1 to maxCount - 1. The total
            // is rounded up, for example 85.4 × 3 = 256.2 becomes 257.
            int itemsCount = UnityEngine.Random.Range(1, count.maxCount);
            
            var jobBlock = new JobEntity()
            {
                ID = 0,
                price = new List<GameEntityCount>()
                {
                    new GameEntityCount(GameEntity.Money, Mathf.CeilToInt(goldValue * itemsCount))
                },
                reward = new List<ProbableRewardItem>()
                {
                    ProbableRewardItem.Player((GameEntity)entity, itemsCount, true)   
                }
            };

            var trade = CreateTrade(jobBlock, playerInfo);
            trade.time = item.item.ProduceDuration;
            
            return trade;
        }

        /// <summary>
        /// Builds a fake trader whose level is scattered around the player's level by a randomly
        /// drawn spread.
        /// </summary>
        private PlayerInfo CreatePlayer()
        {
            var diffConfig = GameBalanceTools.GetRandomValue(WorldTradesConfig.scatterLevel);
            int diff = diffConfig.level;
            // The integer Range gives -diff to diff - 1. With level 20 and diff 3 the result is 17
            // to 22.
            int level = this.Player.Level + UnityEngine.Random.Range(-diff, diff);

            // Clamps at the configured floor so low-level players never meet traders below it.
            // There is no upper clamp.
            int minLevel = GameData.DynamicConfig.worldTrades.minTraderLevel;
            if (level < minLevel)
            {
                level = minLevel;
            }

            var retVal = new PlayerInfo()
            {
                level = level
            };

            retVal.name = CreatePlayerName(retVal);

            return retVal;
        }

        private string CreatePlayerName(PlayerInfo retVal)
        {
            // A name is 4 or 5 letters with the trader's level appended as digits.
            return RandomString(UnityEngine.Random.Range(4, 6)) + retVal.level;
        }

        /// <summary>
        /// Builds a pronounceable name that alternates consonants and vowels after the first
        /// letter.
        /// </summary>
        private static string RandomString(int length)
        {
            var sb = StringBuilderPool.Lazy.Get();
            char letter;
            bool postfix;

            // The first letter is a consonant about 80% of the time, otherwise a vowel. It always
            // stays uppercase.
            if (UnityEngine.Random.value > 0.2)
            {
                letter = "BCDFGHIJKLMNPQRSTVWXZ".GetRandom();
            }
            else
            {
                letter = "AEIOUY".GetRandom();
            }

            sb.Append(letter);
            // About 20% of names keep every letter uppercase. The rest lowercase everything after
            // the first letter.
            postfix = UnityEngine.Random.value > 0.8;

            for (int i = 1; i < length; i++)
            {
                // Odd positions take vowels and even positions take consonants. A first vowel can
                // therefore be followed directly by another vowel.
                string letters = ((i & 1) == 1) ? "AEIOUY" : "BCDFGHIJKLMNPQRSTVWXZ";
                letter = letters.GetRandom();

                if (!postfix)
                {
                    letter = char.ToLowerInvariant(letter);
                }

                sb.Append(letter);
            }

            // Takes the text out and returns the builder to the pool, so sb must not be used after
            // this call.
            return StringBuilderPool.Lazy.GetTextBeforeReturn(sb);
        }
    }
}
