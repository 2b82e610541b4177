/*
 * Reads one city stop of a trader. It takes the id and city_id, which default to 0, plus two
 * integer ranges read from pairs of attributes on the same element.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class TraderLocationEntityXml : Brineria.Xml.XConverter<TraderLocationEntity>
	{
		protected static TraderLocationEntityXml defaultConverter;
		public RangeInt32Xml visitTimeConverter;
		public RangeInt32Xml cooldownTimeConverter;

		public static TraderLocationEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new TraderLocationEntityXml()); }
		}

		public TraderLocationEntityXml() : this("City")
		{
		}

		public XName xID = "id";
		public XName xCityID = "city_id";

		public TraderLocationEntityXml(string name) : base(name)
		{
			// Two separate range converters read different attribute pairs from one element:
			// min_visit_time/max_visit_time for the visit and min_cooldown/max_cooldown for the
			// cooldown. Changing one pair's names leaves the other unaffected.
			visitTimeConverter = new RangeInt32Xml()
			{
				xMin = "min_visit_time",
				xMax = "max_visit_time"
			};

			cooldownTimeConverter = new RangeInt32Xml()
			{
				xMin = "min_cooldown",
				xMax = "max_cooldown"
			};
		}

		public override TraderLocationEntity ToObject(XElement xml)
		{
			var result = new TraderLocationEntity();

			result.ID = xml.Attribute(xID).AsInt() ?? 0;
			result.cityID = xml.Attribute(xCityID).AsInt() ?? 0;

			result.cooldownTime = cooldownTimeConverter.ToObject(xml);
			result.visitTime = visitTimeConverter.ToObject(xml);

			return result;
		}
	}
}
