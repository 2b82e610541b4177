/*
 * A context button for an item on sale: it shows the item's icon and localized name. A click asks
 * the owning window to launch an export contract for that item. The sale is kept in view data, and
 * setting it shows or hides the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using BRARIMEX;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.Game.UI.Symbols;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUITradeContextButton : uGUIElement
    {
        public class Links : AnimatedButton
        {
        }
        /// <summary>
        /// Receives the export request on click, so it must be assigned before the button is
        /// clicked.
        /// </summary>
        public uGUIConstructionContextButtons	window;
        public readonly Links					_				= new Links();
        protected Reference 					iconRef;


        public uGUITradeContextButton()
        { }

        public ItemEntity Sale
        {
            get { return this.viewData.GetObject("Sale") as ItemEntity; }
            set {
                ViewData["Sale"] = value;
                gameObject.SetActive(value != null);
            }
        }

        protected override void OnInitialize()
        {
            iconRef = Reference.Create(x => uGUITools.SetOverrideSprite(_.Icon, x.AsSprite()));
            this._.InitLinks();
            base.OnInitialize();

            this.EventListener.AddEvent(EventTriggerType.PointerClick, OnPointerClick);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            ItemEntity entity;
            var sale = Sale;
            (sale != null ? (GameEntity)sale : GameEntity.Void).As<ItemEntity>(out entity);
            GameResources.NextSprite(iconRef, (IHaveIcon)entity);

            // The label is set to null when no item entity was extracted.
            _.Label.SetText(entity != null ? Lang.GetText(entity.Name) : null);
        }

        void OnPointerClick(uGUIEventListener source)
        {
            // Passes the current Sale, as read from view data at click time.
            window.LaunchExportContract(Sale);
        }
    }
}
