/*
 * Reads a Discount element into a DiscountEntity. Plain values such as id, type, bonus, enabled
 * and the tag lists come from attributes. Conditions, prices and schedule dates come from child
 * elements through separate converters, and reward items come from the children of a nested Reward
 * element. The condition and price converters are built once per instance in the constructor, each
 * with its own element and attribute names.
 */
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using System;
using Brineria.ResourceSystem;
using Brineria.Xml;
using Brineria.Game.Xml;
using Brineria.Game.Jobs;

namespace Brineria.Game.Xml
{
    public class DiscountEntityXml : XConverter<DiscountEntity>
    {
        protected static DiscountEntityXml mono;
        private GameConditionEntityXml gameConditionEntityXml;
        private GameEntityCountXml gameEntityCountXml;
        private GameEntityTransferXml gameEntityTransferXml;
        public DiscountEntityXml() : this((XName)"Discount") { }
        public XName xID = "id";
        public XName xDescription = "description";
        public XName xIcon = "icon";
        public XName xType = "type";
        public XName xBonus = "bonus";
        public XName xBonusText = "bonus_text";
        public XName xTags = "tags";
        public XName xEnabled = "enabled";
        public XName xIncludeTags = "include_tags";
        public XName xExcludeTags = "exclude_tags";
        public XName xMaxCount = "buy_max_count";
        public XName xBannerIcon = "banner_icon";
        public XName xBannerTitle = "banner_title";
        public XName xBannerDescription = "banner_description";
        public XName xReward = "Reward";
        public DiscountEntityXml(XName name)
            : base(name)
        {
            gameEntityTransferXml = new GameEntityTransferXml();
            gameConditionEntityXml = new GameConditionEntityXml("Condition");
            // Price elements name their attributes count, objectid and entity, so these names
            // replace the converter's defaults for count, id and type.
            gameEntityCountXml = new GameEntityCountXml("Price")
            {
                xCount = "count",
                xID = "objectid",
                xType = "entity",
            };
        }

        public static DiscountEntityXml Default { get { return mono ?? (mono = new DiscountEntityXml()); } }

        public override DiscountEntity ToObject(XElement xml)
        {
            DiscountEntity discount = new DiscountEntity();
            discount.ID = xml.Attribute(xID).AsInt() ?? 0;
            discount.description = (string)xml.Attribute(xDescription) ?? string.Empty;
            discount.icon = AssetUri.ParseOrEmpty((string)xml.Attribute(xIcon));
            // Numeric and flag attributes default to 0 or false when missing, and a type of 0 is
            // cast to DiscountType as is.
            discount.type = (DiscountType)(xml.Attribute(xType).AsInt() ?? 0);
            discount.bonus = xml.Attribute(xBonus).AsInt() ?? 0;
            discount.bonusText = (string)xml.Attribute(xBonusText) ?? string.Empty;
            discount.enabled = xml.Attribute(xEnabled).AsBool() ?? false;
            discount.tags = ObjectWithTags.Parse((string)xml.Attribute(xTags), ' ');
            discount.includeTags = ObjectWithTags.Parse((string)xml.Attribute(xIncludeTags), ' ');
            discount.excludeTags = ObjectWithTags.Parse((string)xml.Attribute(xExcludeTags), ' ');
            discount.maxCount = xml.Attribute(xMaxCount).AsInt() ?? 0;
            // Each list that comes back null is replaced with an empty array, so conditions,
            // price, scheduler and reward are never null after this method.
            discount.conditions = XConverterExtensions.ToDynamicArray<IGameConditionEntity>(gameConditionEntityXml, xml) ?? new DynamicArray<IGameConditionEntity>();
            discount.price = XConverterExtensions.ToDynamicArray<GameEntityCount>(gameEntityCountXml, xml) ?? new DynamicArray<GameEntityCount>();
            discount.scheduler = XConverterExtensions.ToDynamicArray<DiscountDateEntity>(DiscountDateEntityXml.Default, xml) ?? new DynamicArray<DiscountDateEntity>();
            discount.bannerIcon = AssetUri.Parse((string)xml.Attribute(xBannerIcon));
            discount.bannerTitle = (string)xml.Attribute(xBannerTitle) ?? string.Empty;
            discount.bannerDescription = (string)xml.Attribute(xBannerDescription) ?? string.Empty;
            // Reward items are read from the children of the first Reward element, not from the
            // discount's own children. When no Reward element exists, Element returns null and the
            // converter receives that null.
            discount.reward = XConverterExtensions.ToDynamicArray<ProbableRewardItem>(ProbableRewardItemXml.Default, xml.Element(xReward)) ?? new DynamicArray<ProbableRewardItem>();
            return discount;
        }

        public override XElement ToXml(DiscountEntity value)
        {
            return null;
        }
    }
}
