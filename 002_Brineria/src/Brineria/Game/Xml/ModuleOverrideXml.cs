/*
 * Reads a module-override XML element into one or more BuildingModule objects. Optional rot,
 * offset and h attributes become overrides, the element's own name picks the module type, and a
 * comma list in i spreads the same settings over one module per index. ToObject is an iterator, so
 * nothing is parsed until the result is enumerated, and each enumeration parses again and yields
 * new objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
    public class ModuleOverrideXml : XConverter<IEnumerable<BuildingModule>>
    {
        public const string Rotation = "rot";
        public const string Height = "h";
        public const string Offset = "offset";
        public const string Index = "i";
        public const string Name = "module";

        protected static ModuleOverrideXml defaultConverter;

        private static Dictionary<string, int> iui;
        
        public ModuleOverrideXml():this("null")
        {
        }

        public ModuleOverrideXml(string name):base(name)
        {
        }

        public static ModuleOverrideXml Default
        {
            get
            {
                // Created on first access and reused by later calls.
                return defaultConverter ?? (defaultConverter = new ModuleOverrideXml());
            }
        }

        public override IEnumerable<BuildingModule> ToObject(XElement xml)
        {
            var module = new BuildingModule();

            var attribute = xml.Attribute(Rotation);
            if (attribute != null)
            {
                Vector3? rotation;
                // The override is set only when ToVector3 yields a value for the comma-separated
                // text; a missing or unparsable attribute leaves the module without it. The offset
                // below follows the same rule.
                if ((rotation = XmlFormat.ToVector3(attribute.Value, ",")) != null)
                {
                    module.SetOverride(BuidingModuleValue.Rotation, rotation);
                }
            }

            attribute = xml.Attribute(Offset);
            if (attribute != null)
            {
                Vector3? offset;
                if ((offset = XmlFormat.ToVector3(attribute.Value, ",")) != null)
                {
                    module.SetOverride(BuidingModuleValue.Offset, offset);
                }
            }

            attribute = xml.Attribute("h");
            if (attribute != null)
            {
                float? height;
                // The nullable float cast reads the attribute text as a number, so non-numeric
                // text makes it throw rather than being skipped.
                if ((height = (float?) attribute) != null)
                {
                    module.SetOverride(BuidingModuleValue.Height, height);
                }
            }

            var indexes = XmlFormat.Split((string) xml.Attribute("i"), ',');
            module.name = (string) xml.Attribute(Name) ?? string.Empty;
            module.type = ParseType(xml.Name.LocalName);

            // Without a usable i list, a single module with index 1 is produced.
            if (indexes == null || indexes.Count <= 0)
            {
                module.index = 1;
                yield return module;
                yield break;
            }

            // The first entry goes to the module already built; if it is not an integer, the index
            // falls back to 1 instead of the entry being dropped.
            if (!int.TryParse(indexes[0], out module.index))
                module.index = 1;
            yield return module;

            for (int i = 1; i < indexes.Count; i++)
            {
                var index = -1;
                if (!int.TryParse(indexes[i], out index))
                    continue;
                // Each later entry yields a clone of the previous module with its own index, so
                // modules already handed out are not changed. Entries that are not integers are
                // skipped, so i="3,x,5" gives modules with indexes 3 and 5.
                module = module.Clone();
                module.index = index;

                yield return module;
            }
        }

        public override XElement ToXml(IEnumerable<BuildingModule> value)
        {
            return null;
        }

        protected static BuildingModuleType ParseType(string text)
        {
            // Matching ignores case because the name is lower-cased first; any unknown element
            // name maps to None instead of failing.
            text = text.ToLower();
            switch (text)
            {
                case "floor":
                    return BuildingModuleType.Floor;
                case "part":
                    return BuildingModuleType.Module;
                case "roof":
                    return BuildingModuleType.Roof;
                case "downside":
                    return BuildingModuleType.Ground;
                case "base":
                    return BuildingModuleType.Base;
                default:
                    return BuildingModuleType.None;
            }
        }
    }
}
