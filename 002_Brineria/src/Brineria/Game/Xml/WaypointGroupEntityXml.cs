/*
 * Converts a named group of waypoints to and from an XML element. The element carries id and name
 * attributes and one child element per point, and the points are read and written through
 * modulePointConverter. There is no shared default instance, so callers pass the element name to
 * the constructor.
 */
using Brineria.Xml;
using System;
using System.Collections.Generic;
using System.Xml.Linq;


#pragma warning disable 1591 // populated by  LinkerSupportAttribute

namespace Brineria.Game.Xml
{
    [LinkerSupport("GroupOfPoints", LinkerSupportBaseType.Class, typeof(WaypointGroupEntityXml))]
    public class WaypointGroupEntityXml : XConverter<WaypointGroupEntity>
    {
        public const string InteractionXName = "Entry";

        public const string ID = "id";

        private XName xName = "name";

        /// <summary>
        /// A public field, so callers can replace it to change how the points are read and written.
        /// </summary>
        public XConverter<ModulePointEntity> modulePointConverter = ModulePointEntityXml.Default;

        public WaypointGroupEntityXml(XName name) : base(name)
        {
        }

        public override WaypointGroupEntity ToObject(XElement xml)
        {
            // A missing id becomes 0 and a missing name becomes an empty string. A malformed id
            // makes the int? conversion throw FormatException.
            WaypointGroupEntity retVal = new WaypointGroupEntity
            {
                id = ((int?)xml.Attribute(ID)).GetValueOrDefault(),
                points = modulePointConverter.ToObjectList(xml),
                name = (string)xml.Attribute(xName) ?? string.Empty,
            };
            return retVal;
        }

        public override XElement ToXml(WaypointGroupEntity value)
        {
            // value.name must not be null, because XAttribute rejects a null value. value.points
            // must not be null either. Points are written as child elements in list order.
            var xml_retVal = new XElement(XName
                , new XAttribute(ID, value.id)
                , new XAttribute(xName, value.name));
            var points = value.points;
            for (int i = 0; i < points.Count; i++)
            {
                var xPoint = modulePointConverter.ToXml(points[i]);
                xml_retVal.Add(xPoint);
            }
            return xml_retVal;
        }
    }
}
