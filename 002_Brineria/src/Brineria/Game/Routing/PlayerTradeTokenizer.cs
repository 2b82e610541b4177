/*
 * Turns a PlayerTrade into route tokens: its id, type, difficulty and time, the trader and side
 * when the trade sits on a trader, and up to four price slots. The price is written twice. It goes
 * once per slot in the trade's own order, and once as joined, lowercased strings built from a copy
 * sorted by item name, so the joined tokens do not depend on price order.
 */
using Brineria.Game.Trades;
using Brineria.MVCS.Routing;
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class PlayerTradeTokenizer : Tokenizer<PlayerTrade>
    {
        /// <summary>
        /// Slot keys indexed by price position; both arrays hold four keys, which is why the price
        /// is capped at four entries below.
        /// </summary>
        public static readonly MVCS.RouteKey[] ReqItemSlot = new[]
        {
            GameTokens.REQ_ITEM_SLOT_1,
            GameTokens.REQ_ITEM_SLOT_2,
            GameTokens.REQ_ITEM_SLOT_3,
            GameTokens.REQ_ITEM_SLOT_4
        };

        public static readonly MVCS.RouteKey[] ReqItemQtySlot = new[]
        {
            GameTokens.REQ_ITEM_QTY_SLOT_1,
            GameTokens.REQ_ITEM_QTY_SLOT_2,
            GameTokens.REQ_ITEM_QTY_SLOT_3,
            GameTokens.REQ_ITEM_QTY_SLOT_4,
        };

        public override void Tokenize(ITokenizationContext context, PlayerTrade value, IRouteValues tokens)
        {
            tokens[GameTokens.TRADE_ID] = value.ID;
            tokens[GameTokens.TRADE_TYPE] = GameTokens.GetTradeType(value);
            // The difficulty name comes from the trade type, while the numeric difficulty set two
            // lines later comes from a separate field.
            tokens[GameTokens.TRADE_DIFFICULTY] = DifficultyName(value.type);
            tokens[GameTokens.TRADE_TIME] = value.time;
            tokens[GameTokens.TRADE_DIFFICULTY_NUMBER] = value.difficulty;
            tokens[GameTokens.TRADE_TIME_DIFFICULTY] = value.timeDifficulty;

            if (value.OnTrader)
            {
                var traderData = value.GetTraderData();
                tokens[GameTokens.TRADE_TRADER] = traderData.Trader.EntityID;
                tokens[GameTokens.TRADE_SIDE] = GameTokens.GetTradeSide(traderData.tradeType);
            }

            int priceCount = value.Price.Count;

            // With an empty price no slot tokens and no joined item tokens are set at all.
            if (priceCount <= 0) { return; }

            if (priceCount > 4) { priceCount = 4; }

            var data = new SlotData[priceCount];

            for (int i = 0; i < priceCount; ++i)
            {
                GameEntityCount slot = value.Price[i];
                string name = slot.entity.GetName();

                tokens[ReqItemSlot[i]] = name;
                tokens[ReqItemQtySlot[i]] = slot.count;

                data[i] = new SlotData
                {
                    count = slot.count,
                    name = name
                };
            }

            // Sorting ignores case, so a price of Wood x3 and apple x2 keeps slot 1 as Wood but
            // orders the copy as apple, Wood.
            Array.Sort(data, SlotDataComparer.Default);

            using (var names = MemoryWriter.Get())
            using (var fullNames = MemoryWriter.Get())
            {
                for (int i = 0; i < priceCount; ++i)
                {
                    SlotData slot = data[i];
                    string name = slot.name;

                    names.Write(name);
                    fullNames.Write(name);
                    fullNames.Write('_');
                    fullNames.Write(slot.count);

                    // The underscore goes only between entries; for that price, names becomes
                    // apple_wood and fullNames apple_2_wood_3 after lowercasing.
                    if (i < (priceCount - 1))
                    {
                        names.Write('_');
                        fullNames.Write('_');
                    }
                }

                names.ToLowerCase();
                fullNames.ToLowerCase();

                tokens[GameTokens.REQ_ITEMS] = names.AsText();
                tokens[GameTokens.REQ_ITEMS_FULL] = fullNames.AsText();
            }

            tokens[GameTokens.REQ_ITEMS_CYTERA] = GameTokenFormat.NameOnly.Format(value.Price);
        }

        /// <summary>
        /// Maps each listed trade type to a lowercase name; any other value yields unknown.
        /// </summary>
        public static string DifficultyName(PlayerTradeType value)
        {
            switch (value)
            {
                case PlayerTradeType.None: return "none";
                case PlayerTradeType.Fast: return "fast";
                case PlayerTradeType.Normal: return "normal";
                case PlayerTradeType.Motivated: return "motivated";
                case PlayerTradeType.Hard: return "hard";
            }
            return "unknown";
        }

        internal struct SlotData
        {
            public string name;
            public int count;
        }

        /// <summary>
        /// Orders slots by name alone, ignoring case under the invariant culture; counts play no
        /// part.
        /// </summary>
        internal class SlotDataComparer : IComparer<SlotData>
        {
            public static readonly SlotDataComparer Default = new SlotDataComparer();
            public int Compare(SlotData x, SlotData y) { return string.Compare(x.name, y.name, StringComparison.InvariantCultureIgnoreCase); }
        }
    }
}
