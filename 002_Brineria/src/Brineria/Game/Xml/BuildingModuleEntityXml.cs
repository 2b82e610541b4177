/*
 * Converts building modules to and from XML elements, named "Module" by default. Scalars come from
 * attributes and the module's points come from child elements through ModulePointEntityXml.
 * Missing attributes fall back to 0, empty strings or Vector3.zero. After reading, each point is
 * linked back to the module that owns it. Writing emits every attribute except id, which appears
 * only when it is positive, and then appends the points.
 */
namespace Brineria.Game.Xml
{
    using System.Collections.Generic;
    using Brineria.Xml;
    using UnityEngine;
    using System.Xml.Linq;
    using System;
    using CityBuilder.Buildings;

    public class BuildingModuleEntityXml : XConverter<BuildingModuleEntity>
    {
        /// <summary>
        /// Cached instance behind Default, created on first access and then reused.
        /// </summary>
        protected static BuildingModuleEntityXml defaultConverter;

        public BuildingModuleEntityXml() : this("Module")
        {

        }

        public XName ID = "id";
        public XName xType = "type";
        public XName xHeight = "height";
        public XName xPosition = "position";
        public XName xRotation = "rotation";
        public XName xName = "name";
        public XName xChild = "child";
        public XName xIndex = "index";

        public BuildingModuleEntityXml(string name) : base(name)
        {

        }

        public static BuildingModuleEntityXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new BuildingModuleEntityXml());
            }
        }

        public override BuildingModuleEntity ToObject(XElement xml)
        {
            // Position and rotation are ';'-separated triples; when ToVector3 yields null the
            // vector falls back to Vector3.zero.
            var e = new BuildingModuleEntity
            {
                ID = (int?) xml.Attribute(this.ID) ?? 0,
                name = (string) xml.Attribute(this.xName) ?? string.Empty,
                child = (string) xml.Attribute(this.xChild) ?? string.Empty,
                type = (BuildingModuleType) ((int?) xml.Attribute(this.xType) ?? 0),
                index = (int?) xml.Attribute(this.xIndex) ?? 0,
                height = (float?) xml.Attribute(this.xHeight) ?? 0f,
                Points = ModulePointEntityXml.Default.ToObjectList(xml) ?? new List<ModulePointEntity>(0),
                position = XmlFormat.ToVector3((string) xml.Attribute(this.xPosition) ?? string.Empty, ";") ?? Vector3.zero,
                rotation = XmlFormat.ToVector3((string) xml.Attribute(this.xRotation) ?? string.Empty, ";") ?? Vector3.zero
            };
 
            // Points get their back-reference to the module here, because the object initializer
            // above cannot refer to e.
            var points = e.Points;
            for (var i = 0; i < points.Count; i++)
                points[i].ModuleEntity = e;

            return e;
        }

        public override XElement ToXml(BuildingModuleEntity value)
        {
            // Position is formatted with "0.#####" and rotation with "####0", so rotation is
            // written without a fractional part.
            var xml = new XElement(this.XName,
                new XAttribute(this.xType, (int) value.type),
                new XAttribute(this.xIndex, value.index),
                new XAttribute(this.xHeight, value.height),
                new XAttribute(this.xName, value.name),
                new XAttribute(this.xChild, value.child),
                new XAttribute(this.xPosition, XmlFormat.ToString3(value.position, ";", "0.#####")),
                new XAttribute(this.xRotation, XmlFormat.ToString3(value.rotation, ";", "####0")));
            // A zero or negative id is left out, and ToObject then reads a missing id back as 0.
            if (value.ID > 0)
                xml.Add(new XAttribute(this.ID, value.ID));
            // SerializeTo appends the points as child elements of this module element.
            ModulePointEntityXml.Default.SerializeTo(xml, value.Points);
            return xml;
        }
    }
}
