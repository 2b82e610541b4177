/*
 * Declares the named child lookups of the collections window: the title text, the close button and
 * the data group that lists collection entries. CollectionUIView binds them to its game object in
 * OnInitialize before reading them.
 */
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Collections.Elements;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public partial class CollectionUIView : View, IStaticRenderer
    {
        public class Links : UILinksStore
        {
            public IUIText TitleText
            {
                get
                {
                    return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);
                }
            }

            public AnimatedButton CloseButton
            {
                get
                {
                    return RequireLinks<AnimatedButton>("close-button");
                }
            }

            /// <summary>
            /// A data group of CollectionItem views, each bound to one CollectionItemData.
            /// </summary>
            public CollectionUIItemsDataGroup ItemsDataGroup
            {
                get
                {
                    return RequireView<CollectionUIItemsDataGroup>("items-data-group");
                }
            }
        }
    }
}
