/*
 * Converts a building module to and from a "Module" element. The element holds name, type, index
 * and module index attributes, plus a nested "Decors" child handled by a decor layout converter
 * that each instance creates for itself. After loading, the layout is linked back to its module so
 * the two refer to each other.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;


namespace Brineria.Game.Xml
{
    public class PlayerConstructionModuleXml : XConverter<PlayerBuildingModule>
    {
        protected static PlayerConstructionModuleXml defaultConverter;
        protected PlayerConstructionDecorLayoutXml playerConstructionDecorLayoutXml;

        public PlayerConstructionModuleXml() : this("Module") { }

        public XName xName = "name";
        public XName xType = "type";
        public XName xIndex = "index";
        public XName xModuleIndex = "moduleIndex";

        public PlayerConstructionModuleXml(XName name) : base(name)
        {
            playerConstructionDecorLayoutXml = new PlayerConstructionDecorLayoutXml();
        }

        public static PlayerConstructionModuleXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new PlayerConstructionModuleXml()); }
        }

        public override PlayerBuildingModule ToObject(XElement xml)
        {
            // Missing index and module index attributes load as -1. A missing type loads as 0 cast
            // to BuildingModuleType, and a missing name loads as null.
            var playerBuildingModule = new PlayerBuildingModule
            {
                IndexID = (int?)xml.Attribute(xIndex) ?? -1,
                Name = (string)xml.Attribute(xName),
                ModuleType = (BuildingModuleType)((int?)xml.Attribute(xType) ?? 0),
                ModuleIndex = (int?)xml.Attribute(xModuleIndex) ?? -1,
                PlayerBuildingDecorLayout = playerConstructionDecorLayoutXml.ToObject(xml.Element(playerConstructionDecorLayoutXml.XName))
            };

            // The decor converter returns a new layout even when the Decors child is absent, so
            // this assignment always has a layout to set.
            playerBuildingModule.PlayerBuildingDecorLayout.PlayerBuildingModule = playerBuildingModule;
            return playerBuildingModule;
        }

        public override XElement ToXml(PlayerBuildingModule value)
        {
            if (value == null)
                return null;

            var xElement = new XElement(XName);

            xElement.Add(new XAttribute(xName, value.Name));
            xElement.Add(new XAttribute(xType, (int)value.ModuleType));
            xElement.Add(new XAttribute(xIndex, value.IndexID));
            xElement.Add(new XAttribute(xModuleIndex, value.ModuleIndex));
            // For a null layout the decor converter returns null. XElement.Add ignores null
            // content, so no Decors child is written in that case.
            xElement.Add(playerConstructionDecorLayoutXml.ToXml(value.PlayerBuildingDecorLayout));
            return xElement;
        }

    }
}
