/*
 * An item box for an item count: it shows the item's icon. Clicking the box raises FindEvent, and
 * clicking btnBuy raises BuyEvent, each with this box. The event lists come from the owner through
 * their properties, and Start wires the clicks to them.
 */
using UnityEngine;
using UnityEngine.UI;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.ResourceSystem;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIWorkerItemBox : uGUIElement
    {

        protected ItemCount												entity;
        protected readonly Reference 									iconRef;

        protected EventList<System.Action<uGUIWorkerItemBox>>			buyEvent;
        protected EventList<System.Action<uGUIWorkerItemBox>>			findEvent;

        public Text														txtName;
        public Text														txtCount;
        public Text														txtFind;
        public Text														itemCost;
        public Image													icon;
        public uGUIElement												btnBuy;


        public uGUIWorkerItemBox()
        {
            // Created in the constructor. It sets icon.sprite directly rather than an override
            // sprite.
            iconRef = Reference.Create(x => this.icon.sprite = x.AsSprite());
        }

        public EventList<System.Action<uGUIWorkerItemBox>> BuyEvent
        {
            get { return this.buyEvent; }
            set { this.buyEvent = value; }
        }

        public EventList<System.Action<uGUIWorkerItemBox>> FindEvent
        {
            get { return this.findEvent; }
            set { this.findEvent = value; }
        }

        public ItemCount Entity
        {
            get { return this.entity; }
            set { this.reactive.SetProperty(ref entity, value); }
        }

        protected override void Start()
        {
            base.Start();
            // The event list fields are read when the click happens, so the owner can assign them
            // after Start.
            this.Click += x => this.findEvent.Execute(this);
            btnBuy.Click += x => this.buyEvent.Execute(this);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            var item = this.entity.GetItem();
            // An entity with no item requests the default AssetUri.
            GameResources.NextSprite(iconRef, item != null ? item.GetIconPath() : default(AssetUri));
        }
    }
}
