/*
 * Reads a route attribute (a name, an expression and a type) from three plain string attributes of
 * one element; ToXml returns null.
 */
using Brineria.Xml;
using Brineria.Game.Xml;
using System.Xml.Linq;
using BRARIMEX;
using System;
using Brineria.Game.Analytics;

namespace Brineria.Game.Xml
{
	public class RouteAttributeXml : XConverter<RouteInfoAttribute>
	{
		public RouteAttributeXml() : base("attribute") {}

		public RouteAttributeXml(XName name) : base(name) {}

		public static readonly
		       RouteAttributeXml Default = new RouteAttributeXml();

		public     XName       xName  = "name";
		public     XName       xValue = "expression";
		public     XName       xType  = "type";

		public override RouteInfoAttribute ToObject(XElement xml)
		{
			// A missing attribute gives null for that field instead of an error, because casting a
			// null XAttribute to string yields null.
			return new RouteInfoAttribute() {
				name        = (string)xml.Attribute(xName),
				expression  = (string)xml.Attribute(xValue),
				type        = (string)xml.Attribute(xType)
			};
		}

		public override XElement ToXml(RouteInfoAttribute value)
		{
			return null;
		}
	}
}
