/*
 * Reads one village trades config from the document's root with ToFirstObject, using a public
 * converter preset to the shared one; Save returns false.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class VillageTradesConfigXFile : XFile
    {
        public VillageTradesConfigXFile() : base ()
        {
            converter = VillageTradesConfigXml.Default;
        }

        public VillageTradesConfig villageTradesConfig;
        public XDocument xml;
        public XConverter<VillageTradesConfig> converter;

        public override bool Load()
        {
            // Each Load overwrites the previous value.
            villageTradesConfig = converter.ToFirstObject<VillageTradesConfig>(document.Root);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
