/*
 * Turns remote Swrve user resources into A/B test records whose actions later change game balance.
 * Parse reads each resource's attribute dictionary, checks that the identifying keys are present
 * and builds an ABTestData. It then offers that record to a fixed list of parsers, and the one
 * whose item class matches fills its action list from the attribute keys and values. Only records
 * claimed by a parser are appended to the caller's buffer, each with its order_id stamped on every
 * action it produced. TimersABTestAction is one such action: it pushes a timer kind, an operation
 * and a number into the runtime timers config.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SwrveUnity.ResourceManager;
using BRARIMEX;
using BRARIMEX.Collections;

#endregion

namespace Brineria.Game.Controllers
{
    public sealed class TimersABTestAction : ABTestAction
    {
        public GameBalanceTimersConfig.TimersType type;
        public GameBalanceTimersConfig.TimersAction actionType;
        public float value;
        
        /// <summary>
        /// Writes the pair (type, actionType) with value into the live timers config, then turns on
        /// runtime formulae for items so the changed timers are used.
        /// </summary>
        public override void Execute(GameService gameService)
        {
            GameBalance.Mono.RuntimeConfig.TimersConfig.ApplyValue(type, actionType, value);
            ItemEntity.UseRuntimeFormulae = true;
        }
        
        /// <summary>
        /// Merges another action into this one when both target the same timer kind and operation,
        /// and returns true to report the merge. The value with the higher order wins, so on a tie
        /// this action keeps its own. For example, this action has order 1 and value 0.5, and the
        /// other has order 3 and value 0.8: the result is 0.8. Any other action type, or a
        /// different type or actionType, returns false and changes nothing.
        /// </summary>
        public override bool Union(ABTestAction action)
        {
            TimersABTestAction other = action as TimersABTestAction;
            if (other != null && other.type == type && other.actionType == actionType)
            {
                if (action.order > order)
                {
                    value = other.value;
                }
                return true;
            }
            return false;
        }
    }
    
    internal class SwrveABTestsParser
    {
        /// <summary>
        /// Each subclass claims a test only when ABTestData.groupName equals its own class name,
        /// ignoring case, and then adds actions to resource.actions. Returning false lets the
        /// caller try the next parser.
        /// </summary>
        private abstract class SwrveActionParserBase
        {
            public abstract bool Parse(ABTestData resource);

            /// <summary>
            /// RemoveEmptyEntries runs before the trim, so whitespace-only pieces survive as empty
            /// strings. For example, "a, ,b" gives ["a", "", "b"], while "a,,b" gives ["a", "b"].
            /// An empty input gives an empty array.
            /// </summary>
            protected DynamicArray<string> SplitValues(string value, char delimeter = ',')
            {
                string[] arr = value.Split(new[] {delimeter}, System.StringSplitOptions.RemoveEmptyEntries);
                DynamicArray<string> result = new DynamicArray<string>(arr);
                for (int i = 0; i < result.size; ++i)
                {
                    string v = result.array[i]; 
                    result.array[i] = v.Trim();
                }
                return result;
            }
        }

        private sealed class BalanceSwitchParser : SwrveActionParserBase
        {
            private const string BALANCE_SWITCH_CLASS_NAME = "test.balance.switch";

            /// <summary>
            /// Produces exactly one GroupABTestAction per accepted test and takes no other
            /// attributes into account.
            /// </summary>
            public override bool Parse(ABTestData resource)
            {
                if (string.Equals(resource.groupName, BALANCE_SWITCH_CLASS_NAME, System.StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }

                int ignoreMe;
                // A test is dropped here only when ignore_me parses and is non-zero; a missing or
                // non-numeric ignore_me lets it through.
                if (int.TryParse(resource.attributes.TryGet("ignore_me"), out ignoreMe) && ignoreMe != 0)
                {
                    return false;
                }

                // A missing or non-numeric user_group falls back to 0.
                int userGroup;
                if (int.TryParse(resource.attributes.TryGet("user_group"), out userGroup) == false)
                {
                    userGroup = 0;
                }

                // Missing bounds default to the widest range, 0 through int.MaxValue, so a test
                // with neither level key applies at every level from 0 up.
                int levelMin;
                if (int.TryParse(resource.attributes.TryGet("level_min"), out levelMin) == false)
                {
                    levelMin = 0;
                }
                
                int levelMax;
                if (int.TryParse(resource.attributes.TryGet("level_max"), out levelMax) == false)
                {
                    levelMax = int.MaxValue;
                }

                GroupABTestAction groupAction = new GroupABTestAction()
                {
                    level = new RangeInt32(levelMin, levelMax),
                    userGroup = userGroup
                };

                resource.actions.Add(groupAction);
                return true;
            }
        }
        
        private sealed class DiscountParser : SwrveActionParserBase
        {
            private const string TIMERS_CLASS_NAME = "test.discount.config";
            /// <summary>
            /// The pattern is not anchored at the start, so any key containing "discount_" matches,
            /// and everything after it becomes the action text. For example, "discount_apply"
            /// yields "apply".
            /// </summary>
            private Regex pattern = new Regex("discount_(?<action>.*)$");

            public override bool Parse(ABTestData resource)
            {
                if (string.Equals(resource.groupName, TIMERS_CLASS_NAME, System.StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }

                foreach (KeyValuePair<string, string> property in resource.attributes)
                {
                    string name = property.Key;
                    string value = property.Value;

                    Match match = pattern.Match(name);
                    if (match.Success == false)
                    {
                        continue;
                    }

                    DiscountAction.DiscountActionType actionType = ParseActionType(match.Groups["action"].Value);
                    if (actionType == DiscountAction.DiscountActionType.None)
                    {
                        continue;
                    }
                    
                    // Values are comma-separated integers, and entries that do not parse are
                    // dropped. For example, "3, x, 5" becomes [3, 5].
                    DynamicArray<string> values = SplitValues(value);
                    DynamicArray<int> valueParsed = new DynamicArray<int>();
                    foreach (string str in values)
                    {
                        int v;
                        if (int.TryParse(str, out v))
                        {
                            valueParsed.Add(v);
                        }
                    }

                    // A key whose value has no valid integer adds no action, but the test is still
                    // claimed below.
                    if (valueParsed.size <= 0)
                    {
                        continue;
                    }

                    DiscountAction action = new DiscountAction()
                    {
                        values = valueParsed,
                        actionType = actionType
                    };
                    
                    resource.actions.Add(action);
                }

                // Returns true once the class name matches, even when no attribute produced an
                // action, so the test is still kept with an empty action list.
                return true;
            }

            /// <summary>
            /// "unapply" must be tested first because it contains "apply"; swapping the checks
            /// would turn every unapply key into Apply.
            /// </summary>
            private DiscountAction.DiscountActionType ParseActionType(string name)
            {
                if (name.IndexOf("unapply", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return DiscountAction.DiscountActionType.Unapply;
                }

                if (name.IndexOf("apply", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return DiscountAction.DiscountActionType.Apply;
                }

                return DiscountAction.DiscountActionType.None;
            }
        }

        private sealed class TimersParser : SwrveActionParserBase
        {
            private const string TIMERS_CLASS_NAME = "test.timers.config";
            /// <summary>
            /// The lazy type group stops at the first underscore and the action group takes the
            /// rest. For example, "crop_scale" gives type "crop" and action "scale", and
            /// "item_class" gives "item" and "class". Keys without an underscore, such as "uid",
            /// fail the match.
            /// </summary>
            private Regex pattern = new Regex("(?<type>.*?)_(?<action>.*?)$");

            public override bool Parse(ABTestData resource)
            {
                if (string.Equals(resource.groupName, TIMERS_CLASS_NAME, System.StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }

                foreach (KeyValuePair<string, string> property in resource.attributes)
                {
                    string name = property.Key;
                    string value = property.Value;

                    Match match = pattern.Match(name);
                    if (match.Success == false)
                    {
                        continue;
                    }

                    // float.TryParse uses the current culture, so the decimal separator accepted
                    // depends on the device locale. Non-numeric values skip the key before its
                    // name is inspected.
                    float timersValue;
                    if (float.TryParse(value, out timersValue) == false)
                    {
                        continue;
                    }

                    // Keys like "item_class" match the pattern but fall out here, because "item"
                    // maps to no timer kind.
                    GameBalanceTimersConfig.TimersType type = ParseType(match.Groups["type"].Value);
                    if (type == GameBalanceTimersConfig.TimersType.None)
                    {
                        continue;
                    }

                    GameBalanceTimersConfig.TimersAction actionType = ParseActionType(match.Groups["action"].Value);
                    if (actionType == GameBalanceTimersConfig.TimersAction.None)
                    {
                        continue;
                    }

                    TimersABTestAction action = new TimersABTestAction()
                    {
                        type = type,
                        actionType = actionType,
                        value = timersValue
                    };
                    
                    resource.actions.Add(action);
                }

                return true;
            }

            /// <summary>
            /// Matching is by substring, checked in this order, so the first word found wins. For
            /// example, "craft_tree" would map to Craft.
            /// </summary>
            private GameBalanceTimersConfig.TimersType ParseType(string name)
            {
                if (name.IndexOf("crop", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersType.Crop;
                }

                if (name.IndexOf("craft", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersType.Craft;
                }

                if (name.IndexOf("tree", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersType.Tree;
                }

                if (name.IndexOf("trade", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersType.Trade;
                }

                return GameBalanceTimersConfig.TimersType.None;
            }

            /// <summary>
            /// "scale" is checked before "add", so a name containing both maps to Scale.
            /// </summary>
            private GameBalanceTimersConfig.TimersAction ParseActionType(string name)
            {
                if (name.IndexOf("scale", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersAction.Scale;
                }

                if (name.IndexOf("add", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return GameBalanceTimersConfig.TimersAction.Add;
                }

                return GameBalanceTimersConfig.TimersAction.None;
            }
        }

        private sealed class OfferActionParser : SwrveActionParserBase
        {
            public const string OFFER_CLASS_NAME = "test.offer.config";
            /// <summary>
            /// Like the discount pattern, this one is unanchored, so any key containing "offer_"
            /// counts.
            /// </summary>
            private Regex offerPattern = new Regex("offer_(?<action>.*)$");

            public override bool Parse(ABTestData resource)
            {
                if (string.Equals(resource.groupName, OFFER_CLASS_NAME, System.StringComparison.OrdinalIgnoreCase) == false)
                {
                    return false;
                }

                foreach (KeyValuePair<string, string> property in resource.attributes)
                {
                    string name = property.Key;
                    string value = property.Value;

                    Match match = offerPattern.Match(name);
                    if (match.Success == false)
                    {
                        continue;
                    }

                    CollectionActionType actionType = ParseActionType(match.Groups["action"].Value);
                    if (actionType == CollectionActionType.None)
                    {
                        continue;
                    }

                    // Offer values stay as strings such as tags or ids. An empty value still adds
                    // an OfferAction with zero entries.
                    DynamicArray<string> values = SplitValues(value);

                    OfferAction action = new OfferAction()
                    {
                        actionType = actionType,
                        values = values
                    };

                    resource.actions.Add(action);
                }

                return true;
            }

            /// <summary>
            /// Each check is a substring test. None of the five phrases contains another, so the
            /// order of the checks does not change which type is returned.
            /// </summary>
            private CollectionActionType ParseActionType(string name)
            {
                if (name.IndexOf("include_by_tag", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return CollectionActionType.IncludeByTag;
                }
                
                if (name.IndexOf("include_only_by_tag", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return CollectionActionType.IncludeOnlyByTag;
                }

                if (name.IndexOf("exclude_by_tag", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return CollectionActionType.ExcludeByTag;
                }

                if (name.IndexOf("include_by_id", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return CollectionActionType.IncludeById;
                }

                if (name.IndexOf("exclude_by_id", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return CollectionActionType.ExcludeById;
                }

                return CollectionActionType.None;
            }
        }

        /// <summary>
        /// The class names of the four parsers differ, so at most one parser can claim a given
        /// test. Their order only decides how many are tried first.
        /// </summary>
        private DynamicArray<SwrveActionParserBase> actionParsers;

        public SwrveABTestsParser()
        {
            actionParsers = new DynamicArray<SwrveActionParserBase>();
            actionParsers.Add(new OfferActionParser());
            actionParsers.Add(new TimersParser());
            actionParsers.Add(new BalanceSwitchParser());
            actionParsers.Add(new DiscountParser());
        }

        /// <summary>
        /// Returns -1 when there are no resources at all, and otherwise the number of tests
        /// appended to buffer, which may be 0. The buffer is added to, never cleared.
        /// </summary>
        public int Parse(object data, DynamicArray<ABTestData> buffer)
        {
            SwrveResourceManager resourceManager = data as SwrveResourceManager;
            // Any data that is not a SwrveResourceManager is treated as an empty resource set.
            Dictionary<string, SwrveResource> swrveResources = resourceManager != null ? resourceManager.UserResources : new Dictionary<string, SwrveResource>();
            // The call is compiled in only when MOCK_RESOURCES is defined, so normal builds reach
            // the emptiness check with the real resources untouched.
            MockResources(swrveResources);

            if (swrveResources == null || swrveResources.Count <= 0)
            {
                return -1;
            }

            int totalResult = 0;
            foreach (KeyValuePair<string, SwrveResource> item in swrveResources)
            {
                string name = item.Key;
                SwrveResource resource = item.Value;

                Dictionary<string, string> properties = resource.Attributes;

                // A resource is skipped if any of uid, item_class, variation, test or message is
                // missing. The test's name comes from uid, not from the dictionary key.
                string uid = properties.TryGet("uid");
                if (uid == null)
                {
                    continue;
                }

                string groupName = properties.TryGet("item_class");
                if (groupName == null)
                {
                    continue;
                }

                string variation;
                if (properties.TryGetValue("variation", out variation) == false)
                {
                    continue;
                }

                // Only a variation of "a", ignoring case and surrounding spaces, marks the control
                // group. Any other text, such as "B", does not.
                bool inControlGroup = string.Equals(variation.Trim(), "a", System.StringComparison.OrdinalIgnoreCase);

                // "test" and "message" are required but never read.
                string[] keys = { "test", "message" };
                bool contains = true;
                foreach (string key in keys)
                {
                    if (properties.ContainsKey(key) == false)
                    {
                        contains = false;
                        break;
                    }
                }

                if (contains == false)
                {
                    continue;
                }

                // The attributes are copied into a new dictionary, so parsers work on the copy
                // rather than on the resource's own attribute map.
                ABTestData abTest = new ABTestData()
                {
                    name = uid,
                    groupName = groupName,
                    actions = new DynamicArray<ABTestAction>(),
                    attributes = new Dictionary<string, string>(properties),
                    inControlGroup = inControlGroup
                };

                // A missing order_id leaves order at 0. A non-numeric one also ends at 0, because
                // int.TryParse sets its out value to 0 on failure.
                string orderStr;
                int order = 0;
                if (properties.TryGetValue("order_id", out orderStr))
                {
                    if (int.TryParse(orderStr, out order) == false)
                    {
                    }
                }

                bool isFound = false;
                // The loop stops at the first parser that claims the test.
                for (int i = 0; !isFound && i < actionParsers.size; i++)
                {
                    SwrveActionParserBase parser = actionParsers[i];
                    if (parser.Parse(abTest))
                    {
                        isFound = true;
                    }
                }

                // Tests with an unknown item_class are dropped, and so is a balance switch test
                // rejected by ignore_me.
                if (isFound == false)
                {
                    continue;
                }

                // Applying order
                for (int i = 0; i < abTest.actions.size; ++i)
                {
                    // Parsers create actions without an order, so the test's order is stamped on
                    // every action here, after parsing. TimersABTestAction.Union relies on this
                    // value.
                    ABTestAction action = abTest.actions.array[i];
                    action.order = order;
                }

                buffer.Add(abTest);
                totalResult++;
            }

            return totalResult;
        }
        
        /// <summary>
        /// Adds four sample resources: a timers test in variation A scaling crop, tree and craft by
        /// 0.5, two offer tests that include by tag, and a discount test applying 3. Dictionary.Add
        /// throws if any of these keys is already present in the incoming resources.
        /// </summary>
        [Conditional("MOCK_RESOURCES")]
        private static void MockResources(Dictionary<string, SwrveResource> swrveResources)
        {
            swrveResources.Add("test.offer.config", new SwrveResource(new Dictionary<string, string>()
            {
                { "uid", "test.timers.config" },
                { "name", "test timers" },
                { "description", "Test timers" },
                { "item_class", "test.timers.config" },
                { "crop_scale", "0.5" },
                { "tree_scale", "0.5" },
                { "craft_scale", "0.5" },
                { "variation", "A" }, 
                { "test", "A" }, { "message", "A" }
            }));
            
            swrveResources.Add("test.offer.config3", new SwrveResource(new Dictionary<string, string>()
            {
                { "uid", "test.offer.config3" },
                { "name", "TestOfferConfig" },
                { "description", "TestOfferConfig" },
                { "thumbnail", string.Empty },
                { "item_class", "test.offer.config" },
                { "offer_include_by_tag", "STARTER_PACK_199" },
                { "variation", "b" }, 
                { "test", "A" }, { "message", "A" }
            }));

            swrveResources.Add("mega_pack_test2", new SwrveResource(new Dictionary<string, string>()
            {
                { "uid", "mega_pack_test2" },
                { "name", "mega_pack_test2" },
                { "description", string.Empty },
                { "thumbnail", string.Empty },
                { "item_class", "test.offer.config" },
                { "offer_include_by_tag", "BONUSPACK_OFFER" },
                { "test", "mega_bonuspack" },
                { "variation", "B" }, 
                { "message", "B" }
            }));
            
            swrveResources.Add("jade_discount_3", new SwrveResource(new Dictionary<string, string>()
            {
                { "uid", "jade_discount_3" },
                { "name", "jade_discount_3" },
                { "description", string.Empty },
                { "thumbnail", string.Empty },
                { "item_class", "test.discount.config" },
                { "discount_apply", "3" },
                { "test", "discount 3" },
                { "variation", "B" }, 
                { "message", "B" }
            }));
        }
    }
}
