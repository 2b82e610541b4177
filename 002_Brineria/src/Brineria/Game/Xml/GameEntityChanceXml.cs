/*
 * Reads a GameEntityChance from one element. A nested GameEntityXml reads the entity from that
 * element's attributes, and chance and count are read beside it.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class GameEntityChanceXml : XConverter<GameEntityChance>
	{
		protected static GameEntityChanceXml defaultConverter;
		public XName xChance = "chance";
		public XName xCount = "count";

		public GameEntityXml gameEntityXml;
		public int defaultCount;

		public GameEntityChanceXml() : this("GameEntityChance")
		{
		}

		public GameEntityChanceXml(string name) : base(name)
		{
			// The nested converter reads a lowercase id attribute and defaults a missing type to
			// 5.
			gameEntityXml = new GameEntityXml
			{
				xID = "id",
				xType = "type",
				defaultType = 5
			};

		}
		

		public static GameEntityChanceXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new GameEntityChanceXml()); }
		}

		public override GameEntityChance ToObject(XElement xml)
		{
			var ret = new GameEntityChance();
			ret.entity = gameEntityXml.ToObject(xml);
			ret.Chance = xml.Attribute(xChance).AsFloat() ?? 0f;
			// A missing chance reads as 0, and a missing count as defaultCount, which is 0 unless
			// set.
			ret.count = xml.Attribute(xCount).AsInt() ?? defaultCount;
			return ret;
		}
	}
}
