/*
 * Loads trader entities from the document's root into a list with a replaceable converter that
 * starts as the shared trader converter; Save writes nothing and returns false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class TraderEntityXFile : XFile
    {
        public TraderEntityXFile()
        {
            // Set here so Load works without further setup.
            converter = TraderEntityXml.Default;
        }

        public List<TraderEntity> traderEntities;
        public XDocument xml;
        public XConverter<TraderEntity> converter;

        public override bool Load()
        {
            if(traderEntities != null)
                traderEntities.Clear();
            else
                traderEntities = new List<TraderEntity>();

            converter.ToObjects(document.Root, traderEntities);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
