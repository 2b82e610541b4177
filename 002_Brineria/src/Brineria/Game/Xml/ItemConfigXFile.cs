/*
 * Fills a list of item config entities from the document's root using the shared item config
 * converter; Save writes nothing and returns false, so the type is load-only.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class ItemConfigXFile : XFile
    {
        public ItemConfigXFile()
        {
        }

        public List<ItemConfigEntity> itemConfigs;
        public XDocument xml;

        public override bool Load()
        {
            // An existing list is emptied and refilled, so a reload replaces its contents.
            if(itemConfigs != null)
                itemConfigs.Clear();
            else
                itemConfigs = new List<ItemConfigEntity>();

            var converter = ItemConfigEntityXml.Default;
            converter.ToObjects(document.Root, itemConfigs);

            return true;
        }

        public override bool Save()
        {
            return false;
        }
    }
}
