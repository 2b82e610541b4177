/*
 * Reads the village trade configuration from XML into a VillageTradesConfig. One reused
 * VillageTradeOrderConfigXml reads the order elements for each of four tag names. Each order is
 * stamped with the trade type mapped from its tag, and the orders are regrouped into one list per
 * level, from 1 up to the highest level seen. Slot and tier entries come from the shared Default
 * converters of the slot and tier classes. Per-type level ranges come from a single lvl_difference
 * child.
 */
using Brineria.Game.Trades;
using Brineria.Xml;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

#pragma warning disable 1591 // populated by  LinkerSupportAttribute

namespace Brineria.Game.Xml
{
    [LinkerSupport("village_tradeorders", LinkerSupportBaseType.Class, typeof(VillageTradesConfigXml))]
    public class VillageTradesConfigXml : XConverter<VillageTradesConfig>
    {
        protected static VillageTradesConfigXml defaultConverter;

        /// <summary>
        /// Maps each order tag name to the trade type stamped on the orders read from it. Adding an
        /// entry here is enough for a new tag to be read, stamped and grouped by level.
        /// </summary>
        public Dictionary<string, PlayerTradeType> orderKind = new Dictionary<string, PlayerTradeType>()
        {
            { "Normal_order", PlayerTradeType.Normal },
            { "Fast_order", PlayerTradeType.Fast },
            { "Hard_order", PlayerTradeType.Hard },
            { "Motivated", PlayerTradeType.Motivated },
        };

        public XName xID = "id";
        public XName xLevelRange = "lvl_difference";
        public XName xFastLevelRange = "fast";
        public XName xNormalLevelRange = "normal";
        public XName xHardLevelRange = "hard";
        public XName xMotivatedLevelRange = "motivated";
        /// <summary>
        /// Owned by this converter and retargeted to each tag in orderKind before every read, so
        /// after ToObject its XName is left at the last tag visited. It is a separate instance from
        /// VillageTradeOrderConfigXml.Default, which keeps its own name.
        /// </summary>
        public VillageTradeOrderConfigXml ordersConverter;

        public VillageTradesConfigXml() : this("Config")
        {
        }
        public VillageTradesConfigXml(string name) : base(name)
        {
            ordersConverter = new VillageTradeOrderConfigXml();
        }

        public static VillageTradesConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VillageTradesConfigXml()); }
        }

        public override VillageTradesConfig ToObject(XElement xml)
        {
            var retVal = new VillageTradesConfig()
            {
                ID = xml.Attribute(xID).AsInt() ?? 0,
            };

            // Borrowed scratch list that holds the orders of all kinds together. It is handed back
            // with Lazy.Return once grouping ends, and nothing may keep a reference to it after
            // that.
            DynamicArray<VillageTradeOrderConfig> ordersByKind = DynamicArray<VillageTradeOrderConfig>.Lazy.Get();
            // Index of the first entry read for the current tag. With it, the stamping loop
            // touches only the new entries and never overwrites the type given under an earlier
            // tag.
            int beginIterOrders = 0;
            int maxLevel = 0;
            // parse orders by kind e.g.  <Normal_order level="1" count="3" min_time="30" max_time="30" coins="50" />
            foreach (var itOrderKind in orderKind)
            {
                ordersConverter.XName = itOrderKind.Key; // tag name <Normal_order>
                ordersConverter.ToObjects(xml, ordersByKind);

                // Entries from beginIterOrders up to size are treated as the ones read for this
                // tag. For example, if earlier tags left size at 2 and this tag yields one order,
                // only index 2 is stamped.
                for (int i = beginIterOrders; i < ordersByKind.size; i++)
                {
                    var order = ordersByKind.array[i];
                    order.type = itOrderKind.Value;
                    if (order.level > maxLevel)
                    {
                        maxLevel = order.level;
                    }
                    // Written back so the stamped type reaches the array even when the element
                    // type is a value type and order is only a copy.
                    ordersByKind.array[i] = order;
                }
                beginIterOrders = ordersByKind.size;
            }

            // One entry is built per level from 1 to maxLevel, including levels without orders.
            // For example, orders at levels 1 and 3 give three entries, and the level 2 entry has
            // an empty list. Orders at level 0 or below, such as those missing the level
            // attribute, are never placed, and with maxLevel 0 the list stays empty.
            retVal.orders = new DynamicArray<VillageTradeLevelConfig>(maxLevel);

            // sorted by level
            for (int level = 1; level <= maxLevel; level++)
            {
                var levelConfig = new VillageTradeLevelConfig()
                {
                    level = level,
                    orders = new DynamicArray<VillageTradeOrderConfig>(),
                };
                // Every level scans every order, so grouping costs levels times orders. Within one
                // level, orders keep the sequence in which they were appended to the scratch list.
                for (int iOrderConfig = 0; iOrderConfig < ordersByKind.size; iOrderConfig++)
                {
                    var order = ordersByKind.array[iOrderConfig];
                    if (order.level == level)
                    {
                        levelConfig.orders.Add(order);
                    }
                }
                retVal.orders.Add(levelConfig);
            }
            // Handed back only after every level has been filled, because nothing below reads the
            // scratch list.
            DynamicArray<VillageTradeOrderConfig>.Lazy.Return(ref ordersByKind);

            // A missing slot list becomes an empty list rather than null, so callers need no null
            // check. The list is then sorted with VillageTradesSlotsByLevelComparer, while
            // tiersConfig below keeps document order.
            retVal.slotsByLevel = VillageTradesSlotConfigXml.Default.ToDynamicArray(xml) ?? new DynamicArray<VillageTradesSlotConfig>();
            retVal.slotsByLevel.TrimExcess();
            retVal.slotsByLevel.Sort(VillageTradesSlotsByLevelComparer.Default);

            retVal.tiersConfig = VillageTradesTierConfigXml.Default.ToDynamicArray(xml) ?? new DynamicArray<VillageTradesTierConfig>();


            // Stays empty when there is no lvl_difference child, so a lookup by trade type then
            // finds no key.
            retVal.levelRanges = new Dictionary<PlayerTradeType, int>();
            var xVTLevels = xml.Element(xLevelRange);
            if (xVTLevels != null)
            {
                retVal.levelRanges[PlayerTradeType.Normal] = xVTLevels.Attribute(xNormalLevelRange).AsInt() ?? 0;
                // Fast falls back to the Normal value and Motivated to the Hard value, so Normal
                // and Hard must be assigned first. For example, normal="3" with no fast attribute
                // gives both Normal and Fast 3, and a missing hard attribute gives Hard and
                // Motivated 0 unless motivated is set.
                retVal.levelRanges[PlayerTradeType.Fast] = xVTLevels.Attribute(xFastLevelRange).AsInt() ?? retVal.levelRanges[PlayerTradeType.Normal];
                retVal.levelRanges[PlayerTradeType.Hard] = xVTLevels.Attribute(xHardLevelRange).AsInt() ?? 0;
                retVal.levelRanges[PlayerTradeType.Motivated] = xVTLevels.Attribute(xMotivatedLevelRange).AsInt() ?? retVal.levelRanges[PlayerTradeType.Hard];
            }

            return retVal;
        }

        public override XElement ToXml(VillageTradesConfig value)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads one tier element: a level plus the tier_max_count attribute, whose ';'-separated
    /// pieces are parsed as integers.
    /// </summary>
    [LinkerSupport("village_tradetier", LinkerSupportBaseType.Class, typeof(VillageTradesTierConfigXml))]
    public class VillageTradesTierConfigXml : XConverter<VillageTradesTierConfig>
    {
        protected static VillageTradesTierConfigXml defaultConverter;

        public XName xLevel = "level";
        public XName xMaxCount = "tier_max_count";

        public VillageTradesTierConfigXml() : this("village_tier_max_count")
        {
        }
        public VillageTradesTierConfigXml(string name) : base(name)
        {
        }
        public static VillageTradesTierConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VillageTradesTierConfigXml()); }
        }

        public override VillageTradesTierConfig ToObject(XElement xml)
        {
            // Missing attributes give level 0, and a missing tier_max_count is treated as an empty
            // string. maxCount is created here, so it is never null. Each ';'-separated piece of
            // the attribute goes through TextPiece.TryInt32 into that list.
            var retVal = new VillageTradesTierConfig()
            {
                level = xml.Attribute(xLevel).AsInt() ?? 0,
                maxCount = new DynamicArray<int>(),
            };

            ((TextPiece)((string)xml.Attribute(xMaxCount) ?? string.Empty)).ParseCSV(";", TextPiece.TryInt32, retVal.maxCount);

            return retVal;
        }
        public override XElement ToXml(VillageTradesTierConfig value)
        {
            throw new NotImplementedException();
        }
    }

    [LinkerSupport("Slot", LinkerSupportBaseType.Class, typeof(VillageTradesSlotConfigXml))]
    public class VillageTradesSlotConfigXml : XConverter<VillageTradesSlotConfig>
    {
        protected static VillageTradesSlotConfigXml defaultConverter;

        public XName xLevel = "level";
        public RangeInt32Xml slotsCountConverter;

        public VillageTradesSlotConfigXml() : this("Slot")
        {
        }
        public VillageTradesSlotConfigXml(string name) : base(name)
        {
            // The slot count range is read from the min and max attributes on the Slot element
            // itself, for example <Slot level="2" min="1" max="3"/>.
            slotsCountConverter = new RangeInt32Xml()
            {
                xMin = "min",
                xMax = "max"
            };
        }
        public static VillageTradesSlotConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VillageTradesSlotConfigXml()); }
        }

        public override VillageTradesSlotConfig ToObject(XElement xml)
        {
            var retVal = new VillageTradesSlotConfig()
            {
                level = xml.Attribute(xLevel).AsInt() ?? 0,
                count = slotsCountConverter.ToObject(xml),
            };

            return retVal;
        }
        public override XElement ToXml(VillageTradesSlotConfig value)
        {
            throw new NotImplementedException();
        }
    }

    [LinkerSupport("Normal_order", LinkerSupportBaseType.Class, typeof(VillageTradeOrderConfigXml))]
    public class VillageTradeOrderConfigXml : XConverter<VillageTradeOrderConfig>
    {
        protected static VillageTradeOrderConfigXml defaultConverter;

        public XName xLevel = "level";
        public XName xCount = "count";
        public RangeInt32Xml rangeInt32Converter;

        /// <summary>
        /// Normal_order is only the starting tag name. VillageTradesConfigXml overwrites XName on
        /// its own instance for each tag in its orderKind map.
        /// </summary>
        public VillageTradeOrderConfigXml() : this("Normal_order")
        {
        }
        public VillageTradeOrderConfigXml(string name) : base(name)
        {
            // The order time range is read from the min_time and max_time attributes on the order
            // element itself.
            rangeInt32Converter = new RangeInt32Xml()
            {
                xMin = "min_time",
                xMax = "max_time"
            };
        }

        public static VillageTradeOrderConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VillageTradeOrderConfigXml()); }
        }

        public override VillageTradeOrderConfig ToObject(XElement xml)
        {
            // Missing level or count attributes become 0. A level of 0 keeps the order out of
            // every level list that VillageTradesConfigXml builds.
            var retVal = new VillageTradeOrderConfig()
            {
                level = xml.Attribute(xLevel).AsInt() ?? 0,
                count = xml.Attribute(xCount).AsInt() ?? 0,
                time = rangeInt32Converter.ToObject(xml),
            };

            return retVal;
        }

        public override XElement ToXml(VillageTradeOrderConfig value)
        {
            throw new NotImplementedException();
        }
    }
}
