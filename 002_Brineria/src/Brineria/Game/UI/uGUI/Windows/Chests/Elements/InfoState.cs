/*
 * Info panel of an enabled chest slot, holding a back button and the description text that
 * EnabledState fills in.
 */
using Brineria.Game.UI.Symbols;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class InfoState : View
    {
        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            _.InitLinks(gameObject);
        }

        public class Links : UILinksStore
        {
            public AnimatedButton BackButton => RequireLinks<AnimatedButton>("back-button");
            public IUIText DescriptionText => RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc);
        }
    }
}
