/*
 * Reads one storage level. The level and capacity attributes default to 0, and the price is built
 * from the Item child elements.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class StorageLevelEntityXml : Brineria.Xml.XConverter<StorageLevelEntity>
	{
		protected static StorageLevelEntityXml defaultConverter;
		public GameEntityCountXml rewardItemConverter;

		public static StorageLevelEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new StorageLevelEntityXml()); }
		}

		public StorageLevelEntityXml() : this("Level")
		{
		}

		public XName xLevel = "level";
		public XName xCapacity = "capacity";

		public StorageLevelEntityXml(string name) : base(name)
		{
			// Price items read the attributes item_id, entity and count, with defaultType set to
			// GameEntity.ITEM.
			rewardItemConverter = new GameEntityCountXml("Item")
			{
				xID = "item_id",
				xType = "entity",
				xCount = "count",
				defaultType = GameEntity.ITEM
			};
		}

		public override StorageLevelEntity ToObject(XElement xml)
		{
			var result = new StorageLevelEntity();

			result.level = xml.Attribute(xLevel).AsInt() ?? 0;
			result.capacity = xml.Attribute(xCapacity).AsInt() ?? 0;

			// Every Item child of this level becomes one entry of the price array.
			result.price = rewardItemConverter.ToDynamicArray(xml);

			return result;
		}
	}
}
