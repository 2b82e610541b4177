/*
 * Reads a profession level's item entry from one XML element into a ProfLevelItems record: an id,
 * a level, a priced game entity and a space-separated tag list. The entity and its count come from
 * attributes of the same element, parsed by a GameEntityCountXml whose attribute names the
 * constructor sets.
 */
using System.Xml.Linq;
using System.Xml;
using System;
using Brineria.Xml;
using Brineria.Game.Analytics;

namespace Brineria.Game.Xml.Elements
{
	public class ProfLevelItemsXml : XConverter<ProfLevelItems>
	{
		private GameEntityCountXml priceItemConverter;

		public ProfLevelItemsXml() : this("ProfLevelItems") {}

		public ProfLevelItemsXml(XName name) : base(name)
		{
			priceItemConverter       = new GameEntityCountXml("Price_item");
			priceItemConverter.xID   = "objectid";
		    priceItemConverter.xType = "entity";
			priceItemConverter.xCount = "count";
		}

		public     XName       xId     = "id";
		public     XName       xLevel  = "level_id";
		public     XName       xTags   = "tags";


		public override ProfLevelItems ToObject(XElement xml)
		{
			// id and level_id are required; the explicit int casts throw when either one is
			// missing or is not an integer.
			var i = new ProfLevelItems(){
				id         = (int)xml.Attribute(xId),
				level      = (int)xml.Attribute(xLevel),
				item       = priceItemConverter.ToObject(xml)
			};
			i.tags = ObjectWithTags.Parse((string)xml.Attribute(xTags),' ');
			return i;
		}

		public override XElement ToXml(ProfLevelItems value)
		{
			return null;
		}
	}

	public class ProfLevelItems
	{
		public int id;
		public int level;
		public GameEntityCount item;

		public ObjectWithTags tags;
	}
}
