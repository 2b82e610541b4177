/*
 * Turns an element's Setting children into a DynamicConfig whose pack maps each key attribute to a
 * PackValue built from the value attribute. Default hands out one shared instance, created on
 * first read.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Xml
{
    public class BynamicConfigXml : XConverter<DynamicConfig>
    {
        protected static BynamicConfigXml defaultConverter;

		public XName xID = "id";

        public BynamicConfigXml() : this("Settings")
        {
        }

        public BynamicConfigXml(string name) : base(name)
        {
        }

        public static BynamicConfigXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new BynamicConfigXml()); }
        }

        public override DynamicConfig ToObject(XElement xml)
        {
            var obj = new DynamicConfig();
            var settings = xml.Elements("Setting");
            foreach (var setting in settings)
            {
                if (setting == null) continue;
                string pack = (string)setting.Attribute("key");
                // A Setting without a key attribute is skipped. One without a value attribute is
                // still stored, with a PackValue built from null.
                if (pack == null) continue;

                obj.pack[pack] = new PackValue((string)setting.Attribute("value"));
            }
            return obj;
        }
    }
}
