using System;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;
using System.Xml.Linq;
using System.Collections.Generic;

using Brineria.ResourceSystem;
using Brineria.Game.Entity;
using Brineria.Game.Xml.Elements;

namespace Brineria.Game.Xml
{
    public class ItemXml : XConverter<ItemEntity>
    {
        #region Constants

        /// <summary>The &apos;id&apos; attribute in the element.</summary>
        public const string ID = "id";

        /// <summary>The &apos;type&apos; attribute in the element.</summary>
        public const string Type = "type";

        /// <summary>The &quot;name&quot; attribute in the element.</summary>
        public const string ValueName = "name";

        /// <summary>The &quot;icon&quot; attribute in the element.</summary>
        public const string Icon = "icon";

        /// <summary>The &quot;cb_cost&quot; attribute in the element.</summary>
        public const string CoinsPrice = "cb_cost";

        /// <summary>The &apos;min_level&apos; attribute in the element.</summary>
        public const string MinLevel = "min_level";

        /// <summary>The &apos;tier&apos; attribute in the element.</summary>
        public const string Tier = "tier";

        /// <summary>The &quot;capacity&quot; attribute in the element.</summary>
        public const string Capacity = "capacity";

        /// <summary>The &quot;professional_level&quot; attribute in the element.</summary>
        public const string ProfLevels = "professional_level";

        /// <summary>The &quot;tags&quot; attribute in the element.</summary>
        public const string Tags = "tags";

        /// <summary>The &quot;spawns_in_cities&quot; attribute in the element.</summary>
        public const string SpawnInCity = "spawns_in_cities";

        /// <summary>The &quot;introduction_task_id&quot; attribute in the element.</summary>
        public const string IntroducingQuestID = "introduction_task_id";

        /// <summary>The tag delimiter.</summary>
        public const char TagDelimiter = ' ';

        #endregion
        #region Public Static Variables

        /// <summary>The &quot;config_type&quot; attribute in the element.</summary>
        public XName xConfigID = "config_type";

        /// <summary>The &quot;override_trade&quot; attribute in the element.</summary>
        public XName xOverrideTrade = "override_trade";

        /// <summary>The &quot;override_count&quot; attribute in the element.</summary>
        public XName xOverrideCount = "override_count";

        /// <summary>The &apos;bazzar_tab_id&apos; attribute in the element.</summary>
        public XName xBazaarId = "bazzar_tab_id";

        /// <summary>The &apos;produce_job_id&apos; job ID that produce this item.</summary>
        public XName xProduceJobID = "produce_job_id";

        /// <summary>The &apos;village_trade_gen_char&apos; flag that describe if the item can be generated into the village merchant shop.</summary>
        public XName xProfGenVillageTrade = "village_trade_gen_char";

        # endregion

        #region Converters

        /// <summary>The &apos;Condition&apos; element converter.</summary>
        public GameConditionEntityXml conditionXConverter;

        /// <summary>The &quot;Price_item&quot; element converter.</summary>
        public GameEntityCountXml priceItemConverter;

        /// <summary>The &quot;Professional_level&quot; element converter.</summary>
        public ProfLevelXml profLevelXConverter;

        /// <summary>The &quot;professional_level_item&quot; element converter.</summary>
        public ProfLevelItemsXml profLevelItemsXConverter;

        #endregion

        #region Protected Static Variables

        /// <summary>The shared instance.</summary>
        protected static ItemXml defaultConverter;

        #endregion
        #region Public Static Properties

        /// <summary>Gets the default converter.</summary>
        /// <value>A valid converter instance.</value>
        public static ItemXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new ItemXml());
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemXml"/> class.</summary>
        public ItemXml() : this("MC_CollItem")
        {
        }

        #endregion

        #region Protected Constructors

        /// <summary>Initializes a new instance of the <see cref="ItemXml"/> class.</summary>
        /// <param name="name">The name of the root element.</param>
        public ItemXml(string name) : base(name)
        {
            conditionXConverter = new GameConditionEntityXml("Condition")
            {
                xEntity = "entity",
                xEntityId = "objectid",
                xValue = "value"
            };
            priceItemConverter = new GameEntityCountXml("Price_item")
            {
                xID = "objectid",
                xType = "entity",
                xCount = "count"
            };
            profLevelXConverter = new ProfLevelXml("Professional_level");
            profLevelItemsXConverter = new ProfLevelItemsXml("professional_level_item"); 
        }

        #endregion

        #region Methods
        /// <summary>Converts the specified element into the corresponding entity.</summary>
        /// <param name="xml">The element.</param>
        /// <returns>A valid entity parsed from the specified element.</returns>
        public override ItemEntity ToObject(XElement xml)
        {
            // A missing id gives -1, which differs from the 0 used by the other converters.
            int id = (int?)xml.Attribute(ID) ?? - 1;
            ItemEntity entity = new ItemEntity(id)
            {
                // Item Props
                Type = (ItemType)((int?)xml.Attribute(Type) ?? 0),
                Name = (string)xml.Attribute(ValueName),
                IconPath = AssetUri.Parse((string)xml.Attribute(Icon)),
                CoinsPrice = (int?)xml.Attribute(CoinsPrice) ?? -1,
                MinLevel = (int?)xml.Attribute(MinLevel) ?? 0,
                IntroducingQuestID = (int?)xml.Attribute(IntroducingQuestID) ?? 0,
                Tier = xml.Attribute(Tier).AsInt() ?? 0,
                DefaultConfigID = xml.Attribute(xConfigID).AsInt() ?? 0, 
                SaleConfig = SaleEntityXml.Default.ToObject(xml),
                OverrideTradeConfig = (bool?)xml.Attribute(xOverrideTrade) ?? false,
                OverrideSaleCountConfig = (bool?)xml.Attribute(xOverrideCount) ?? false,
                BazaarTabId = xml.Attribute(xBazaarId).AsInt() ?? 0,
                cityIDs = XmlFormat.Split<int>((string)xml.Attribute(SpawnInCity), ',', int.TryParse),
                produceJobID = xml.Attribute(xProduceJobID).AsInt() ?? 0,
                genVillageTrade = xml.Attribute(xProfGenVillageTrade).AsBool() ?? false
            };
			entity.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
            {
				// A config id below 1 is forced to 1, so every item points at a real default
				// config.
				if(entity.DefaultConfigID < 1) {
					entity.DefaultConfigID = 1;
				}
                // The override config is parsed from the same element, and only when one of the
                // override flags is set.
                if (entity.OverrideTradeConfig || entity.OverrideSaleCountConfig)
                {
                    entity.OverrideConfig = ItemConfigEntityXml.Default.ToObject(xml);
                }
                entity.conditions = conditionXConverter.ToDynamicArray(xml);
                // A positive min_level is added as a player level condition, creating the array if
                // there were no Condition children.
                if (entity.MinLevel > 0)
                {
                    if (null == entity.conditions)
                    {
                        entity.conditions = new DynamicArray<IGameConditionEntity>();
                    }
                    entity.conditions.Add(PlayerCondition.Level(entity.MinLevel));
                }
                entity.bazaarPrice = priceItemConverter.ToDynamicArray(xml);
            }
            
            // Init Professional levels
            DynamicArray<ProfLevelEntity> profLevels = profLevelXConverter.ToDynamicArray(xml);
            // Rewards are matched to levels by level number; the loop is quadratic, but both lists
            // are small.
            DynamicArray<ProfLevelItems> profLevelItems = profLevelItemsXConverter.ToDynamicArray(xml);
            // When no Professional_level children exist, ProfessionalLevels keeps its default
            // value.
            if (profLevels != null)
            {
                entity.ProfessionalLevels = new Levels();
                for (int profIter = 0; profIter < profLevels.size; profIter++)
                {
                    ProfLevelEntity profLevel = profLevels.array[profIter];
                    // Rewards are always replaced, so each level ends up with only the items whose
                    // level matches it.
                    profLevel.rewards = new DynamicArray<GameEntityTransfer>();
                    if (profLevelItems != null)
                    {
                        for (int rewardIter = 0; rewardIter < profLevelItems.size; rewardIter++)
                        {
                            ProfLevelItems singleProfLevelItemConfig = profLevelItems.array[rewardIter];
                            if (singleProfLevelItemConfig == null) continue;
                            if (singleProfLevelItemConfig.level == profLevel.level)
                            {
                                profLevel.rewards.Add(GameEntityTransfer.Player(singleProfLevelItemConfig.item));
                            }
                        }
                    }
                    // A duplicate level number overwrites the earlier one.
                    entity.ProfessionalLevels.SetLevelXP(profLevel.level, profLevel);
                }
            }

            // Tag Props
            char[] separator = new char[] { TagDelimiter };
            // A missing tags attribute gives no tags; repeated spaces give empty tags.
            string[] tags = ((string)xml.Attribute(Tags) ?? string.Empty).Split(separator);

            entity.Tags.AddRange(tags);

            return entity;
        }
        #endregion
    }
}
