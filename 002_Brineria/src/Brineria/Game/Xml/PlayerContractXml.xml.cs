/*
 * Converts a player contract to and from a "Contract" element. The game contract view is a nested
 * child, and level, construction, job, index and currency are integer attributes. Any sale entries
 * are written as further direct children. Unlike the sibling converters, Default is created
 * eagerly when the class is first used.
 */
using System;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerContractXml : XConverter<PlayerContract>
	{
		public static readonly PlayerContractXml Default = new PlayerContractXml();

		public XName xJobID = "job";
		public XName xIndex = "index";
		public XName xLevel = "level";
		public XName xConstruction = "construction";
		public XName xCurrency = "currency";


		public PlayerContractXml() : this("Contract") { }

		public XConverter<PlayerSaleEntry> saleEntryXml;

		public PlayerContractXml(string name) : base(name)
		{
			saleEntryXml = PlayerSaleEntryXml.Default;
		}

		public override PlayerContract ToObject(XElement xml)
		{
			// A null element yields a contract built with a null player instead of null.
			if (xml == null) return new PlayerContract((Player)null);
			var data = new PlayerContract(PlayerGameContractXml.Default.ToFirstObject(xml));
			data.ConstructionID = (int?)xml.Attribute(xConstruction) ?? 0;
			data.Level = (int?)xml.Attribute(xLevel) ?? 0;
			data.jobEntityId = (int?)xml.Attribute(xJobID) ?? 0;
			data.index = (int?)xml.Attribute(xIndex) ?? 0;
			data.ForceCurrencyType =(CurrencyType)( (int?)xml.Attribute(xCurrency) ?? 0);

			var sales = saleEntryXml.ToDynamicArray(xml);
			// A sale is attached only when at least one entry was read.
			if (!sales.IsNullOrEmpty())
			{
				data.sale = new PlayerSale {  entries = sales };
			}

			return data;
		}

		public override XElement ToXml(PlayerContract value)
		{
			if (value == null)
				return null;

			var xml = new XElement(XName);
			xml.Add(PlayerGameContractXml.Default.ToXml(value.view));

			if (value.Level != 0)
			{
				xml.Add(new XAttribute(xLevel, value.Level));
			}
			if (value.ConstructionID != 0)
			{
				xml.Add(new XAttribute(xConstruction, value.ConstructionID));
			}

			if (value.jobEntityId > 0)
			{
				xml.Add(new XAttribute(xJobID, value.jobEntityId));
			}

			// Index 0 is written, but negative indexes are left out. Because a missing index loads
			// as 0, a contract saved with index -1 reads back with index 0.
			if (value.index >= 0)
			{
				xml.Add(new XAttribute(xIndex, value.index));
			}

			// The currency is written as an int, matching how the loader reads it.
			if ((int)value.ForceCurrencyType > 0)
			{
				xml.Add(new XAttribute(xCurrency, (int)value.ForceCurrencyType));
			}

			if (value.sale != null)
			{
				var entries = value.sale.entries;
				// Iterates up to entries.size and makes each entry its own child element beside
				// the view. ToObject reads the entries back from that same place.
				for (int i = 0; i < entries.size; i++)
				{
					PlayerSaleEntry data = entries[i];
					xml.Add(saleEntryXml.ToXml(data));
				}
			}


			return xml;
		}
	}
}
