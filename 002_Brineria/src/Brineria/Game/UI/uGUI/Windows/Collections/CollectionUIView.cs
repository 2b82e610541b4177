/*
 * Collections window view: it binds its links, lists the collection entries, and forwards each
 * entry's exchange click and the close button to onCollectionExchangeClick and onClose. After an
 * exchange it can play a fly-out of the awarded resources. Both actions are invoked without null
 * checks, so the owner must assign them before the window is used.
 */
using UnityEngine;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Collections.Elements;
using System;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public partial class CollectionUIView : View, IStaticRenderer
    {
        public Action<CollectionItemData> onCollectionExchangeClick;
        public Action onClose;

        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();


            this._.InitLinks(gameObject);
            this._.ItemsDataGroup.EventListener.EventRoute = EventRouting.Bubble;

            // Each item view is hooked as the group registers it, so entries created later also
            // forward their exchange clicks.
            this._.ItemsDataGroup.RegisterItemViewHandler += delegate(CollectionItem item)
                {
                    item.onExchangeClick += delegate(CollectionItemData data)
                        {
                            onCollectionExchangeClick(data);
                        };
                };

            this._.CloseButton.SubscribeClick(() =>
                {
                    onClose();
                });
        }

        public void RenderStatic()
        {
            this._.TitleText.SetText(TextService.CollectionUIs.CollctionsTitle);
        }

        /// <summary>
        /// The burst starts at the centre of the matching entry's main reward icon, or at
        /// Vector3.zero when no entry shows this collection. Each outcome item then flies to its
        /// own HUD destination point.
        /// </summary>
        public void ShowExchangeAnimation(ItemCollectionEntity collection)
        {
            Vector3 centerPoint = Vector3.zero;
            foreach(var item in this._.ItemsDataGroup.itemViews)
            {
                if(item.Data.collection == collection)
                {
                    centerPoint = item._.MainReward.Icon.rectTransform.CenterPoint();
                    break;
                }
            }

            var windowService = WindowService.FlyResources;
            var reward = DynamicArray<GameEntityTransfer>.Lazy.Get();
            collection.Award.GetOutcome(reward);

            foreach(var resource in reward)
            {
                var destPoint = WindowService.PlayerPropertiesHUD.GetDestenationPoint(resource.item.entity);
                windowService.Burst(resource.item, centerPoint, destPoint, 0.15f, 2, true);
            }

        }

        public void SetupCollections(System.Collections.Generic.IList<CollectionItemData> collections)
        {
            this._.ItemsDataGroup.SetData(collections);
        }

        /// <summary>
        /// Releases every item view in the group, active or not.
        /// </summary>
        public override void ReleaseResources()
        {
            foreach(var item in this._.ItemsDataGroup.itemViews)
            {
                item.ReleaseResources();
            }
        }
    }
}
