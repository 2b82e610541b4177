/*
 * Reads the visiting trader configuration from XML. The result holds three reward-chance lists,
 * additional rewards grouped by difficulty, per-level time and slot settings for three
 * difficulties, and the list of trade definitions. VisitTraderConfigXml drives the read and hands
 * child elements to VisitTradeRewardItemConfigXml.Default, VisitTradeConfigXml.Default and three
 * GameEntityChanceXml instances it owns. Every list on the result is created even when its
 * elements are absent, and each is trimmed after filling.
 */
using Brineria.Xml;
using System;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

#pragma warning disable 1591 // populated by  LinkerSupportAttribute

namespace Brineria.Game.Xml
{
    [LinkerSupport("VisitTrader", LinkerSupportBaseType.Class, typeof(VisitTraderConfigXml))]
    public class VisitTraderConfigXml : XConverter<VisitTraderConfig>
    {
        protected static VisitTraderConfigXml defaultConverter;

        /// <summary>
        /// Each element with this name produces three level configs, one for each of difficulties
        /// 0, 1 and 2. They are taken from the easy_, normal_ and hard_ attribute groups
        /// respectively.
        /// </summary>
        public XName xDifficultyTradesOnLevel = "difficulty_trades_on_level";
        public XName xLevelLevel = "level";
        public XName xLevelTime0 = "easy_time_min";
        public XName xLevelTimeDiff0 = "easy_time_diff";
        public XName xLevelTime1 = "normal_time_min";
        public XName xLevelTimeDiff1 = "normal_time_diff";
        public XName xLevelTime2 = "hard_time_min";
        public XName xLevelTimeDiff2 = "hard_time_diff";
        public XName xLevelSlots0 = "easy_slots";
        public XName xLevelSlots1 = "normal_slots";
        public XName xLevelSlots2 = "hard_slots";

        public GameEntityChanceXml expansionsXml;
        public GameEntityChanceXml toolsXml;
        public GameEntityChanceXml startPatternsXml;

        public VisitTraderConfigXml() : this("VisitTrader")
        {
        }
        public VisitTraderConfigXml(string name) : base(name)
        {
            // These three converters read children with the given tag names. They belong to this
            // instance, unlike the Default converters used for additional rewards and trades.
            expansionsXml = new GameEntityChanceXml("expansion_items_reward");
            toolsXml = new GameEntityChanceXml("tool_chance_reward");
            startPatternsXml = new GameEntityChanceXml("star_pattern_reward");
        }
        public static VisitTraderConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VisitTraderConfigXml()); }
        }

        public override VisitTraderConfig ToObject(XElement xml)
        {
            var retVal = new VisitTraderConfig();

            retVal.expansionsRewardChance = expansionsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
            retVal.expansionsRewardChance.TrimExcess();

            retVal.toolsRewardChance = toolsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
            retVal.toolsRewardChance.TrimExcess();

            retVal.startPatternsChance = startPatternsXml.ToDynamicArray(xml) ?? new DynamicArray<GameEntityChance>();
            retVal.startPatternsChance.TrimExcess();

            retVal.rewards = new DynamicArray<VisitTradeRewardConfig>();
            var rewardXml = VisitTradeRewardItemConfigXml.Default.ToDynamicArray(xml) ?? new DynamicArray<VisitTradeRewardItemConfig>();
            // Rewards keep document order within each difficulty's item list.
            for (int i = 0; i < rewardXml.size; i++)
            {
                var reward = rewardXml.array[i];
                // The rewards list is indexed by difficulty, and this loop pads it with empty
                // entries until index reward.difficulty exists. For example, a first reward of
                // difficulty 2 creates entries 0, 1 and 2 and is added to entry 2. Gaps stay as
                // entries with empty item lists, and each entry's difficulty equals its index.
                while (retVal.rewards.size < reward.difficulty + 1)
                {
                    retVal.rewards.Add(new VisitTradeRewardConfig()
                    {
                        difficulty = retVal.rewards.size,
                        items = new DynamicArray<VisitTradeRewardItemConfig>(),
                    });
                }
                var rewardConfig = retVal.rewards.Get(reward.difficulty);
                rewardConfig.items.Add(reward);
            }
            retVal.rewards.TrimExcess();
            // Item lists are trimmed only after all rewards are placed, because any later reward
            // could still append to any difficulty.
            for (int irw = 0; irw < retVal.rewards.size; irw++)
            {
                retVal.rewards.array[irw].items.TrimExcess();
            }

            retVal.levelConfigs = new DynamicArray<VisitTradeLevelConfig>();
            foreach (var xLevelConfig in xml.Elements(xDifficultyTradesOnLevel))
            {
                if (xLevelConfig == null)
                {
                    continue;
                }

                // A missing level, time, bonus or slots attribute yields 0 or an empty range
                // instead of failing, so all three entries are added even for a sparse element.
                var level = xLevelConfig.Attribute(xLevelLevel).AsInt() ?? 0;

                var time0 = xLevelConfig.Attribute(xLevelTime0).AsInt() ?? 0;
                var timeDiff0 = xLevelConfig.Attribute(xLevelTimeDiff0).AsInt() ?? 0;
                var slots0 = ParseSlots((string)xLevelConfig.Attribute(xLevelSlots0));

                var time1 = xLevelConfig.Attribute(xLevelTime1).AsInt() ?? 0;
                var timeDiff1 = xLevelConfig.Attribute(xLevelTimeDiff1).AsInt() ?? 0;
                var slots1 = ParseSlots((string)xLevelConfig.Attribute(xLevelSlots1));

                var time2 = xLevelConfig.Attribute(xLevelTime2).AsInt() ?? 0;
                var timeDiff2 = xLevelConfig.Attribute(xLevelTimeDiff2).AsInt() ?? 0;
                var slots2 = ParseSlots((string)xLevelConfig.Attribute(xLevelSlots2));

                // Entries are added in difficulty order 0, 1, 2 for each level element, so
                // levelConfigs holds three consecutive entries per element in document order. For
                // example, two level elements give six entries.
                retVal.levelConfigs.Add(new VisitTradeLevelConfig()
                {
                    difficulty = 0,
                    time = time0,
                    slots = slots0,
                    timeBonus = timeDiff0,
                    level = level,
                });

                retVal.levelConfigs.Add(new VisitTradeLevelConfig()
                {
                    difficulty = 1,
                    time = time1,
                    slots = slots1,
                    timeBonus = timeDiff1,
                    level = level,
                });

                retVal.levelConfigs.Add(new VisitTradeLevelConfig()
                {
                    difficulty = 2,
                    time = time2,
                    slots = slots2,
                    timeBonus = timeDiff2,
                    level = level,
                });
            }
            retVal.levelConfigs.TrimExcess();

            // Trade definitions come from the difficulty_trades children through the shared
            // Default converter.
            retVal.trades = VisitTradeConfigXml.Default.ToDynamicArray(xml) ?? new DynamicArray<VisitTradeConfig>();
            retVal.trades.TrimExcess();

            return retVal;
        }

        /// <summary>
        /// Parses a slot range written as "min-max". "2-4" gives min 2 and max 4. "3" sets only min
        /// and leaves max at its default. Any pieces after the second are ignored, and null or
        /// empty input returns a default range.
        /// </summary>
        private RangeInt32 ParseSlots(string value)
        {
            var retVal = new RangeInt32();

            if (TextUtils.IsNullOrEmpty(value))
            {
                return retVal;
            }

            TextPiece piece = value;
            // Borrowed scratch list that is handed back before returning. Only its first two
            // values are copied into the range.
            DynamicArray<int> slots = DynamicArray<int>.Lazy.Get();
            piece.ParseCSV("-", TextPiece.TryInt32, slots); ;

            if (slots.size > 0)
            {
                retVal.min = slots[0];
            }

            if (slots.size > 1)
            {
                retVal.max = slots[1];
            }

            DynamicArray<int>.Lazy.Return(ref slots);

            return retVal;
        }

        public override XElement ToXml(VisitTraderConfig value)
        {
            throw new NotImplementedException();
        }
    }

    [LinkerSupport("difficulty_trades", LinkerSupportBaseType.Class, typeof(VisitTradeConfigXml))]
    public class VisitTradeConfigXml : XConverter<VisitTradeConfig>
    {
        protected static VisitTradeConfigXml defaultConverter;

        public XName xDifficulty = "difficulty";
        public XName xChace = "chance";
        public XName xLevelRange = "lvl_diff";

        private RangeFloatXml coinsScaleXml;

        public VisitTradeConfigXml() : this("difficulty_trades")
        {
        }
        public VisitTradeConfigXml(string name) : base(name)
        {
            // The coin scale is a float range read from trade_factor_from and trade_factor_to on
            // the same element as the other trade attributes.
            coinsScaleXml = new RangeFloatXml()
            {
                xMin = "trade_factor_from",
                xMax = "trade_factor_to"
            };
        }
        public static VisitTradeConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VisitTradeConfigXml()); }
        }

        public override VisitTradeConfig ToObject(XElement xml)
        {
            // Missing difficulty, chance or lvl_diff attributes default to 0.
            var retVal = new VisitTradeConfig()
            {
                difficulty = xml.Attribute(xDifficulty).AsInt() ?? 0,
                Chance = xml.Attribute(xChace).AsFloat() ?? 0f,
                levelRange = xml.Attribute(xLevelRange).AsInt() ?? 0,
                coinsScale = coinsScaleXml.ToObject(xml),
            };

            return retVal;
        }

        public override XElement ToXml(VisitTradeConfig value)
        {
            throw new NotImplementedException();
        }
    }

    [LinkerSupport("trade_rewards_additional", LinkerSupportBaseType.Class, typeof(VisitTradeRewardItemConfigXml))]
    public class VisitTradeRewardItemConfigXml : XConverter<VisitTradeRewardItemConfig>
    {
        protected static VisitTradeRewardItemConfigXml defaultConverter;

        /// <summary>
        /// VisitTraderConfigXml uses the difficulty read through this name as the index into its
        /// rewards list.
        /// </summary>
        public XName xTradeType = "difficulty";
        public XName xType = "reward";
        public XName xAmount = "amount";
        public XName xChance = "chance";
        public XName xLevelCondition = "lvl";

        public VisitTradeRewardItemConfigXml() : this("trade_rewards_additional")
        {
        }
        public VisitTradeRewardItemConfigXml(string name) : base(name)
        {
        }
        public static VisitTradeRewardItemConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new VisitTradeRewardItemConfigXml()); }
        }

        public override VisitTradeRewardItemConfig ToObject(XElement xml)
        {
            // The reward attribute is cast directly to VisitTradeRewardType. An integer with no
            // matching enum member is kept as that raw value rather than rejected, and a missing
            // attribute gives the value 0.
            var retVal = new VisitTradeRewardItemConfig()
            {
                difficulty = xml.Attribute(xTradeType).AsInt() ?? 0,
                type = (VisitTradeRewardType)(xml.Attribute(xType).AsInt() ?? 0),
                amount = xml.Attribute(xAmount).AsInt() ?? 0,
                Chance = xml.Attribute(xChance).AsFloat() ?? 0,
                levelCondition = xml.Attribute(xLevelCondition).AsInt() ?? 0,
            };

            return retVal;
        }

        public override XElement ToXml(VisitTradeRewardItemConfig value)
        {
            throw new NotImplementedException(); ;
        }
    }
}
