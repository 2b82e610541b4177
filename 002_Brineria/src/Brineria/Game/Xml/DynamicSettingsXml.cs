/*
 * Converts an FBC element into a DynamicSettingsEntity holding one game settings entry plus a list
 * of building settings. Each part goes to the Default converter of GameSettingsXml or
 * BuildingSettingsXml.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class DynamicSettingsXml : XConverter<DynamicSettingsEntity>
    {
        protected static DynamicSettingsXml defaultConverter;

        public DynamicSettingsXml() : this("FBC")
        {
        }

        protected DynamicSettingsXml(string name) : base(name)
        {
        }

        public static DynamicSettingsXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new DynamicSettingsXml()); }
        }

        public override DynamicSettingsEntity ToObject(XElement xml)
        {
            // If no game settings come back from the element, a new GameSettingsEntity is used, so
            // settings is not left null.
            var obj = new DynamicSettingsEntity
            {
                settings = GameSettingsXml.Default.ToFirstObject(xml) ?? new GameSettingsEntity(),
            };
            BuildingSettingsXml.Default.ToObjects(xml, obj.buildSettings);
            return obj;
        }

        public override XElement ToXml(DynamicSettingsEntity value)
        {
            // Game settings take slot 0 and building settings follow in list order: with two
            // building settings, count is 3 and slots 1 and 2 take entries 0 and 1.
            int count = value.buildSettings.Count + 1;
            object[] objs = new object[count];
            objs[0] = GameSettingsXml.Default.ToXml(value.settings);
            for (int i = 1; i < count; i++)
                objs[i] = BuildingSettingsXml.Default.ToXml(value.buildSettings[i - 1]);
            return new XElement(XName, objs);
        }
    }
}
