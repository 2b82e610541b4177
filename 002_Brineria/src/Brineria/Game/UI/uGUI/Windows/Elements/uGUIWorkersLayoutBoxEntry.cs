/*
 * An entry showing the award item of an item collection: its icon, its localized name, and how
 * many the player holds. A click raises a serialized UnityEvent carrying this entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BRARIMEX;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using Brineria.ResourceSystem;
using Object = UnityEngine.Object;
using Brineria.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
	[DisallowMultipleComponent()]
	public class uGUIWorkersLayoutBoxEntry : uGUIElement
	{
		/// <summary>
		/// A concrete subclass of the generic UnityEvent, so Unity can serialize it and show it in
		/// the inspector.
		/// </summary>
		[Serializable()]
		protected class BoxEvent : UnityEvent<uGUIWorkersLayoutBoxEntry>
		{
		}

		protected ItemCollectionEntity			collection;
		public Text								txtName;
        public Text								txtCount;
        public Image							icon;

        protected readonly Reference				iconRef;
        [SerializeField()]
        protected BoxEvent						boxClickEvent = new BoxEvent();

        public uGUIWorkersLayoutBoxEntry()
        {
			iconRef = Reference.Create(x => uGUITools.SetOverrideSprite(icon, x.AsSprite()));
		}

        public UnityEvent<uGUIWorkersLayoutBoxEntry> BoxClickEvent { get { return boxClickEvent; } }

		// Hacky way
		public IProfsWindow Window { get; set; }

		public ItemCollectionEntity Collection
		{
			get { return collection; }
			set { reactive.SetProperty(ref collection, value); }
		}

		protected override void Start()
		{
			base.Start();
			// Forwards list clicks to OnClick, which callers can also invoke directly.
			EventListener.Click += x => OnClick();
        }

		public void OnClick()
		{
            if(boxClickEvent != null)
			    boxClickEvent.Invoke(this);
		}

        protected override void OnRepaint()
        {
            base.OnRepaint();

			// A missing collection or award gives no item. The icon is then requested with an
			// empty path, and the texts keep their previous values.
			var item = collection != null && collection.Award != null ? collection.Award.Item.AsItem() : null;
			GameResources.NextSprite(iconRef, item != null ? item.GetIconPath() : AssetUri.Empty);

			if(item == null)
				return;

			// The held count comes from the player inventory reached through Window. Window must
			// be set before a repaint with a non-null item.
			var inventory = Window.Data.Player.Inventory;
			var count = inventory.Count(item);

			txtName.text	    = Lang.GetText(item.Name);
            txtCount.text		= string.Format("x{0}", count);
        }
	}
}
