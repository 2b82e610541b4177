/*
 * Reads a named route section and fills its route list through RouteInfoXml, so sections, events
 * and attributes are read by a chain of three converters.
 */
using Brineria.Xml;
using System.Xml.Linq;
using Brineria.Game.Xml;
using UnityEngine;
using System.Xml;
using System;
using Brineria.Game.Analytics;

namespace Brineria.Game.Xml
{
	public class RouteSectionXml : XConverter<RouteSection>
	{
		public RouteSectionXml() : this("section") {}

		public RouteSectionXml(XName name) : base(name) {}

		public     XName       xName      = "name";
		public     XConverter<RouteInfo> xRoutes = RouteInfoXml.Default;

		public static readonly
		       RouteSectionXml Default = new RouteSectionXml();

		public override RouteSection ToObject(XElement xml)
		{
			RouteSection o = new RouteSection((string)xml.Attribute(xName));
			// Routes are added to the list that the new section already holds.
			xRoutes.ToObjects(xml, o.routes);
			return o;
		}

		public override XElement ToXml(RouteSection value)
		{
			return null;
		}
	}
}
