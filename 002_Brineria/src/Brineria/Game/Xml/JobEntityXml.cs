/*
 * Converts job entities between XML and objects, one root element per job with its scalar fields
 * stored as attributes. ToObject reads those attributes and hands conditions, generators, reward
 * items and price items to the converter fields the constructor sets up. It also adds reward and
 * price entries from the compact dollars, coins and exp attributes on the Reward and Price
 * children. ToXml writes the reverse, folding player money, coins and XP back into those compact
 * attributes. Default holds one shared instance, built on first access with the default
 * sub-converters.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using Cytera.Manimal.Json;
using System.Xml.Linq;
using Brineria.Game.Jobs;
using Brineria.Xml;
using Brineria.ResourceSystem;
using System.Xml;

namespace Brineria.Game.Xml
{
    /// <summary>
    /// Class to conver xml to JobEntity and vice versa
    /// </summary>
    public class JobEntityXml : XConverter<JobEntity>
    {
        /// <summary>
        /// Attribute and element names are public fields, so a single instance can be pointed at
        /// different names before it is used to read or write.
        /// </summary>
        public XName ID = "id";
        public XName WorldBased = "world_based";
        public XName Caption = "caption";
        public XName Description = "desc";
        public XName Icon = "icon";
        public XName ProfIcon = "prof_icon";
        public XName InteractionID = "interaction_id";
        public XName Duration = "duration";
        public XName Tags = "tags";
        public XName MaxCount = "max_count";
        public XName CoinSkipPrice = "coins_skip_price";
        public XName ProfessionalID = "prof_id";

        /// <summary>
        /// Reward child element and its compact attributes; in ToObject each positive value becomes
        /// a player reward entry.
        /// </summary>
        public XName RewardElementName = "Reward";
        public XName RewardCoins = "coins";
        public XName RewardMoney = "dollars";
        public XName RewardExp = "exp";

        /// <summary>
        /// Price child element and its compact attributes; they share names with the reward
        /// attributes but are read from a different element.
        /// </summary>
        public XName xPriceName = "Price";
        public XName xPriceMoney = "dollars";
        public XName xPriceCoins = "coins";

        public XName AllowedBuildings = "allowed_buildings";
        public XName Cities = "city";
        public XName AllowedBuildingTypes = "allowed_building_types";
        public XName Decors = "decors";
        public XName xDayTime = "day_time";
        public XName xNightTime = "night_time";
        /// <summary>
        /// Sub-converters for conditions, reward items, generator descriptions and price items. The
        /// constructor fills them, and ToObject and ToXml call them for the nested parts of a job.
        /// </summary>
        public XConverter<IGameConditionEntity> conditionXConverter;
        public ProbableRewardItemXml probableRewardItem;
        public XConverter<JobGeneratorDescription> jobGeneratorXml;
        public GameEntityCountXml priceItemConverter;

        protected static JobEntityXml jobEntityXml;

        #region -- Construct --

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name of the root element</param>
        public JobEntityXml(XName name) : base(name)
        {
            conditionXConverter = GameConditionEntityXml.Default;
            probableRewardItem = ProbableRewardItemXml.Default;

            // Price items get their own converter instance, configured so that each one is read
            // from an Item element using the objectid, entity and count attributes.
            priceItemConverter = new GameEntityCountXml("Item") { xID = "objectid", xType = "entity", xCount = "count" };
            jobGeneratorXml = JobGeneratorDescriptionXml.Default;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public JobEntityXml() : this("Job") { }

        #endregion

        public static JobEntityXml Default
        {
            // Built on first access and reused afterwards, so a change to its public name or
            // converter fields affects every caller of Default.
            get { return jobEntityXml ?? (jobEntityXml = new JobEntityXml()); }
        }

        #region -- func --

        /// <summary>
        /// Convert XML to Job entity
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public override JobEntity ToObject(XElement xml)
        {
            // Numeric attributes cast to int? fall back to 0 when absent, while a present value
            // that is not an integer throws; string attributes come back null when missing. The
            // condition list is built by passing the whole job element to conditionXConverter.
            JobEntity j = new JobEntity
            {
                ID = ((int?)xml.Attribute(ID) ?? default(int)),
                professionalID = ((int?)xml.Attribute(ProfessionalID) ?? default(int)),

                caption = (string)xml.Attribute(Caption),
                descriptions = (string)xml.Attribute(Description),
                iconPath = AssetUri.Parse((string)xml.Attribute(Icon)),
                profIcon = AssetUri.Parse((string)xml.Attribute(ProfIcon)),
                interactionID = ((int?)xml.Attribute(InteractionID) ?? default(int)),
                duration = ((int?)xml.Attribute(Duration) ?? default(int)),
                maxCount = ((int?)xml.Attribute(MaxCount) ?? default(int)),
                coinsSkipPrice = ((int?)xml.Attribute(CoinSkipPrice) ?? default(int)),
                difficulty = (JobEntityDifficulty)(xml.Attribute("difficulty").AsInt() ?? default(int)),

                conditionEntities = conditionXConverter.ToObjectList<IGameConditionEntity>(xml)
            };

            // A positive profession id appends a profession requirement after the parsed
            // conditions, so prof_id="4" adds StaffCondition.HasProf(4); 0 or a negative id adds
            // nothing.
            if (j.professionalID > 0)
            {
                j.conditionEntities.Add(StaffCondition.HasProf(j.professionalID));
            }

            // spawn_territory, like difficulty above, is read as an integer and cast to its enum,
            // with 0 when missing; the cast does not check that the number is a defined member.
            j.spawnTerritory = (WorldBasedSpawnPlace) (xml.Attribute("spawn_territory").AsInt() ?? default(int));
            // Comma-separated id lists: a missing attribute becomes an empty string, and each
            // piece is handed to int.TryParse, so decors="3,7" yields 3 and 7.
            j.decors = ((string)xml.Attribute(Decors) ?? String.Empty).Split(',', (string s, out int i) => int.TryParse(s, out i));
            j.allowedBuildings = ((string)xml.Attribute(AllowedBuildings) ?? String.Empty).Split(',', (string s, out int i) => int.TryParse(s, out i));
            j.cities = ((string)xml.Attribute(Cities) ?? String.Empty).Split(',', (string s, out int i) => int.TryParse(s, out i));
            j.generatorDescriptions = jobGeneratorXml.ToObjectList<JobGeneratorDescription>(xml);
            // Building types use the same comma split, but with TryConvert, which turns each
            // number into a BuildingClass.
            j.allowedBuildingTypes = ((string)xml.Attribute(AllowedBuildingTypes) ?? String.Empty).Split<BuildingClass>(',', TryConvert);
            // Tags are separated by spaces rather than commas; ToXml joins them with spaces to
            // match.
            j.tags += (IList<string>)XmlFormat.Split((string)xml.Attribute(Tags) ?? String.Empty, ' ');


            j.EntityStatus = xml.ToEntityStatus("s");

            XElement reward = xml.Element(RewardElementName);
            if (reward != null)
            {
                // The list is created only when the entity holds none, so the entries appended
                // below are added to whatever it already contains.
                if (j.reward == null)
                    j.reward = new List<ProbableRewardItem>();

                int dreward = ((int?)reward.Attribute(RewardMoney) ?? default(int));
                int cbreward = ((int?)reward.Attribute(RewardCoins) ?? default(int));
                int xpReward = ((int?)reward.Attribute(RewardExp) ?? default(int));

                // Only positive amounts become entries: for dollars="100" coins="0" exp="5" the
                // list gains Money 100 and XP 5, both as player rewards, and nothing for coins.
                if(dreward > 0)
                    j.reward.Add(ProbableRewardItem.Player(GameEntity.Money, dreward, true));
                if(cbreward > 0)
                    j.reward.Add(ProbableRewardItem.Player(GameEntity.Coins, cbreward, true));
                if (xpReward > 0)
                    j.reward.Add(ProbableRewardItem.Player(GameEntity.XP, xpReward, true));

                // Child reward items are appended after the compact-attribute entries, so those
                // entries come first in the list.
                probableRewardItem.ToObjects(reward, j.reward);
            }

            // These three are read from fixed attribute names rather than from the name fields,
            // and they default to 0 when absent.
            j.moneyRewardProbability = xml.Attribute("reward_dollars_probability").AsFloat() ?? default(float);
            j.rewardExpMax = xml.Attribute("reward_exp_max").AsInt() ?? default(int);
            j.rewardDollarsMax = xml.Attribute("reward_dollars_max").AsInt() ?? default(int);


            XElement priceElement = xml.Element(xPriceName);

            // As with Reward, a missing Price element leaves price exactly as the entity already
            // had it.
            if (priceElement != null)
            {
                if (j.price == null)
                    j.price = new List<GameEntityCount>();

                // Here the child items are read first and the dollars and coins entries are
                // appended after them, the opposite order from the reward list.
                priceItemConverter.ToObjects(priceElement, j.price);

                int money = ((int?)priceElement.Attribute(xPriceMoney) ?? default(int));
                if (money > 0)
                {
                    j.price.Add(new GameEntityCount(GameEntity.Money, money));
                }

                int coins = ((int?)priceElement.Attribute(xPriceCoins) ?? default(int));
                if (coins > 0)
                {
                    j.price.Add(new GameEntityCount(GameEntity.Coins, coins));
                }
            }

            // Both flags default to true, so a job with neither attribute gets Day and Night;
            // day_time="0" leaves only Night, and setting both to 0 leaves None.
            j.timeOfDay = TimeOfDay.None;
            var isDayTime = (bool?) xml.Attribute(xDayTime) ?? true;
            if(isDayTime)
                j.timeOfDay |= TimeOfDay.Day;
            
            var isNightTime = (bool?) xml.Attribute(xNightTime) ?? true;
            if (isNightTime)
                j.timeOfDay |= TimeOfDay.Night;

            return j;
        }

        /// <summary>
        /// Convert Job Entity to Xml
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override XElement ToXml(JobEntity value)
        {
            // Most scalar attributes are written only when they hold a nonzero or positive value,
            // so a skipped field reads back through ToObject as its default of 0.
            var element = new XElement(XName);

            //serialize stuff
            if (value.professionalID != 0)
                element.Add(new XAttribute(ProfessionalID, value.professionalID));
            
            // The world_based flag is written only when true, and then as 1.
            if(value.WorldBased)
                element.Add(new XAttribute(WorldBased, value.WorldBased ? 1 : 0));

            if (!BRARIMEX.TextUtils.IsNullOrEmpty(value.caption))
                element.Add(new XAttribute(Caption, value.caption));

            if (!BRARIMEX.TextUtils.IsNullOrEmpty(value.descriptions))
                element.Add(new XAttribute(Description, value.descriptions));

            if(!value.iconPath.IsEmpty)
                element.Add(new XAttribute(Icon, value.iconPath.AsText()));

            if (!value.profIcon.IsEmpty)
                element.Add(new XAttribute(ProfIcon, value.profIcon.AsText()));

            if (value.interactionID != 0)
                element.Add(new XAttribute(InteractionID, value.interactionID));

            if (value.duration > 0)
                element.Add(new XAttribute(Duration, value.duration));

            if (value.maxCount > 0)
                element.Add(new XAttribute(MaxCount, value.maxCount));

            if (value.coinsSkipPrice > 0)
                element.Add(new XAttribute(CoinSkipPrice, value.coinsSkipPrice));

            // Tags are joined with spaces to match the space split in ToObject.
            if (value.tags != null && value.tags.Count > 0)
                element.Add(new XAttribute(Tags, value.tags.Try().ToCSV(' ') ?? String.Empty));

            // ID is written only when positive; an ID of 0 or below is left out and reads back as
            // 0.
            if (value.ID > 0)
                element.Add(new XAttribute(ID, value.ID));

            // Conditions are written from conditionEntities as they stand, including any
            // profession condition that ToObject appended.
            conditionXConverter.SerializeTo(element, value.conditionEntities);

            // Each id list is joined with commas, the separator ToObject splits on; a null list
            // writes no attribute, but an empty one still writes the attribute.
            if (value.decors != null)
            {
                var joiner = new XmlFormat.Joiner(",");
                foreach (int lIDs in value.decors)
                    joiner.Write(lIDs.ToString());

                element.Add(new XAttribute(Decors, joiner.Flush()));
            }

            if (value.allowedBuildings != null)
            {
                var joiner = new XmlFormat.Joiner(",");
                foreach (int lIDs in value.allowedBuildings)
                    joiner.Write(lIDs.ToString());

                element.Add(new XAttribute(AllowedBuildings, joiner.Flush()));
            }

            if (value.cities != null)
            {
                var joiner = new XmlFormat.Joiner(",");
                foreach (int lIDs in value.cities)
                    joiner.Write(lIDs.ToString());

                element.Add(new XAttribute(Cities, joiner.Flush()));
            }

            if (value.generatorDescriptions != null)
            {
                jobGeneratorXml.SerializeTo(element, value.generatorDescriptions);
            }

            if (value.allowedBuildingTypes != null)
            {
                var joiner = new XmlFormat.Joiner(",");
                // Building types are written as integers, matching what ToObject parses.
                foreach (BuildingClass bClass in value.allowedBuildingTypes)
                    joiner.Write(((int)bClass).ToString());

                element.Add(new XAttribute(AllowedBuildingTypes, joiner.Flush()));
            }

            // value.reward must be non-null, since it is iterated directly; the Reward element is
            // added even when the list is empty.
            var reward = new XElement(RewardElementName);
            foreach (ProbableRewardItem item in value.reward)
            {
                GameEntityCount GameEntityCount = item.Reward;
                GameEntity entity = GameEntityCount.entity;

                // Dollars, coins and exp delivered to the player go back into the compact
                // attributes; a repeated one, any other player reward, and every reward to other
                // actors, is written as a full item.
                if (item.delivery.IsPlayerActor)
                {
                    // Each compact attribute is used at most once, because XElement.Add throws on
                    // a duplicate attribute name. With two player Money rewards of 100 and 50, the
                    // first becomes dollars="100" and the second a full item.
                    if (entity.Equals(GameEntity.Money) && reward.Attribute(RewardMoney) == null)
                        reward.Add(new XAttribute(RewardMoney, GameEntityCount.count));
                    else if (entity.Equals(GameEntity.Coins) && reward.Attribute(RewardCoins) == null)
                        reward.Add(new XAttribute(RewardCoins, GameEntityCount.count));
                    else if (entity.Equals(GameEntity.XP) && reward.Attribute(RewardExp) == null)
                        reward.Add(new XAttribute(RewardExp, GameEntityCount.count));
                    else
                        reward.Add(probableRewardItem.ToXml(item));
                }
                else
                {
                    reward.Add(probableRewardItem.ToXml(item));
                }
            }

            element.Add(reward);

            // Price entries for Money and Coins become the dollars and coins attributes and the
            // rest become items; value.price must be non-null, since it is iterated directly.
            var priceElement = new XElement(xPriceName);
            foreach (var price in value.price)
            {
                var entity = price.entity;

                if (entity.Equals(GameEntity.Money))
                    priceElement.Add(new XAttribute(xPriceMoney, price.count));
                else if (entity.Equals(GameEntity.Coins))
                    priceElement.Add(new XAttribute(xPriceCoins, price.count));
                else
                    priceElement.Add(priceItemConverter.ToXml(price));
            }

            // Day and night availability are always written as 1 or 0, which the bool? casts in
            // ToObject read back.
            element.Add(new XAttribute(xDayTime, value.CanExistByDayTime(TimeOfDay.Day) ? 1 : 0));
            element.Add(new XAttribute(xNightTime, value.CanExistByDayTime(TimeOfDay.Night) ? 1 : 0));
            // The Price element is added last, even when it has no content.
            element.Add(priceElement);
            return element;
        }

        /// <summary>
        /// Try turning a string into a building class
        /// </summary>
        /// <param name="input">Input</param>
        /// <param name="output">Output</param>
        /// <returns>true if the operations was successful</returns>
        private bool TryConvert(string input, out BuildingClass output)
        {
            // Living is the output when parsing fails, though the false return tells callers to
            // ignore it.
            output = BuildingClass.Living;

            int test;

            // Any parsed integer is cast without a range check, so "99" gives (BuildingClass)99.
            if (int.TryParse(input, out test))
            {
                output = (BuildingClass)test;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
