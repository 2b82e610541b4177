/*
 * Reads one world trades config from the document's root using ToFirstObject and a replaceable
 * converter set to the shared one at construction; Save writes nothing.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class WorldTradesConfigXFile : XFile
    {
        public WorldTradesConfigXFile() : base ()
        {
            converter = WorldTradesConfigXml.Default;
        }

        public WorldTradesConfig worldTradesConfig;
        public XDocument xml;
        public XConverter<WorldTradesConfig> converter;

        public override bool Load()
        {
            // Each call replaces the stored config.
            worldTradesConfig = converter.ToFirstObject<WorldTradesConfig>(document.Root);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
