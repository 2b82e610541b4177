/*
 * Reads a Schedule element's startDate and endDate attributes, counted in seconds, into the two
 * TimeSpan fields of a DiscountDateEntity.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class DiscountDateEntityXml : XConverter<DiscountDateEntity>
	{
		protected static DiscountDateEntityXml mono;

		private XName xStartDate = "startDate";
		private XName xEndDate = "endDate";

		public DiscountDateEntityXml() : this("Schedule")
		{
		}

		public DiscountDateEntityXml(XName name) : base(name)
		{
		}

		public static DiscountDateEntityXml Default
		{
			get { return mono ?? (mono = new DiscountDateEntityXml()); }
		}

		public override DiscountDateEntity ToObject(XElement xml)
		{
			var obj = new DiscountDateEntity();
			// A missing attribute counts as 0 seconds, giving TimeSpan.Zero; for example
			// startDate="3600" becomes one hour.
			obj.startDate = TimeSpan.FromSeconds((long?)xml.Attribute(xStartDate) ?? 0L);
			obj.endDate = TimeSpan.FromSeconds((long?)xml.Attribute(xEndDate) ?? 0L);
			return obj;
		}

		public override XElement ToXml(DiscountDateEntity value)
		{
			return null;
		}
	}
}
