/*
 * Builds a city map from XML. CityMapEntityXml reads the city's attributes, its condition and
 * price lists, and its camera position and bounds. It then reads the areas child, which
 * TerritoryEntityXml turns into territories keyed by entityID. TerritoryEntityXml turns level,
 * quest and required-land attributes into unlock conditions, and turns req children plus money and
 * coin costs into a price list. CameraBoundsXml reads a Unity Bounds from six float attributes.
 * Every ToXml throws NotSupportedException, and each Default instance is built on first access and
 * then reused.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Brineria.ResourceSystem;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Xml
{
	public class CityMapEntityXml : XConverter<CityMapEntity>
	{
		protected static CityMapEntityXml defaultConverter;
		public XConverter<IGameConditionEntity> conditionXConverter;
		public XConverter<GameEntityCount> priceItemConverter;
		public XConverter<TerritoryEntity> territoryEntityConverter;

		public CityMapEntityXml()
			: this("city")
		{
		}

		public XName xId = "id";
		public XName xName = "name";
		public XName xNameKey = "string_id";
		public XName xIntro = "intro";
		public XName xTags = "tags";
		public XName AreasName = "areas";
		public XName xConditionsName = "Conditions";
		public XName xPriceItems = "Price_items";
		public XName xView = "view";

		private TransformEntityXml cameraPositionConverter;

		public CityMapEntityXml(XName name)
			: base(name)
		{
			// Territories and conditions use the shared Default converters. Price items are
			// Price_item children, with the id in objectid, the type in entity and the count in
			// count.
			territoryEntityConverter = TerritoryEntityXml.Default;
			conditionXConverter = GameConditionEntityXml.Default;
			priceItemConverter = new GameEntityCountXml("Price_item") {xID = "objectid", xType = "entity", xCount = "count"};
			cameraPositionConverter = new TransformEntityXml();
		}

		public static CityMapEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new CityMapEntityXml()); }
		}

		public override CityMapEntity ToObject(XElement xml)
		{
			var cityMap = new CityMapEntity();
			// The (int?) cast yields null for a missing attribute, so the ID becomes 0, but it
			// throws FormatException when the text is not an integer.
			cityMap.ID = (int?) xml.Attribute(xId) ?? 0;
			cityMap.SceneName = (string)xml.Attribute(xName) ?? string.Empty;
			cityMap.Name = (string)xml.Attribute(xNameKey) ?? string.Empty;
			cityMap.intro = (string)xml.Attribute(xIntro) ?? string.Empty;
			cityMap.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
			// Tags come from one attribute whose entries are split on spaces.
			cityMap.tags = ObjectWithTags.Parse((string)xml.Attribute(xTags) ?? string.Empty, ' ');
			cityMap.conditions = conditionXConverter.ToDynamicArray(xml.Element(xConditionsName));
			cityMap.price = priceItemConverter.ToDynamicArray(xml.Element(xPriceItems));

			// The camera position is read from the city element itself, not from a child.
			cityMap.cameraPosition = cameraPositionConverter.ToObject(xml);
			// CameraBoundsXml dereferences the element, so a city without a CameraBounds child
			// gets empty bounds instead.
			var cameraBoundsXml = xml.Element("CameraBounds");
			cityMap.cameraBounds = cameraBoundsXml != null ? CameraBoundsXml.Default.ToObject(cameraBoundsXml) : new Bounds();

			var territoriesXml = xml.Element(AreasName);
			if(territoriesXml != null)
			{
				// Each area child becomes a territory stored under its entityID. A city with no
				// areas child keeps Territories as the new CityMapEntity holds it.
				foreach (TerritoryEntity territory in territoryEntityConverter.ToObjects(territoriesXml))
				{
					cityMap.Territories.Add(territory.entityID, territory);
				}
			}

			cityMap.view = (string)xml.Attribute(xView) ?? string.Empty;

			return cityMap;
		}

		public override XElement ToXml(CityMapEntity value)
		{
			throw new NotSupportedException();
		}
	}

	public class CameraBoundsXml : XConverter<Bounds>
	{
		protected static CameraBoundsXml defaultConverter;

		public CameraBoundsXml()
			: this("Bounds")
		{
		}

		public XName centerX = "center_x";
		public XName centerY = "center_y";
		public XName centerZ = "center_z";
		public XName extentsX = "extents_x";
		public XName extentsY = "extents_y";
		public XName extentsZ = "extents_z";

		public CameraBoundsXml(string name)
			: base(name)
		{
		}

		public static CameraBoundsXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new CameraBoundsXml()); }
		}

		public override Bounds ToObject(XElement xml)
		{
			Bounds bounds;
			bounds = new Bounds();
			// Missing attributes become 0. Unity Bounds spans center ± extents, so center_x 10
			// with extents_x 5 covers x from 5 to 15.
			bounds.center = new Vector3
			{
				x = xml.Attribute(centerX).AsFloat() ?? 0f,
				y = xml.Attribute(centerY).AsFloat() ?? 0f,
				z = xml.Attribute(centerZ).AsFloat() ?? 0f
			};
			bounds.extents = new Vector3
			{
				x = xml.Attribute(extentsX).AsFloat() ?? 0f,
				y = xml.Attribute(extentsY).AsFloat() ?? 0f,
				z = xml.Attribute(extentsZ).AsFloat() ?? 0f
			};
			return bounds;
		}

		public override XElement ToXml(Bounds value)
		{
			throw new NotSupportedException();
		}
	}

	public class TerritoryEntityXml : XConverter<TerritoryEntity>
	{
		protected static TerritoryEntityXml defaultConverter;

		public TerritoryEntityXml()
			: this("area")
		{
		}

		public TerritoryEntityXml(XName name)
			: base(name)
		{
		}

		public XName xId = "id";
		public XName xLevel = "level";
		public XName xQuestID = "task";
		public XName xMoneyPrice = "cost";
		public XName xCoinsPrice = "coins_cost";
		public XName xParentTerritories = "req_lands";
		public XName RequirementName = "req";
		public XName xRequirementID = "item_id";
		public XName xRequirementCount = "count";

		public static TerritoryEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new TerritoryEntityXml()); }
		}

		public override TerritoryEntity ToObject(XElement xml)
		{
			var parentTerritories = DynamicArray<int>.Lazy.Get();
			// A missing id, level, task, cost or coins_cost attribute becomes 0 through the (int?)
			// cast.
			var territory = new TerritoryEntity((int?) xml.Attribute(xId) ?? 0)
			{
				level = (int?) xml.Attribute(xLevel) ?? 0,
				questID = (int?) xml.Attribute(xQuestID) ?? 0,
				moneyPrice = (int?) xml.Attribute(xMoneyPrice) ?? 0,
				coinsPrice = (int?) xml.Attribute(xCoinsPrice) ?? 0
			};

			territory.conditions = new DynamicArray<IGameConditionEntity>();

			// Conditions are added only for positive values, in this order: player level, quest
			// completion, then one TerritoryOpen per required land.
			if (territory.level > 0)
			{
				territory.conditions.Add(new PlayerCondition(PlayerConditionType.Level, territory.level));
			}
			if (territory.questID > 0)
			{
				territory.conditions.Add(new StaticQuestCondition(QuestConditionType.Complete, territory.questID));
			}

			// req_lands is comma-separated, so "3,7" adds TerritoryOpen conditions for territories
			// 3 and 7. Ids of 0 or below are skipped.
			XmlFormat.Split<int>((string)xml.Attribute(xParentTerritories), ',', int.TryParse, parentTerritories);
			for (int i = 0; i < parentTerritories.size; i++)
			{
				int parentTerritoryId = parentTerritories.array[i];
				if (parentTerritoryId > 0)
				{
					territory.conditions.Add(CityCondition.TerritoryOpen(parentTerritoryId));
				}
			}

			// Each req child adds an item cost, and entries without a positive item_id are
			// skipped. count defaults to 1, so item_id 40 with no count costs one of item 40.
			IEnumerable<XElement> reqElement = xml.Elements(RequirementName);
			foreach (XElement xmlReq in reqElement)
			{
				if (xmlReq == null) continue;
				
				var itemID = xmlReq.Attribute(xRequirementID).AsInt();
				if (!itemID.HasValue || itemID.Value <= 0) continue;

				int count = (int?) xmlReq.Attribute(xRequirementCount) ?? 1;
				GameEntity gameEntity = GameEntity.Item(itemID.Value);
				territory.price.Add(new GameEntityCount(gameEntity, count));
			}

			// Money and coin costs are appended after the item requirements, and only when
			// positive.
			if (territory.moneyPrice > 0) territory.price.Add(new GameEntityCount(GameEntity.Money, territory.moneyPrice));
			if (territory.coinsPrice > 0) territory.price.Add(new GameEntityCount(GameEntity.Coins, territory.coinsPrice));

			return territory;
		}

		public override XElement ToXml(TerritoryEntity value)
		{
			throw new NotSupportedException();
		}
	}
}
