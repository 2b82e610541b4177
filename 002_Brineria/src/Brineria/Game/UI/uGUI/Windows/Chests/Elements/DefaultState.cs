/*
 * Default face of an enabled chest slot: the chest icon, an info button and the time labels. Setup
 * shows the time labels only while the chest is not ready to open. It writes the full unlock
 * duration only when the chest is not opening; while it is opening, EnabledState overwrites the
 * same text with the live countdown.
 */
using Brineria.Game.UI.Symbols;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class DefaultState : View, IStaticRenderer
    {
        public readonly Links _ = new Links();
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            _.InitLinks(gameObject);
        }

        public void RenderStatic()
        {
            _.TimeRequiredLabel.SetText(TextService.ChestsUI.RequiredTime);
        }

        public void Setup(PlayerChest data)
        {
            GameResources.NextOverrideSprite(_.Icon, data.ChestEntity.Item);
            
            // A chest that is ready to open hides both time labels.
            var active = !data.IsReadyToOpen;
            (_.TimeRequiredLabel as Component).TrySetActive(active);
            (_.TimeText as Component).TrySetActive(active);
            
            // While the chest is opening, this text is left alone, because EnabledState keeps it
            // updated with the remaining time.
            if (data.IsOpening == false)
            {
                _.TimeText.SetText(TextService.Formatters.GetTimeLeft(data.ChestEntity.unlockTime));
            }
        }

        public class Links : UILinksStore
        {
            public AnimatedButton InfoButton => RequireLinks<AnimatedButton>("info-button");
            /// <summary>
            /// The icon uses a non-requiring lookup, unlike the other links here.
            /// </summary>
            public ImageQuick Icon => GetComponentByObject<ImageQuick>("icon");
            public IUIText TimeRequiredLabel => RequireCacheByObject<IUIText>("time-required-label", UIFactory.GetTextFunc);
            public IUIText TimeText => RequireCacheByObject<IUIText>("time-text", UIFactory.GetTextFunc);
        }
    }
}
