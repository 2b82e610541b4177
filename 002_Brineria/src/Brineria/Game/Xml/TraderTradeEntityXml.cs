/*
 * Reads one trade slot of a trader. It takes the id, order_id, a cooldown range, a
 * semicolon-separated city list, and trade items gathered from three converters in a fixed order.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class TraderTradeEntityXml : Brineria.Xml.XConverter<TraderTradeEntity>
	{
		protected static TraderTradeEntityXml defaultConverter;
		public RangeInt32Xml cooldownTimeConverter;

		public static TraderTradeEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new TraderTradeEntityXml()); }
		}

		public TraderTradeEntityXml() : this("Trade")
		{
		}

		public XName xID = "id";
		public XName xCities = "cities";
		public XName xOrderId = "order_id";

		public TraderTradeEntityXml(string name) : base(name)
		{

			cooldownTimeConverter = new RangeInt32Xml()
			{
				xMin = "min_cooldown",
				xMax = "max_cooldown"
			};
		}

		public override TraderTradeEntity ToObject(XElement xml)
		{
			var result = new TraderTradeEntity();

			result.ID = xml.Attribute(xID).AsInt() ?? 0;
			result.orderIndex = xml.Attribute(xOrderId).AsInt() ?? 0;

			result.cooldownTime = cooldownTimeConverter.ToObject(xml);

			// The cities value is split on ";", so "1;4;7" gives [1, 4, 7]. A missing attribute
			// becomes an empty string and yields an empty list, never null.
			BRARIMEX.TextPiece citiesStr = (string)xml.Attribute(xCities) ?? string.Empty;
			result.cities = new BRARIMEX.Collections.DynamicArray<int>();
			citiesStr.ParseCSV(";", BRARIMEX.TextPiece.TryInt32, result.cities);

			// Items are grouped by kind: all plain trade entries first, then random-item entries,
			// then item entries. Their order within the XML is therefore kept only within each
			// kind.
			result.items = new BRARIMEX.Collections.DynamicArray<BaseTradeItemEntity>();
			foreach (TradeItemEntity item in TradeEntityXml.Default.ToObjects(xml))
			{
				result.items.Add(item);
			}

			foreach (RandomItemTradeItemEntity item in RandomItemTradeItemEntityXml.Default.ToObjects(xml))
			{
				result.items.Add(item);
			}

			foreach (ItemTradeItemEntity item in ItemTradeItemEntityXml.Default.ToObjects(xml))
			{
				result.items.Add(item);
			}

			return result;
		}
	}
}
