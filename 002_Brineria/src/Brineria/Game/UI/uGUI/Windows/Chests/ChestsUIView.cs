/*
 * Chests window view: it sets the title, fills a fixed data group of chest item views, and relays
 * clicks upward through action fields. Each item view's open and speedup clicks are forwarded to
 * onOpenChestClick and onSpeedupChestClick, and the close button invokes onClose. ChestsUI
 * subscribes to all three actions. OnInitialize must bind the links before it touches the data
 * group or the button.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Chests.Elements;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Chests
{
    public class ChestsUIView : View, IStaticRenderer
    {
        /// <summary>
        /// On Open, Claim button click.
        /// </summary>
        public Action<PlayerChest> onOpenChestClick;
        /// <summary>
        /// Raised with the chest data when an item's speedup button is clicked.
        /// </summary>
        public Action<PlayerChest> onSpeedupChestClick;
        /// <summary>
        /// Raised when the close button is clicked.
        /// </summary>
        public Action onClose;

        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Links are bound to this object's hierarchy before any link property is read below.
            _.InitLinks(gameObject);

            _.ItemsDataGroup.RegisterItemViewHandler += item =>
            {
                item.onOpenClicked += data =>
                {
                    onOpenChestClick(data);
                };
                
                item.onSpeedupClicked += data =>
                {
                    onSpeedupChestClick(data);
                };
            };

            _.CloseButton.SubscribeClick(() =>
            {
                onClose();
            });
        }

        public void RenderStatic()
        {
            _.TitleText.SetText(TextService.ChestsUI.Title);
        }

        /// <summary>
        /// Re-renders the single item view that GetViewBy returns for this chest, without resetting
        /// the rest of the list.
        /// </summary>
        public void UpdateChest(PlayerChest chestData)
        {
            var view = _.ItemsDataGroup.GetViewBy(chestData);
            view.SetData(chestData);
        }

        public void SetChests(IList<PlayerChest> chests)
        {
            _.ItemsDataGroup.SetData(chests);
        }

        /// <summary>
        /// Each item's default-state icon has its sprite override cleared by passing a null icon.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();


            foreach (var item in _.ItemsDataGroup.itemViews)
            {
                GameResources.NextOverrideSprite(item._.EnabledState._.DefaultState._.Icon, (IHaveIcon)null);
            }
        }

        public class Links : UILinksStore
        {
            public IUIText TitleText => RequireCacheByObject<IUIText >("titile-text", UIFactory.GetTextFunc);
            public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button");
            public ChestItemsDataGrpoup ItemsDataGroup => RequireComponentByObject<ChestItemsDataGrpoup>("items-data-group");
        }
    }
}
