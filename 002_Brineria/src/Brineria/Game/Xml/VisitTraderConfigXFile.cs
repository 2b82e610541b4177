/*
 * Reads one visit-trader config from the document's root via ToFirstObject and a replaceable
 * converter that defaults to the shared one; Save writes nothing.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class VisitTraderConfigXFile : XFile
    {
        public VisitTraderConfigXFile() : base ()
        {
            converter = VisitTraderConfigXml.Default;
        }

        public VisitTraderConfig visitTradersConfig;
        public XDocument xml;
        public XConverter<VisitTraderConfig> converter;

        public override bool Load()
        {
            // Each Load replaces the earlier config object.
            visitTradersConfig = converter.ToFirstObject<VisitTraderConfig>(document.Root);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
