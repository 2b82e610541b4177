/*
 * Loads one wildlife config from the document's root through ToFirstObject with a public converter
 * preset to the shared one; Save returns false.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class WildLifeConfigXFile : XFile
    {
        public WildLifeConfigXFile() : base ()
        {
            converter = WildLifeConfigXml.Default;
        }

        public WildLifeConfig wildLifeConfig;
        public XDocument xml;
        public XConverter<WildLifeConfig> converter;

        public override bool Load()
        {
            // Overwrites any config from an earlier Load.
            wildLifeConfig = converter.ToFirstObject<WildLifeConfig>(document.Root);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
