/*
 * Turns an XML element into a BuildSettingsEntity by reading one attribute that packs every
 * setting as delimited text. ToObject splits that text into entries, splits each entry into a key
 * and a value, and stores only the values that ValueUnion accepts. Default hands out one shared
 * instance, created on first use.
 */
using Brineria.Collections;
using Brineria.Xml;
using BRARIMEX;

namespace Brineria.Game
{
    public class BuildingSettingsXml : XConverter<BuildSettingsEntity>
    {
        public const char FieldDelimiter = ';';
        public const char FieldValueDelimiter = '~';
        public const char FieldEntryDelimiter = ',';
        public const char FieldEntryValueDelimiter = '=';
        public const string Value = "val";
        /// <summary>
        /// Built on the first read of Default, using the "Bxm" root name.
        /// </summary>
        protected static BuildingSettingsXml defaultConverter;

        public BuildingSettingsXml()
            : this("Bxm")
        {
        }

        public BuildingSettingsXml(string name)
            : base((System.Xml.Linq.XName)name)
        {
        }

        public static BuildingSettingsXml Default
        {
            get
            {
                return defaultConverter ?? (defaultConverter = new BuildingSettingsXml());
            }
        }

        public override BuildSettingsEntity ToObject(System.Xml.Linq.XElement xml)
        {
            BuildSettingsEntity entity = new BuildSettingsEntity();
            // A missing attribute gives an empty string, so the loop sees one empty entry and the
            // entity comes back empty.
            string text = (string)xml.Attribute(Value) ?? string.Empty;
            string[] entries = text.Split(FieldDelimiter);
            int n = entries.Length;

            for (int i = 0; i < n; i++)
            {
                string entryString = entries[i];

                if (string.IsNullOrEmpty(entryString)) continue;

                string[] entryPair = entryString.Split(FieldValueDelimiter);
                // Entries without '~' are dropped, and only the first two pieces count, so "a~1~2"
                // stores key "a" with the text "1".
                if (entryPair.Length < 2) continue;
                string key = entryPair[0];
                string valueStr = entryPair[1];
                ValueUnion value;

                // Text that ValueUnion cannot parse is skipped without raising, which leaves that
                // key unset.
                if (ValueUnion.TryParse(valueStr, out value))
                {
                    entity[key] = value;
                }
            }
            return entity;
        }
    }
}
