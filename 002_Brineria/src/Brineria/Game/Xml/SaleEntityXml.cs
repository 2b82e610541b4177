/*
 * Reads a barter sale definition from one element's attributes: price and XP bounds, plus a
 * sale-count range built by a RangeInt32Xml. ToXml throws NotSupportedException.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;

using BRARIMEX;
using Brineria;

namespace Brineria.Game.Xml
{
	public class SaleEntityXml : XConverter<SaleEntity>
	{
		public SaleEntityXml() : this("Barter") {}
		
		public 		XName 			xID				= "id";
		public 		XName			xEntityType		= "entity";
		public 		XName			xEntityID		= "objectid";
		
		public 		XName			xMinPrice		= "min_price_money";
		public 		XName			xMaxPrice		= "max_price_money";

		public 		XName			xMinSaleCount	= "min_sale_count";
		public 		XName			xMaxSaleCount	= "max_sale_count";

		public 		XName			xMinXP			= "min_xp";
		public 		XName			xMaxXP			= "max_xp";

		public 		XName 			xReputation 	= "reputation";


		public 		RangeInt32Xml saleCountXml;
		/// <summary>
		/// Field initializers run before this body, so saleCountXml picks up the min_sale_count and
		/// max_sale_count names; changing those fields later does not affect it.
		/// </summary>
		public SaleEntityXml(XName name) : base(name) {
			saleCountXml = new RangeInt32Xml(){
				xMin = xMinSaleCount,
				xMax = xMaxSaleCount,
				defaultMin = 1,
				defaultMax = 1
			};

		}

		public static readonly
		       SaleEntityXml Default = new SaleEntityXml();
		
		public override SaleEntity ToObject(XElement xml)
		{
			// Missing prices default to 1, missing XP values to 0, and a missing sale count to the
			// range 1..1.
			return new SaleEntity() {
				MinPrice            = xml.Attribute(xMinPrice).                   AsInt() ?? 1,
				MaxPrice            = xml.Attribute(xMaxPrice).                   AsInt() ?? 1,
				saleCount = saleCountXml.ToObject          (xml),

				MinXP               = xml.Attribute(xMinXP).                      AsInt() ?? 0,
				MaxXP               = xml.Attribute(xMaxXP).                      AsInt() ?? 0,
			};
		}
		
		public override XElement ToXml(SaleEntity value)
		{
			throw new NotSupportedException();
		}
	}
}
