/*
 * Validates currency analytic events and supplies the tokenizer that fills their currency fields.
 * Once properties are set, it registers VarianceTokenizer in the event context. That tokenizer
 * reads the V2 variant of the event data as a GameEntityCount and resolves a currency name for the
 * entity. It then writes the currency, item, signed amount and balance tokens. IsValid accepts
 * only events whose attributes carry a non-empty currency.
 */
using System;
using System.Collections.Generic;
using Brineria.Analytics;
using Brineria.Game.Analytics;
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
    public class CyteraCurrencyActionTokenizer : CyteraTokenizer, IInitializingService, IAnalyticEventValidation
    {
        public void AfterPropertiesSet(IContext context)
        {
            var ctx = RequireEventContext();
            ctx.Add<VarianceTokenizer>();
        }

        /// <summary>
        /// Serves as the IAnalyticEventValidation hook. An event is rejected if it has no
        /// attributes, no CURRENCY entry, or an empty one.
        /// </summary>
        public bool IsValid(AnalyticEvent e)
        {
            if (e.attributes == null)
            {
                return false;
            }
            PackValue currency;
            if (!e.attributes.Get(CyteraTokens.CURRENCY, out currency))
            {
                return false;
            }
            if (currency.IsEmpty)
            {
                return false;
            }
            return true;
        }

        private sealed class VarianceTokenizer : Tokenizer<IPackObject>
        {
            private static readonly object one = 1;

            /// <summary>
            /// One case-insensitive dictionary per tokenizer instance, cleared and refilled by
            /// ToJson on every call.
            /// </summary>
            private readonly IDictionary<string, object> _itemDictionary;

            public VarianceTokenizer()
            {
                _itemDictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Any missing piece ends the method before a token is written. The pieces are a V2
            /// variant, a V2 value readable as GameEntityCount, a currency name for the entity, a
            /// TYPE token already in tokens, and an active player. So TYPE must be tokenized before
            /// this runs.
            /// </summary>
            public override void Tokenize(ITokenizationContext context, IPackObject value, IRouteValues tokens)
            {
                PackValue v2;
                if (!value.TryGetValue(EventVariant.V2, out v2))
                {
                    return;
                }
                GameEntityCount item;
                if (!v2.As<GameEntityCount>(out item))
                {
                    return;
                }
                var currency = ResolveCurrencyType(item.entity);
                if (currency == null)
                {
                    return;
                }
                PackValue type;
                if (!tokens.Get(CyteraTokens.TYPE, out type))
                {
                    return;
                }
                int balance;
                if (!GetCount(item.entity, out balance))
                {
                    return;
                }
                // Only a TYPE of "spend", in any letter case, negates the amount. For example,
                // "Spend" with item.count 5 gives AMOUNT -5, while "earn" gives 5.
                bool positive = !type.Equals("spend", StringComparison.OrdinalIgnoreCase);
                tokens[CyteraTokens.CURRENCY] = currency;
                tokens[CyteraTokens.ITEM] = PackValue.Object(ToJson(item, _itemDictionary));
                tokens[CyteraTokens.AMOUNT] = positive ? item.count : -item.count;
                tokens[CyteraTokens.BALANCE] = balance;
            }

            /// <summary>
            /// Returns false with count 0 when no player is active. Otherwise count is the active
            /// player's current holding of the entity at tokenize time.
            /// </summary>
            private static bool GetCount(GameEntity entity, out int count)
            {
                count = 0;
                Player player = GameService.ActivePlayer;
                if (player == null)
                {
                    return false;
                }
                count = player.GetCount(entity);
                return true;
            }

            /// <summary>
            /// Currency entities map by ID to fixed names, and unlisted IDs give null. For items,
            /// the obsidian stone is matched first and always yields "karma". Otherwise the
            /// resource type decides, and tools use their lower-cased item name. A null item
            /// becomes -1 and hits the default null, and other entity types give null too.
            /// </summary>
            private static string ResolveCurrencyType(GameEntity entity)
            {
                switch (entity.type)
                {
                    case GameEntityType.Currency:
                        switch (entity.ID)
                        {
                            case GameEntity.MONEY_ID:
                                return "coins";
                            case GameEntity.COINS_ID:
                                return "Pearls";
                            case GameEntity.XP_ID:
                                return "exp";
                        }
                        break;
                    case GameEntityType.Item:
                        var asItem = entity.AsItem();
                        if (asItem == GameConstants.OBSIDIAN_STONE)
                        {
                            return "karma";
                        }
                        switch (asItem != null ? asItem.ResourceTypeID : -1)
                        {
                            case GameConstants.TOOL_RESOURCE_TYPE:
                                return asItem.Name.ToLower();
                            case GameConstants.WORLD_MAP_RESOURCE_TYPE:
                                return "map_pieces";
                            case GameConstants.PET_CARVINGS_RESOURCE_TYPE:
                                return "stickers";
                            case GameConstants.WAREHOUSE_UPGRADE_RESOURCE_TYPE:
                                return "inventory_upgrade";
                            default:
                                return null;
                        }
                }
                return null;
            }

            private static IDictionary<string,object> ToJson(GameEntityCount item, IDictionary<string, object> dictionary)
            {
                dictionary.Clear();
                dictionary["item_id"] = GameTokens.GetEntityName(item.entity);
                // The shared boxed 1 is used whatever item.count is, while the signed quantity
                // goes into AMOUNT.
                dictionary["item_count"] = one;
                return dictionary;
            }
        }
    }
}
