/*
 * Reads two lists from the same document.Root, item collections and items, each through the
 * Default instance of its own converter. Save returns false.
 */
namespace Brineria.Game.Xml {
    using Brineria.Xml;
    using System.Collections.Generic;
    using System;
    using BRARIMEX;
    using Brineria.Game;
    using Brineria.Game.Xml;
    
    [Serializable]
    public class CollectionsXFile : XFile {
		
		public List<ItemEntity> items;
		public List<ItemCollectionEntity> itemCollections;
		
		public CollectionsXFile() {
		}
		
		public override bool Load() {
		    if (itemCollections != null) {
		        itemCollections.Clear();
            }
            else {
                // The starting capacity of 150 only preallocates; the list grows past it as
                // needed.
                itemCollections = new List<ItemCollectionEntity>(150);
            }

		    if (items != null) {
		        items.Clear();
            }
            else {
                // The capacity comes from the collections list, so this block must stay after the
                // one above. On a first Load that is 150 * 3 = 450. If a grown collections list
                // already existed, its larger Capacity is used.
                items = new List<ItemEntity>(itemCollections.Capacity * 3);
            }
            
            // Both converters are given the same root element.
            ItemCollectionXml.Default.ToObjects(document.Root, itemCollections);
		    ItemXml.Default.ToObjects(document.Root, items);
            return true;
		}
		
		public override bool Save() {
		    return false;
		}
    }
}
