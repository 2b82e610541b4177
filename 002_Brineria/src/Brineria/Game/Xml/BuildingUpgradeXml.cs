/*
 * Converts building upgrades to and from "Upgrade" elements. Each element holds an index, a floor
 * count and a comma-separated list of module setting identifiers. Reading fills only the
 * identifiers; moduleSettings starts as an empty list, sized to the identifier count.
 */
namespace Brineria.Game.Xml
{
    using System;
    using System.Collections.Generic;
    using Brineria.Xml;
    using UnityEngine;
    using System.Xml.Linq;
    using CityBuilder.Buildings;

    public class BuildingUpgradeXml : XConverter<BuildingUpgradeEntity>
    {
        public const string Index = "i";
        public const string Floors = "floorCount";
        public const string Modules = "modules";
        
        protected static BuildingUpgradeXml defaultConverter;

        public BuildingUpgradeXml() : base("Upgrade")
        {
        }

        public BuildingUpgradeXml(string name) : base(name)
        {
        }

        public static BuildingUpgradeXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new BuildingUpgradeXml());
            }
        }

        public override BuildingUpgradeEntity ToObject(XElement xml)
        {
            // A missing index or floorCount reads as 0.
            var upgrade = new BuildingUpgradeEntity
            {
                index = (int?) xml.Attribute(Index) ?? 0,
                floorCount = (int?) xml.Attribute(Floors) ?? 0,
                settingIdentifiers = XmlFormat.Split((string) xml.Attribute(Modules), ',')
            };
            // This only sets the capacity, so the list has zero elements after reading.
            upgrade.moduleSettings = new List<BuildingModuleSettings>(upgrade.settingIdentifiers.Count);

            return upgrade;
        }

        public override XElement ToXml(BuildingUpgradeEntity value)
        {
            // moduleSettings is not written back; only the identifiers survive a round trip.
            var xml = new XElement(
            	this.XName,
                new XAttribute(Index, value.index), 
                new XAttribute(Floors, value.floorCount),
                new XAttribute(Modules, XmlFormat.ToString(value.settingIdentifiers, ","))
            );

            return xml;
        }
    }
}
