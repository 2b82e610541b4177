/*
 * Converts PlayerInfo to a Player element with name and level attributes; on reading, a missing
 * name becomes an empty string and a missing level becomes 1.
 */
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class PlayerInfoXml : Brineria.Xml.XConverter<Brineria.Game.Trades.PlayerInfo>
	{
		public PlayerInfoXml() : this("Player") { }
		public XName xName = "name";
		public XName xLevel = "level";
		
		public PlayerInfoXml(string name) : base(name) { }

		protected static PlayerInfoXml defaultConverter;
		public static PlayerInfoXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerInfoXml()); }
		}

		public override Brineria.Game.Trades.PlayerInfo ToObject(XElement xml)
		{
			var retVal = new Brineria.Game.Trades.PlayerInfo();
			retVal.name = (string)xml.Attribute(xName) ?? string.Empty;
			retVal.level = (int?)xml.Attribute(xLevel) ?? 1;
			return retVal;
		}
		public override XElement ToXml(Brineria.Game.Trades.PlayerInfo value)
		{
			var xml = new XElement(XName,
					new XAttribute(xName, value.name),
					new XAttribute(xLevel, value.level));
			return xml;
		}
	}
}
