/*
 * Builds shop offers (gift packs) from one XML element. Plain attributes fill the offer's fields,
 * with defaults when absent. Only the price and SKU attributes of the store the game runs on are
 * read. Nested converters configured in the constructor read the level range, rewards and prices.
 * Up to three numbered trigger slots, plus the minimum coins and money thresholds, are turned into
 * GameTriggerEntity objects collected on the offer.
 */
using System;
using System.Xml.Linq;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX.Collections;

namespace Brineria.Game.Xml
{
    public class OfferEntityXml : XConverter<OfferEntity>
    {
        protected static OfferEntityXml defaultConverter;

        public RangeInt32Xml levelRangeConverter;
        public GameEntityTransferXml rewardConverter;
        private GameEntityCountXml priceConverter;

        public OfferEntityXml():this("GiftPack")
        {
        }


        public XName xID = "id";

        public XName xCoinsPrice = "cost";

        public XName xImage = "image";

        public XName xBigImage = "big_image";

        public XName xTags = "tags";

        public XName xAppleRealCost = "cost_real";

        public XName xGoogleRealCost = "cost_real_android";

        public XName xAmazonRealCost = "cost_real_amazon";

        public XName xAppleSKU = "sku";

        public XName xGoogleSku = "sku_android";

        public XName xAmazonSku = "sku_amazon";

        public XName xTitle = "title";

        public XName xSortID = "sort_id";

        public XName xDesc = "desc";

        public XName xDuration = "duration";

        public XName xDiscount = "discount";

        public XName xCompletedOffer = "cpack";

        public XName xMinMoney = "minCB";

        public XName xMinCoins = "minGD";

        public XName xBuyCount = "BuyOnlyOnce";

        public XName xReactivation = "ReactivationTime";

        public XName xIsForShop = "is_for_shop";

        public XName xVisible = "visible";

        public XName xEventPackCount = "event_pack_count";

        public XName xEventPackOfferId = "event_pack_offer_id";

        public XName xUsePromo = "use_promo";

        public XName xPromoTitle = "promo_title";

        public XName xPromoValue = "promo_value";
        
        public OfferEntityXml(string name):base(name)
        {
            // The nested converters get this format's attribute names. The level range comes from
            // level_from and level_to on the offer element itself. Rewards are read through Item
            // entries with type, value and count, and prices through PriceItem entries with
            // objectid, entity and count.
            levelRangeConverter = new RangeInt32Xml
            {
                xMin = "level_from",
                xMax = "level_to",
                fixMaxValue = true
            };
            rewardConverter = new GameEntityTransferXml("Item")
            {
                xItemType = "type",
                xItemID = "value",
                xCount = "count"
            };
            priceConverter = new GameEntityCountXml("PriceItem")
            {
                xID = "objectid",
                xType = "entity",
                xCount = "count"
            };
        }

        public static OfferEntityXml Default => defaultConverter ?? (defaultConverter = new OfferEntityXml());

        public override OfferEntity ToObject(XElement xml)
        {
            OfferEntity offerEntity = new OfferEntity();

            // Each AsInt, AsFloat and AsBool result falls back with ??, so a missing attribute
            // yields 0, 0.0 or false, and missing text fields become an empty string.
            offerEntity.ID = xml.Attribute(xID).AsInt() ?? 0;
            offerEntity.coinsPrice = xml.Attribute(xCoinsPrice).AsInt() ?? 0; // price in coins
            offerEntity.image = AssetUri.Parse((string) xml.Attribute(xImage) ?? string.Empty);
            offerEntity.bigImage = AssetUri.Parse((string)xml.Attribute(xBigImage) ?? string.Empty);
            offerEntity.level = levelRangeConverter.ToObject(xml);
            offerEntity.tags = ObjectWithTags.Parse((string)xml.Attribute(xTags), ' ');

            // Only the running store's cost_real and sku variants are read. For example, a Google
            // Play build reads cost_real_android and sku_android and ignores the Apple and Amazon
            // ones. A store outside these three leaves realPrice and sku as a new OfferEntity has
            // them.
            switch (GameEnv.ApplicationStore)
            {
                case AppStore.AppleStore:
                    offerEntity.realPrice = xml.Attribute(xAppleRealCost).AsInt() ?? 0;
                    offerEntity.sku =  (string)xml.Attribute(xAppleSKU) ?? string.Empty;
                    break;
                case AppStore.GooglePlay:
                    offerEntity.realPrice = xml.Attribute(xGoogleRealCost).AsInt() ?? 0;
                    offerEntity.sku =  (string)xml.Attribute(xGoogleSku) ?? string.Empty;
                    break;
                case AppStore.Amazon:
                    offerEntity.realPrice = xml.Attribute(xAmazonRealCost).AsInt() ?? 0;
                    offerEntity.sku =  (string)xml.Attribute(xAmazonSku) ?? string.Empty;
                    break;
            }

            offerEntity.title = (string)xml.Attribute(xTitle) ?? string.Empty;
            offerEntity.sortID = xml.Attribute(xSortID).AsInt() ?? 0;
            offerEntity.description = (string) xml.Attribute(xDesc) ?? string.Empty;
            offerEntity.duration = xml.Attribute(xDuration).AsInt() ?? 0;
            offerEntity.discount = xml.Attribute(xDiscount).AsFloat() ?? 0.0f;
            offerEntity.completedOfferID = xml.Attribute(xCompletedOffer).AsInt() ?? 0;
            offerEntity.minMoney = xml.Attribute(xMinMoney).AsInt() ?? 0;
            offerEntity.minCoins = xml.Attribute(xMinCoins).AsInt() ?? 0;
            offerEntity.maxBuyCount = xml.Attribute(xBuyCount).AsInt() ?? 0;
            offerEntity.eventPackCount = xml.Attribute(xEventPackCount).AsInt() ?? 0;
            offerEntity.eventPackOfferId = xml.Attribute(xEventPackOfferId).AsInt() ?? 0;
            offerEntity.reactivationTime = xml.Attribute(xReactivation).AsInt() ?? 0;
            offerEntity.isForShop = xml.Attribute(xIsForShop).AsBool() ?? false;
            // Offers are enabled unless visible explicitly says otherwise.
            offerEntity.Enabled = xml.Attribute(xVisible).AsBool() ?? true;
            offerEntity.usePromo = xml.Attribute(xUsePromo).AsBool() ?? false;
            offerEntity.promoTitle = (string)xml.Attribute(xPromoTitle) ?? string.Empty;
            offerEntity.promoValue = (string)xml.Attribute(xPromoValue) ?? string.Empty;

            // The trigger list is rebuilt here in a fixed order: the three numbered slots first,
            // then the coin bound, then the money bound.
            offerEntity.gameTriggers = new DynamicArray<GameTriggerEntity>();
            ParseTrigger(offerEntity.gameTriggers, xml, "trigger_1");
            ParseTrigger(offerEntity.gameTriggers, xml, "trigger_2");
            ParseTrigger(offerEntity.gameTriggers, xml, "trigger_3");

            // A positive minGD becomes an inventory lower bound on coins. For example, minGD="500"
            // adds an ItemMinBound trigger with value 500 on GameEntity.Coins with LookIntoThePast
            // set. minCB does the same for money below.
            if (offerEntity.minCoins > 0)
            {
                offerEntity.gameTriggers.Add(new PlayerInventoryTriggerEntity
                {
                    type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMinBound,
                    value = offerEntity.minCoins,
                    entity = GameEntity.Coins,
                    LookIntoThePast = true
                });
            }

            if (offerEntity.minMoney > 0)
            {
                offerEntity.gameTriggers.Add(new PlayerInventoryTriggerEntity
                {
                    type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMinBound,
                    value = offerEntity.minMoney,
                    entity = GameEntity.Money,
                    LookIntoThePast = true
                });
            }

            // Reward and price fall back to empty arrays, so the offer never holds null for
            // either.
            offerEntity.reward = rewardConverter.ToDynamicArray(xml) ?? new DynamicArray<GameEntityTransfer>();
            offerEntity.price = priceConverter.ToDynamicArray(xml) ?? new DynamicArray<GameEntityCount>();

            return offerEntity;
        }

        private void ParseTrigger(DynamicArray<GameTriggerEntity> triggers, XElement xml, string name)
        {
            // A slot whose attribute is missing, zero or negative adds nothing; its partner
            // attribute, such as trigger_1_value, defaults to 0 when absent.
            var kind = xml.Attribute(name).AsInt() ?? 0;
            if(kind <= 0)
                return;
            var type = (CMSOfferTriggerType)kind;
            var value = xml.Attribute(name + "_value").AsInt() ?? 0;

            // Both supported kinds become player triggers on the player entity with
            // LookIntoThePast set. LevelUp compares the player's level with the value using
            // greater-or-equal, and QuestComplete passes the value to the CompleteQuest check.
            switch (type)
            {
                case CMSOfferTriggerType.LevelUp:
                    triggers.Add(new PlayerTriggerEntity
                    {
                        value = value,
                        type = PlayerTriggerEntity.PlayerTriggerType.LevelGreaterOrEqual,
                        entity = new GameEntity(GameEntityType.Player, 0),
                        LookIntoThePast = true
                    });
                    break;
                case CMSOfferTriggerType.QuestComplete:
                    triggers.Add(new PlayerTriggerEntity
                    {
                        value = value,
                        type = PlayerTriggerEntity.PlayerTriggerType.CompleteQuest,
                        entity = new GameEntity(GameEntityType.Player, 0),
                        LookIntoThePast = true
                    });
                    break;
                default:
                    // Any other positive kind throws, which aborts reading the whole offer rather
                    // than skipping the slot.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
