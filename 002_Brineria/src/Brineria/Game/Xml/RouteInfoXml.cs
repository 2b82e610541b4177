/*
 * Reads one routing event: its key pattern, its value transform string and the nested attribute
 * entries collected through xAttribute, which defaults to the shared RouteAttributeXml converter.
 */
using System;
using Brineria.Game.Analytics;
using Brineria.Xml;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class RouteInfoXml : XConverter<RouteInfo>
	{
		public RouteInfoXml() : base("event") {}

		public RouteInfoXml(XName name) : base(name) {}

		public static readonly
		       RouteInfoXml Default = new RouteInfoXml();

		public     XName       xPattern   = "key";
		public     XName       xTransform = "value";


		/// <summary>
		/// Assigning another converter here changes how nested attributes are read for this
		/// instance.
		/// </summary>
		public     XConverter<RouteInfoAttribute> xAttribute =
		    RouteAttributeXml.Default;

		public override RouteInfo ToObject(XElement xml)
		{
			return new RouteInfo() {
				pattern      = (string)xml.Attribute(xPattern),
				transform    = (string)xml.Attribute(xTransform),
				attributes   = xAttribute.ToArray(xml),
			};
		}

		public override XElement ToXml(RouteInfo value)
		{
			return null;
		}
	}
}
