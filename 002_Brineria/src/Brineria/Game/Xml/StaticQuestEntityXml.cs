/*
 * Converts quest definitions between XML elements and StaticQuestEntity objects in both
 * directions. Reading takes the scalar attributes first, then turns the shorthand attributes
 * (money, coins, xp, level, ctask, city) into reward and condition entries. After that it appends
 * the child rewards, conditions, tasks and prices parsed by the helper converters set up in the
 * constructor. Writing reverses this: player-actor Money, XP and Coins rewards and Level
 * conditions go back to attributes, and everything else is written as child elements. While
 * reading, each task gets a back-reference to its quest.
 */
#region

using System.Xml;
using System.Xml.Linq;
using Brineria;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using Brineria.Xml;
using UnityEngine;
using XLinq = System.Xml.Linq;

#endregion

namespace Brineria.Game.Xml
{
	public class StaticQuestEntityXml : Brineria.Xml.XConverter<StaticQuestEntity>
	{
		/// <summary>
		/// Backs Default and is created on first access, so every caller of Default shares one
		/// instance and its field settings.
		/// </summary>
		protected static StaticQuestEntityXml defaultConverter;

		/// <summary>
		/// Child converters used by both ToObject and ToXml. They are public, so a caller can
		/// replace them after construction, and each call uses whatever is assigned at that moment.
		/// </summary>
		public XConverter<Brineria.Game.Jobs.ProbableRewardItem> rewardConverter;
		public XConverter<IGameConditionEntity> conditionConverter;
		public XConverter<StaticQuestTaskEntity> taskConverter;
		public XConverter<GameEntityCount> priceItemConverter;

		public static StaticQuestEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new StaticQuestEntityXml()); }
		}

		public StaticQuestEntityXml() : this(XLinq::XName.Get("Quest"))
		{
		}

		/// <summary>
		/// Attribute names read and written by this converter. The public ones can be changed on an
		/// instance before it parses.
		/// </summary>
		public XName xId = XLinq::XName.Get("id");
		XName xName = XLinq::XName.Get("name");
		XName xDescription = XLinq::XName.Get("desc");
		XName xIcon = XLinq::XName.Get("icon");
		XName xOrderId = XLinq::XName.Get("order_id");
		XName xActive = XLinq::XName.Get("active");
		public XName xMoney = XLinq::XName.Get("money");
		public XName xCoins = XLinq::XName.Get("coins");
		public XName xXP = XLinq::XName.Get("xp");
		public XName xSkipPrice = XLinq::XName.Get("coinsprice");
		public XName xTags = XLinq::XName.Get("tags");
		public XName xLevel = XLinq::XName.Get("level");
		public XName xQuest = XLinq::XName.Get("ctask");
		public XName xCity = XLinq::XName.Get("city");
		public XName xHint = XLinq::XName.Get("hint_string");
		public XName xShowPrize = XLinq::XName.Get("show_prize");
		public XName xDayTime = XLinq::XName.Get("day_time");
		public XName xNightTime = XLinq::XName.Get("night_time");

		public StaticQuestEntityXml(XLinq::XName name) : base(name)
		{
			// Reward children are elements named "Reward". The condition and task converters are
			// the shared Default instances, so any change to their settings affects every other
			// user of them.
			rewardConverter = new ProbableRewardItemXml(XLinq::XName.Get("Reward"));
			conditionConverter = GameConditionEntityXml.Default;
			taskConverter = StaticQuestTaskEntityXml.Default;
			// Price children use the attribute names objectid, entity and count.
			priceItemConverter = new GameEntityCountXml("Price")
			{
				xID = XLinq::XName.Get("objectid"),
				xType = XLinq::XName.Get("entity"),
				xCount = XLinq::XName.Get("count")
			};
		}

		public override StaticQuestEntity ToObject(XElement xml)
		{
			// Missing numeric attributes fall back to 0, and a non-numeric value throws from the
			// XAttribute cast. A missing active attribute gives null, and null != 0 is true, so
			// the quest counts as active; only active="0" turns it off. A missing hint becomes an
			// empty string, and ShowPrize is true unless the attribute yields a value.
			var result = new StaticQuestEntity
			{
				ID = (int?) xml.Attribute(xId) ?? 0,
				Name = (string) xml.Attribute(xName),
				Description = (string) xml.Attribute(xDescription),
				IconPath = AssetUri.Parse((string) xml.Attribute(xIcon)),
				OrderID = (int?) xml.Attribute(xOrderId) ?? 0,
				Active = (int?) xml.Attribute(xActive) != 0,
				SkipPrice = (int?) xml.Attribute(xSkipPrice) ?? 0,
				tags = ObjectWithTags.Parse((string) xml.Attribute(xTags), ' '),
				Hint = (string) xml.Attribute(xHint) ?? string.Empty,
				ShowPrize = xml.Attribute(xShowPrize).AsBool() ?? true
			};

			// The entity status is read from the attribute "s".
			result.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
			result.EventTriggers = EventTriggerXml.Default.ToDynamicArray(xml);

			//Auto-rewards
			var moneyAttribute = (int?) xml.Attribute(xMoney);
			// A positive money value becomes a strict player reward, while zero, negative or
			// absent values add nothing (for example, money="0" adds no reward). The money, coins
			// and xp rewards are added before the child Reward elements, so they sit at the front
			// of LazyReward.
			if (moneyAttribute != null && moneyAttribute.Value > 0)
			{
				result.LazyReward.Add
				(
					ProbableRewardItem.Player
					(
						entity: GameEntity.Money,
						count: moneyAttribute.Value,
						strict: true
					)
				);
			}

			var coinsAttribute = (int?) xml.Attribute(xCoins);
			if (coinsAttribute != null && coinsAttribute.Value > 0)
			{
				result.LazyReward.Add
				(
					ProbableRewardItem.Player
					(
						entity: GameEntity.Coins,
						count: coinsAttribute.Value,
						strict: true
					)
				);
			}

			var xpAttribute = (int?) xml.Attribute(xXP);
			if (xpAttribute != null && xpAttribute.Value > 0)
			{
				result.LazyReward.Add
				(
					ProbableRewardItem.Player
					(
						entity: GameEntity.XP,
						count: xpAttribute.Value,
						strict: true
					)
				);
			}

			//Rewards
			foreach (ProbableRewardItem reward in rewardConverter.ToObjects(xml))
			{
				// Child Reward elements are appended after the shorthand rewards.
				result.LazyReward.Add(reward);
			}

			//Auto-conditions
			int? levelValue = (int?) xml.Attribute(xLevel);
			// The level, ctask and city shorthands become conditions placed ahead of the child
			// conditions, and values of 0 or less are ignored.
			if (levelValue != null && levelValue.Value > 0)
			{
				result.LazyConditions.Add(PlayerCondition.Level(levelValue.Value));
			}

			int? questValue = (int?) xml.Attribute(xQuest);
			if (questValue != null && questValue.Value > 0)
			{
				result.LazyConditions.Add(StaticQuestCondition.Complete(questValue.Value));
			}

			int? cityValue = xml.Attribute(xCity).AsInt();
			if (cityValue != null && cityValue.Value > 0)
			{
				result.LazyConditions.Add(PlayerCondition.City(cityValue.Value));
			}

			//Conditions
			foreach (IGameConditionEntity condition in conditionConverter.ToObjects(xml))
			{
				// The condition converter can yield null, and those entries are dropped.
				if (condition == null) continue;
				result.LazyConditions.Add(condition);
			}

			//Tasks
			foreach (StaticQuestTaskEntity task in taskConverter.ToObjects(xml))
			{
				if (task == null) continue;
				// The back-reference is set before the task is stored. Tasks that failed to parse
				// come back null and are skipped.
				task.QuestEntity = result;
				result.LazyStaticQuestTasks.Add(task);
			}

			//Prices
			foreach (GameEntityCount price in priceItemConverter.ToObjects(xml))
			{
				result.LazyPrice.Add(price);
			}

			// Only the first assist child is used.
			result.Assist = QuestAssistXml.Default.ToFirstObject(xml);

			// Both flags default to true, so a quest with neither attribute gets Day | Night.
			// Setting day_time to false leaves only Night.
			result.timeOfDay = TimeOfDay.None;

			if (xml.Attribute(xDayTime).AsBool() ?? true)
			{
				result.timeOfDay |= TimeOfDay.Day;
			}

			if (xml.Attribute(xNightTime).AsBool() ?? true)
			{
				result.timeOfDay |= TimeOfDay.Night;
			}

			return result;
		}

		/// <summary>
		/// Name and Description are omitted when null, and Hint is omitted when null or empty. All
		/// other scalar attributes are always written, including day_time and night_time from the
		/// timeOfDay flags.
		/// </summary>
		public override System.Xml.Linq.XElement ToXml(StaticQuestEntity value)
		{
			var element = new XLinq::XElement
			(
				name: XName,
				content: new System.Object[]
				{
					new XLinq::XAttribute(xId, value.ID),
					value.Name != null ? new XLinq::XAttribute(xName, value.Name) : null,
					value.Description != null ? new XLinq::XAttribute(xDescription, value.Description) : null,
					new XLinq::XAttribute(xIcon, value.IconPath),
					new XLinq::XAttribute(xOrderId, value.OrderID),
					new XLinq::XAttribute(xActive, value.Active ? "1" : "0"),
					new XLinq::XAttribute(xSkipPrice, value.SkipPrice),
					string.IsNullOrEmpty(value.Hint) ? null : new XLinq::XAttribute(xHint, value.Hint),
					new XLinq::XAttribute(xShowPrize, value.ShowPrize),
					new XLinq::XAttribute(xDayTime, (value.timeOfDay & TimeOfDay.Day) != 0),
					new XLinq::XAttribute(xNightTime, (value.timeOfDay & TimeOfDay.Night) != 0)
				}
			);


			// Player-actor Money, XP and Coins rewards are written back as attributes, and every
			// other reward is written as a child element. If a quest holds two rewards of the same
			// kind, the second Add of that attribute name throws InvalidOperationException.
			foreach (ProbableRewardItem item in value.LazyReward)
			{
				if (item.delivery.IsPlayerActor)
				{
					if (item.Reward.entity.Equals(GameEntity.Money))
						element.Add(new XLinq::XAttribute(xMoney, item.Reward.count));
					else if (item.Reward.entity.Equals(GameEntity.XP))
						element.Add(new XLinq::XAttribute(xXP, item.Reward.count));
					else if (item.Reward.entity.Equals(GameEntity.Coins))
						element.Add(new XLinq::XAttribute(xCoins, item.Reward.count));
					else
						element.Add(rewardConverter.ToXml(item));
				}
				else
					element.Add(rewardConverter.ToXml(item));
			}

			foreach (var condition in value.LazyConditions)
			{
				// Only Level player conditions go back to the level attribute. City and
				// quest-completion conditions are handed to conditionConverter, so they come out
				// as child elements rather than the city and ctask shorthands.
				if (condition is PlayerCondition)
				{
					var playerCondition = condition as PlayerCondition;

					if (playerCondition.ConditionType == PlayerConditionType.Level)
					{
						element.Add(new XAttribute(xLevel, playerCondition.Value));
						continue;
					}
				}

				XElement conditionElement = conditionConverter.ToXml(condition);

				// A null result means the condition converter cannot write that condition, so it
				// is left out.
				if (conditionElement != null)
				{
					element.Add(conditionElement);
				}
			}

			// Tasks are read from value.Tasks here, not from LazyStaticQuestTasks, and a null
			// collection writes no tasks.
			if (value.Tasks != null)
			{
				foreach (StaticQuestTaskEntity task in value.Tasks)
				{
					XElement taskElement = taskConverter.ToXml(task);
					if (taskElement != null) element.Add(taskElement);
				}
			}

			foreach (GameEntityCount price in value.LazyPrice)
			{
				element.Add(priceItemConverter.ToXml(price));
			}

			// The tags attribute is always present and becomes an empty string when there are no
			// tags.
			element.Add(new XAttribute(xTags, TagUtility.Try(value.tags).ToCSV(' ') ?? string.Empty));
			element.Add(QuestAssistXml.Default.ToXml(value.Assist));

			return element;
		}
	}
}
