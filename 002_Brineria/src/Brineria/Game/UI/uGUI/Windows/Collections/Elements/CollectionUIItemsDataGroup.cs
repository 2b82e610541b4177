/*
 * Binds CollectionItemData entries to CollectionItem views in the collections list.
 */
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.Collections.Elements
{
    public class CollectionUIItemsDataGroup : DataGroup<CollectionItem, CollectionItemData>
    {
    }
}
