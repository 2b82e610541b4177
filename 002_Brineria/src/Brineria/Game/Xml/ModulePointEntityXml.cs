/*
 * Converts map points between XML attributes and ModulePointEntity objects. Reading fills every
 * field from an attribute and uses a default when it is absent. Writing always emits name, type,
 * ref_id, pos, rot and tags, and adds the other attributes only when they carry a value. Vectors
 * use semicolons between components and lists use commas, except tags, which are space separated.
 */
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Extensions;

namespace Brineria.Game.Xml
{
    public class ModulePointEntityXml : XConverter<ModulePointEntity>
    {
        protected static ModulePointEntityXml defaultConverter;

        public ModulePointEntityXml() : this("Point")
        {
        }

        public XName xName = "name";

        public XName xGroup = "group";

        public XName xType = "type";

        public XName xRefId = "ref_id";

        public XName xId = "id";

        public XName xPosition = "pos";

        public XName xRotation = "rot";

        public XName xAdjacent = "adj";

        public XName xLayer = "layer";

        public XName xTags = "tags";

        public XName xRestWaypoints = "restWaypoints";

        public XName xWaypointType = "wp_type";

        public ModulePointEntityXml(string name):base(name)
        {
        }

        public static ModulePointEntityXml Default => defaultConverter ?? (defaultConverter = new ModulePointEntityXml());

        public override ModulePointEntity ToObject(XElement xml)
        {
            ModulePointEntity result;

            var restWaypoints = (string) xml.Attribute(xRestWaypoints);
            // Missing numeric attributes default to 0, and a missing or unparsable pos or rot
            // becomes the zero vector; name stays null when absent.
            var entity = new ModulePointEntity
            {
                ID = (int?) xml.Attribute(xId) ?? 0,
                name = (string) xml.Attribute(xName),
                group = (int?) xml.Attribute(xGroup) ?? 0,
                type = (ModulePointType) ((int?) xml.Attribute(xType) ?? 0),
                refId = (int?) xml.Attribute(xRefId) ?? 0,
                position = XmlFormat.ToVector3((string) xml.Attribute(xPosition) ?? string.Empty, ";") ?? default(UnityEngine.Vector3),
                rotation = XmlFormat.ToVector3((string) xml.Attribute(xRotation) ?? string.Empty, ";") ?? default(UnityEngine.Vector3),
                adjacent = XmlFormat.Split((string)xml.Attribute(xAdjacent)??string.Empty, ','),
                waypointType = (Waypoints.WaypointType) ((int?) xml.Attribute(xWaypointType) ?? 0)
            };
            result = entity;
            // An explicit layer wins; without one, waypoints default to layer 1 and every other
            // point to 0.
            result.layer = (int?)xml.Attribute(xLayer) ?? (entity.IsWaypoint ? 1 : 0);
            // restWaypoints is never left null: an absent or empty attribute gives an empty list.
            if (!BRARIMEX.TextUtils.IsNullOrEmpty(restWaypoints))
                result.restWaypoints = XmlFormat.Split(restWaypoints, ',');
            else
                result.restWaypoints = new System.Collections.Generic.List<string>();
            // Space-separated tags are added to whatever tags the entity already has, through the
            // += operator of the tags type.
            result.tags += XmlFormat.Split((string)xml.Attribute(xTags)??string.Empty, ' ');

            return result;
        }

        public override XElement ToXml(ModulePointEntity value)
        {
            // Position keeps up to five decimals, so 1.5 writes as 1.5 and 2 as 2, while rotation
            // is rounded to whole numbers, so 89.6 writes as 90.
            var elt = new XElement(XName, new XAttribute(xName, value.name ?? string.Empty),
                new XAttribute(xType, (int)value.type),
                new XAttribute(xRefId, value.refId), 
                new XAttribute(xPosition, XmlFormat.ToString3(value.position, ";", "0.#####")),
                new XAttribute(xRotation, XmlFormat.ToString3(value.rotation, ";", "####0")),
                new XAttribute(xTags, (TagUtility.Try(value.tags).ToCSV(' ') ?? string.Empty)));
            
            // id, group, layer and wp_type are written only when positive; the reader treats a
            // missing id, group or wp_type as 0.
            if (value.ID > 0)
                elt.Add(new XAttribute(xId, value.ID));
            if (value.group > 0)
                elt.Add(new XAttribute(xGroup, value.group));

            var list = value.adjacent;
            // adj is written whenever the list exists, even when it holds no items.
            if (list != null)
            {
                XmlFormat.Joiner joiner = new XmlFormat.Joiner(",");
                for (int i = 0; i < list.Count; i++)
                    joiner.Write(list[i]);
                elt.Add(new XAttribute(xAdjacent, joiner.Flush()));
            }

            if(value.layer > 0)
                elt.Add(new XAttribute(xLayer, value.layer));
            if (value.waypointType > 0)
                elt.Add(new XAttribute(xWaypointType, (int) value.waypointType));

            if (!value.restWaypoints.IsNullOrEmpty())
            {
                XmlFormat.Joiner joiner = new XmlFormat.Joiner(",");
                foreach (var restWaypoint in value.restWaypoints)
                    joiner.Write(restWaypoint);
                elt.Add(new XAttribute(xRestWaypoints, joiner.Flush()));
            }

            return elt;
        }
    }
}
