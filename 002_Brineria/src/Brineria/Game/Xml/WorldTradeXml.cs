/*
 * Converts between XML and world trade data. WorldTradeXml maps a WorldTrade element to one player
 * info plus its trades and back, and links every trade to that player info. WorldTradesConfigXml
 * builds a WorldTradesConfig by letting one converter per section read its elements from the same
 * config element. Each remaining class turns one element's attributes into one small config
 * record. Every converter exposes a shared instance, created on first use, through Default, and
 * every attribute read falls back to 0 when AsInt or AsFloat yields null.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Xml.Linq;
    using Brineria.Game.Trades;
    using Brineria.Game.Xml;
    using System;

    public class WorldTradeXml : XConverter<WorldTrade> {

        /// <summary>
        /// Backing field for Default, filled on first access. Each class declares its own, so the
        /// instances are not shared between converter types.
        /// </summary>
        protected static WorldTradeXml defaultConverter;

        /// <summary>
        /// Child converters taken from their Default instances in the constructor. Assigning other
        /// converters here changes how the nested elements are read and written.
        /// </summary>
        public XConverter<PlayerTrade> playerTradeXml;
        public XConverter<PlayerInfo> playerInfoXml;

        public XName xTag = "complete";

        public WorldTradeXml() : this("WorldTrade") {
        }

        public WorldTradeXml(string name) : base(name) {
            playerTradeXml = PlayerTradeXml.Default;
            playerInfoXml = PlayerInfoXml.Default;
        }

        public static WorldTradeXml Default {
            get {
                // Created on first access and reused on every later access.
                return defaultConverter ?? (defaultConverter = new WorldTradeXml());
            }
        }

        public override WorldTrade ToObject(XElement xml) {
            WorldTrade result = new WorldTrade();
            // The player info comes from ToFirstObject on this element, and the trades are
            // appended into the Trades collection that WorldTrade itself provides.
            result.playerInfo = playerInfoXml.ToFirstObject(xml);
            playerTradeXml.ToObjects(xml, result.Trades);

            // Every trade gets the same playerInfo reference as its owner, so a change to that
            // object is seen from all of them. If ToFirstObject returned null, every owner is null
            // too.
            foreach (var trade in result.Trades) {
                trade.owner = result.playerInfo;
            }

            return result;
        }

        public override XElement ToXml(WorldTrade value) {
            // Mirrors ToObject: the element is named by the converter's XName and holds the player
            // info element first, then the elements serialized from Trades.array.
            var result = new XElement(XName, playerInfoXml.ToXml(value.playerInfo));
            playerTradeXml.SerializeTo(result, value.Trades.array);
            return result;
        }
    }

    /// <summary>
    /// The config element has no attributes read here; it only serves as the container that every
    /// section converter below reads from.
    /// </summary>
    public class WorldTradesConfigXml : XConverter<WorldTradesConfig> {

        protected static WorldTradesConfigXml defaultConverter;

        public static WorldTradesConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradesConfigXml());
            }
        }

        /// <summary>
        /// Two instances of one converter class built with different element names, so default and
        /// night tier chances are read into separate arrays.
        /// </summary>
        public WorldTradeTierChanceConfigXml defaultWorldTradeTierChanceConfigXml;
        public WorldTradeTierChanceConfigXml nightWorldTradeTierChanceConfigXml;

        public WorldTradesConfigXml() : this("Config") {
        }

        public WorldTradesConfigXml(string name) : base(name) {
            defaultWorldTradeTierChanceConfigXml = new WorldTradeTierChanceConfigXml("tier_chance_titems_all_plust_day_items");
            nightWorldTradeTierChanceConfigXml = new WorldTradeTierChanceConfigXml("tier_chance_items_night_items");
        }

        public override WorldTradesConfig ToObject(XElement xml) {
            var result = new WorldTradesConfig();
            // Each section converter reads from the same config element. Whenever ToDynamicArray
            // gives null, an empty DynamicArray is substituted, so no field of the result is left
            // null.
            result.scatterLevel = WorldTradeScatterLevelConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeScatterLevelConfig>();
            result.slots = WorldTradeConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeConfig>();
            result.items = WorldTradeItemConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeItemConfig>();
            result.itemsCount = WorldTradeItemCountConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeItemCountConfig>();
            result.slotPrices = WorldTradePriceConfigXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradePriceConfig>();
            // Default and night chances share one record type and differ only by the element name
            // each converter was built with.
            result.defaultItemsChance = defaultWorldTradeTierChanceConfigXml.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeTierChanceConfig>();
            result.nightItemsChance = nightWorldTradeTierChanceConfigXml.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeTierChanceConfig>();
            result.toolsChance = WorldTradeItemChanceXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<WorldTradeItemChance>();

            return result;
        }
    }

    /// <summary>
    /// Reads quantity_items_in_slots elements into item-count records keyed by item type and tier.
    /// </summary>
    public class WorldTradeItemCountConfigXml : XConverter<WorldTradeItemCountConfig> {

        protected static WorldTradeItemCountConfigXml defaultConverter;

        public static WorldTradeItemCountConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeItemCountConfigXml());
            }
        }

        public XName xType = "type";
        public XName xTier = "tier";
        public XName xMaxCount = "qt_max_items";

        public WorldTradeItemCountConfigXml() : this("quantity_items_in_slots") {
        }

        public WorldTradeItemCountConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// Example: with type="1", tier="2" and qt_max_items="5" the result has type 1, tier 2 and
        /// maxCount 5. When AsInt yields null for qt_max_items, maxCount is 0.
        /// </summary>
        public override WorldTradeItemCountConfig ToObject(XElement xml) {
            var result = new WorldTradeItemCountConfig();
            // The XML holds the enum as an integer; a value with no matching WorldTradeItemType
            // member is kept as is.
            result.type = (WorldTradeItemType)(xml.Attribute(xType).AsInt() ?? 0);
            result.tier = xml.Attribute(xTier).AsInt() ?? 0;
            result.maxCount = xml.Attribute(xMaxCount).AsInt() ?? 0;
            return result;
        }
    }

    public class WorldTradeScatterLevelConfigXml : XConverter<WorldTradeScatterLevelConfig> {

        protected static WorldTradeScatterLevelConfigXml defaultConverter;

        public static WorldTradeScatterLevelConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeScatterLevelConfigXml());
            }
        }

        public XName xScatterLevel = "scatter_lvl";
        public XName xChance = "chance";

        /// <summary>
        /// Uses the default element name; the string overload lets the same mapping read elements
        /// under another name.
        /// </summary>
        public WorldTradeScatterLevelConfigXml() : this("scatter_lvl_emulated_players") {
        }

        public WorldTradeScatterLevelConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// Example: scatter_lvl="3" and chance="0.25" give level 3 and Chance 0.25f. A null from
        /// AsInt or AsFloat becomes 0 or 0f instead.
        /// </summary>
        public override WorldTradeScatterLevelConfig ToObject(XElement xml) {
            var result = new WorldTradeScatterLevelConfig();
            result.level = xml.Attribute(xScatterLevel).AsInt() ?? 0;
            result.Chance = xml.Attribute(xChance).AsFloat() ?? 0f;
            return result;
        }
    }

    public class WorldTradeConfigXml : XConverter<WorldTradeConfig> {

        protected static WorldTradeConfigXml defaultConverter;

        public static WorldTradeConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeConfigXml());
            }
        }

        public XName xLevel = "lvl";
        public XName xMaxSlots = "player_max_slots";
        public XName xMaxSoldSlots = "sold_max_items";
        public XName xMaxNeededItems = "needed_items";

        public WorldTradeConfigXml() : this("generate_emulated_players_slots") {
        }

        public WorldTradeConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// Four integer attributes map one to one. Note that sold_max_items is read through
        /// xMaxSoldSlots into maxSoldItems. Example: lvl="2" and player_max_slots="4" give level 2
        /// and maxSlots 4, with the other two 0 when their reads yield null.
        /// </summary>
        public override WorldTradeConfig ToObject(XElement xml) {
            var result = new WorldTradeConfig();
            result.level = xml.Attribute(xLevel).AsInt() ?? 0;
            result.maxSlots = xml.Attribute(xMaxSlots).AsInt() ?? 0;
            result.maxSoldItems = xml.Attribute(xMaxSoldSlots).AsInt() ?? 0;
            result.maxNeededItems = xml.Attribute(xMaxNeededItems).AsInt() ?? 0;
            return result;
        }
    }

    public class WorldTradeItemConfigXml : XConverter<WorldTradeItemConfig> {

        protected static WorldTradeItemConfigXml defaultConverter;

        public static WorldTradeItemConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeItemConfigXml());
            }
        }

        public XName xChance = "chance";
        public XName xType = "type";

        public WorldTradeItemConfigXml() : this("chance_items") {
        }

        public WorldTradeItemConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// The type is cast from its integer without a range check, as in the item count converter.
        /// Example: type="0" and chance="0.5" give type 0 and Chance 0.5.
        /// </summary>
        public override WorldTradeItemConfig ToObject(XElement xml) {
            var result = new WorldTradeItemConfig();
            result.type = (WorldTradeItemType)(xml.Attribute(xType).AsInt() ?? 0);
            result.Chance = xml.Attribute(xChance).AsFloat() ?? 0;
            return result;
        }
    }

    public class WorldTradePriceConfigXml : XConverter<WorldTradePriceConfig> {

        protected static WorldTradePriceConfigXml defaultConverter;

        public static WorldTradePriceConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradePriceConfigXml());
            }
        }

        public XName xType = "type";
        public XName xTier = "tier";
        public XName xPricePercent = "price_percent";

        public WorldTradePriceConfigXml() : this("generate_price_slot") {
        }

        public WorldTradePriceConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// price_percent is read as a float and stored unchanged, so "1.5" gives percent 1.5 with
        /// no scaling.
        /// </summary>
        public override WorldTradePriceConfig ToObject(XElement xml) {
            var result = new WorldTradePriceConfig();
            result.type = (WorldTradeItemType)(xml.Attribute(xType).AsInt() ?? 0);
            result.tier = xml.Attribute(xTier).AsInt() ?? 0;
            result.percent = (xml.Attribute(xPricePercent).AsFloat() ?? 0);
            return result;
        }
    }

    public class WorldTradeTierChanceConfigXml : XConverter<WorldTradeTierChanceConfig> {

        protected static WorldTradeTierChanceConfigXml defaultConverter;

        public static WorldTradeTierChanceConfigXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeTierChanceConfigXml());
            }
        }

        public XName xTier = "tier";
        public XName xChance = "chance";

        /// <summary>
        /// The parameterless constructor uses the same element name as
        /// defaultWorldTradeTierChanceConfigXml, so Default and that field read the same elements.
        /// </summary>
        public WorldTradeTierChanceConfigXml() : this("tier_chance_titems_all_plust_day_items") {
        }

        public WorldTradeTierChanceConfigXml(string name) : base(name) {
        }

        /// <summary>
        /// The tier is read as an integer and the chance as a float, each falling back to 0 when
        /// the read yields null.
        /// </summary>
        public override WorldTradeTierChanceConfig ToObject(XElement xml) {
            var result = new WorldTradeTierChanceConfig();
            result.tier = xml.Attribute(xTier).AsInt() ?? 0;
            result.Chance = xml.Attribute(xChance).AsFloat() ?? 0;
            return result;
        }
    }

    public class WorldTradeItemChanceXml : XConverter<WorldTradeItemChance> {

        protected static WorldTradeItemChanceXml defaultConverter;

        public static WorldTradeItemChanceXml Default {
            get {
                return defaultConverter ?? (defaultConverter = new WorldTradeItemChanceXml());
            }
        }

        /// <summary>
        /// The item id is taken from the name attribute, not from a dedicated id attribute.
        /// </summary>
        public XName xID = "name";
        public XName xChance = "chance";

        public WorldTradeItemChanceXml() : this("tools_chance_generate") {
        }

        public WorldTradeItemChanceXml(string name) : base(name) {
        }

        /// <summary>
        /// The name attribute is read as an integer, and itemID is 0 whenever AsInt yields null for
        /// it.
        /// </summary>
        public override WorldTradeItemChance ToObject(XElement xml) {
            var result = new WorldTradeItemChance();
            result.itemID = xml.Attribute(xID).AsInt() ?? 0;
            result.Chance = xml.Attribute(xChance).AsFloat() ?? 0;
            return result;
        }
    }
}
