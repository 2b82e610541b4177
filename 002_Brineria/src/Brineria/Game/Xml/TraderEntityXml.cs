/*
 * Reads a trader definition. The three ids default to 0, the locations come from the City children
 * of the nested Cities element, and the trades come from the Trade children of the trader element
 * itself.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class TraderEntityXml : Brineria.Xml.XConverter<TraderEntity>
	{
		protected static TraderEntityXml defaultConverter;

		public static TraderEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new TraderEntityXml()); }
		}

		public TraderEntityXml() : this("Trader")
		{
		}

		public XName xID = "id";
		public XName xProfID = "prof_id";

		XName xCitiesName = "Cities";
		XName xShipCreatureID = "shipCreatureID";

		public TraderEntityXml(string name) : base(name)
		{
		}

		public override TraderEntity ToObject(XElement xml)
		{
			var result = new TraderEntity();

			result.ID = xml.Attribute(xID).AsInt() ?? 0;
			result.profID = xml.Attribute(xProfID).AsInt() ?? 0;
			result.shipCreatureID = xml.Attribute(xShipCreatureID).AsInt() ?? 0;

			// The ?? fallbacks make sure that locations and trades are never null, even when there
			// is no Cities element or no Trade element.
			result.locations = TraderLocationEntityXml.Default.ToDynamicArray(xml.Element(xCitiesName)) ?? new BRARIMEX.Collections.DynamicArray<TraderLocationEntity>();
			result.trades = TraderTradeEntityXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<TraderTradeEntity>();

			return result;
		}
	}
}
