/*
 * Renders one purchasable entry in the community fale list and forwards its buy click. SetData
 * stores the item and repaints it. A locked item shows a block with the hero icon, required level
 * and lock reason, and an unlocked item shows its price instead. RenderStatic fills the fixed
 * labels, ReleaseResources clears the sprites and price views it set, and ShowCollectAnimation
 * flies one unit of the item from the icon toward the player HUD.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI.uGUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using BRARIMEX.Utility;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using BRARIMEX.Data;
using Brineria.ResourceSystem;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.UIComponents;
using DG.Tweening;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar.Elements
{
    public class CommunityFaleItem : ItemRenderer<ItemEntity>, IStaticRenderer
    {
        /// <summary>
        /// Raised with the current Data when the buy button is clicked; it is called without a null
        /// check, so it must be subscribed before a click.
        /// </summary>
        public Action<ItemEntity> onSelected;

        /// <summary>
        /// Named child lookups for this renderer; they are usable only after InitLinks in
        /// OnInitialize binds them to this game object.
        /// </summary>
        public Links
            _ = new Links();

        /// <summary>
        /// Each property looks up a child by its object name, and the text ones go through
        /// RequireCacheByObject with UIFactory.GetTextFunc.
        /// </summary>
        public class Links : UILinksStore
        {
            public IUIText TitleText
            {
                get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
            }

            public ImageQuick Icon
            {
                get { return GetComponentByObject<ImageQuick>("icon"); }
            }

            public View Strobo
            {
                get { return RequireView<View>("strobo"); }
            }

            public View UnlockedState
            {
                get { return RequireView<View>("unlocked-state"); }
            }

            public AnimatedButton BuyButton
            {
                get { return RequireLinks<AnimatedButton>("buy-button"); }
            }

            public GameEntityCountDataGroup PriceDataGroup
            {
                get { return RequireView<GameEntityCountDataGroup>("price-data-group"); }
            }

            public View LockedState
            {
                get { return RequireView<View>("locked-state"); }
            }

            public IUIText LockText
            {
                get { return RequireCacheByObject<IUIText>("lock-text", UIFactory.GetTextFunc); }
            }

            public ImageQuick HeroIcon
            {
                get { return GetComponentByObject<ImageQuick>("hero-icon"); }
            }

            public IUIText ReputationText
            {
                get { return RequireCacheByObject<IUIText>("reputation-text", UIFactory.GetTextFunc); }
            }

            public IUIText RequiredItemsLabel
            {
                get { return RequireCacheByObject<IUIText>("required-items-label", UIFactory.GetTextFunc); }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Must run before any member of _ is read, including the click subscription just
            // below.
            UILinks.InitLinks(_, gameObject);

            _.BuyButton.SubscribeClick(() => {
                onSelected(Data);
            });

            // Every traced event is also handed to uGUIEventListener.RouteScrollRectEvent.
            EventListener.Trace += (e) => {
                uGUIEventListener.RouteScrollRectEvent(e);
            };
        }

        public void RenderStatic()
        {
            _.RequiredItemsLabel.SetText(TextService.BazaarWidnow.RequiredItems);
            _.BuyButton.Label.SetText(TextService.BazaarWidnow.BuyButton);
        }

        public override void SetData(ItemEntity data)
        {
            base.SetData(data);
            Repaint();
        }

        void Repaint()
        {
            _.TitleText.SetText(Data.Localize());
            GameResources.NextOverrideSprite(_.Icon, Data as IHaveIcon);

            _.Strobo.SetVisible(true);

            // Both state blocks are set from the same IsLocked result, so exactly one of them is
            // visible.
            _.LockedState.SetVisible(Data.IsLocked());
            _.UnlockedState.SetVisible(!Data.IsLocked());

            if(Data.IsLocked())
            {
                _.HeroIcon.TrySetActive(true);
                int level;
                // HeroData returns the circle icon of the item named by the first ProfLevel
                // condition and that condition's level; without such a condition the icon is
                // AssetUri.Empty and the text reads -1.
                GameResources.NextOverrideSprite(_.HeroIcon, Data.HeroData(out level));
                _.ReputationText.SetText(level.ToString());
                // An unmet ProfLevel condition picks the friendship message with that level;
                // otherwise the lock is reported against the item's MinLevel.
                if(Data.IsLockedByFriendshipLevel())
                {
                    _.LockText.SetText(TextService.BazaarWidnow.LockByFriendshipLevel(level));
                }
                else
                {
                    _.LockText.SetText(TextService.BazaarWidnow.LockedByLevel(Data.MinLevel));
                }
            }
            else
            {
                // Price data is set only on the unlocked path; a locked item leaves the price
                // group untouched.
                _.PriceDataGroup.SetData(Data.bazaarPrice);
            }
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            // Passing null clears the override sprites that Repaint set.
            GameResources.NextOverrideSprite(_.Icon, null);
            GameResources.NextOverrideSprite(_.HeroIcon, null);

            // Each price view releases its own resources as well.
            foreach (var curencyView in _.PriceDataGroup.itemViews)
            {
                curencyView.ReleaseResources();
            }
        }

        public void ShowCollectAnimation(ItemEntity item)
        {
            // The burst starts at the icon's centre and ends at the HUD point that
            // GetDestenationPoint gives for this item.
            var iconCenter = BRARIMEX.Utility.UnityTools.CenterPoint(_.Icon.rectTransform);
            var destenation = WindowService.PlayerPropertiesHUD.GetDestenationPoint(item);
            WindowService.FlyResources.Burst(new GameEntityCount(item, 1),
                iconCenter, destenation, 0.15f, 2f, true);
        }
    }
}
