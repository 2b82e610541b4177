/*
 * Converts a PlayerOfferStatistic to and from an XML element with id and count attributes. One
 * default converter is created on first use and shared.
 */
using Brineria.Xml;
using System;
using Brineria.Game;
using System.Xml.Linq;

namespace Brineria.Game
{
	public class PlayerOfferStatisticXml : XConverter<PlayerOfferStatistic>
	{
		protected static PlayerOfferStatisticXml defaultConverter;

		public PlayerOfferStatisticXml() : this("PlayerOfferStatistic") { }
		public PlayerOfferStatisticXml(string name) : base(name) { }

		public static PlayerOfferStatisticXml Default { get { return defaultConverter ?? (defaultConverter = new PlayerOfferStatisticXml()); } }

		public XName xID = "id";
		public XName xCount = "count";

		public override PlayerOfferStatistic ToObject(XElement xml)
		{
			var value = new PlayerOfferStatistic();
			// A missing attribute reads as 0. An element with id 7 and no count attribute
			// therefore yields offerID 7 and completeCount 0.
			value.offerID = xml.Attribute(xID).AsInt() ?? 0;
			value.completeCount = xml.Attribute(xCount).AsInt() ?? 0;
			return value;
		}

		public override XElement ToXml(PlayerOfferStatistic value)
		{
			XElement xml = new XElement(XName);
			xml.Add(new XAttribute(xID, value.offerID));
			xml.Add(new XAttribute(xCount, value.completeCount));
			return xml;
		}
	}

	public class PlayerOfferStatistic
	{
		public int offerID;
		public int completeCount;
	}
}
