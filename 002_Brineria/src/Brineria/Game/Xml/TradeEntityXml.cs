/*
 * Reads a trade entry. The id and trade_id attributes default to 0, and the buy attribute picks
 * the trade direction.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class TradeEntityXml : Brineria.Xml.XConverter<TradeItemEntity>
	{
		protected static TradeEntityXml defaultConverter;

		public static TradeEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new TradeEntityXml()); }
		}

		public TradeEntityXml() : this("Trade")
		{
		}

		public XName xID = "id";
		public XName xTradeID = "trade_id";
		public XName xBuy = "buy";

		public TradeEntityXml(string name) : base(name)
		{
		}

		public override TradeItemEntity ToObject(XElement xml)
		{
			var result = new TradeItemEntity();

			result.ID = xml.Attribute(xID).AsInt() ?? 0;
			// Only buy="1" means Buy. A missing attribute, 0 or any other number gives Sell, and a
			// non-numeric value throws from the cast.
			result.type = (int?)xml.Attribute(xBuy) == 1 ? ItemTradeType.Buy : ItemTradeType.Sell;

			result.tradeID = xml.Attribute(xTradeID).AsInt() ?? 0;

			return result;
		}
	}
}
