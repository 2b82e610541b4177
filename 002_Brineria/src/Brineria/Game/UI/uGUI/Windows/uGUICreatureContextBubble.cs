/*
 * Shows a context bubble that lists the items needed for a collection, or a single construction,
 * as uGUICollectionObject3D views cloned from a hidden template. A CloneDiscrete, stepped in every
 * LateUpdate, adds clones until the view count reaches the number of display items (at least one).
 * Each new clone is registered, its events are hooked and the bubble is marked dirty, so OnRepaint
 * assigns data to it. LateUpdate also moves the bubble to its stick point, and clicks on views go
 * to the data's handler or to DefaultOnClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Engine;
using BRARIMEX.UI;
using BRARIMEX.uGUI;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UUID = java.util.UUID;
using UUIDConsts = java.util.UUID.Consts;
using Brineria.Game.AI;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;

using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Windows.Elements;

namespace Brineria.Game.UI.uGUI.Windows
{
	public class uGUICreatureContextBubble : uGUIElement
	{
		public class Linker : UILinksStore
		{
			public GameObject		Scale				{ get { return this["SCALE"]; } }
			public GameObject		Layout				{ get { return this["LAYOUT"]; } }
			public GameObject		ViewSource			{ get { return this["VIEW_SOURCE"]; } }

			public LayoutGroup		LayoutGroup			{ get { return this.GetComponentByObject<LayoutGroup>("LAYOUT"); } }
			public ILayoutController ContentSize		{ get { return this.GetComponent<ILayoutController>("CONTENT_SIZE"); } }
		}

		public readonly Linker				_ = new Linker();

		protected CloneDiscrete				viewCloneAsync;

		protected List<uGUICollectionObject3D> views;

		public uGUICreatureContextBubble() : base() { }

		public CreatureContextBubbleData Data { get { return this.GetLazyViewDataAs<CreatureContextBubbleData>(); } }

		public List<uGUICollectionObject3D> Views { get { return this.views; } }

		protected override void InitializeVisibilityMotion()
		{
			base.InitializeVisibilityMotion();

			// The bubble pops in by scaling from zero to full size over 0.5 s with a back ease,
			// through a driver that reads and writes LocalScale.
			AnonymousMotion motion = this.gameObject.AddComponent<AnonymousMotion>();
			MotionValue<Vector3> mvalue = new MotionValue<Vector3>();
			mvalue.Ease(EaseTools.UseBackEase(motion.Playback.Ease, 0.3f, EasingMode.EaseOut));
			mvalue.to.UseConstant(Vector3.one);
			mvalue.from.UseConstant(Vector3.zero);
			motion.Playback.Options.Duration(0.5f);
			motion.Driver = new AnonymousMotionDriver<Vector3>(mvalue, () => this.LocalScale, (v) => this.LocalScale = v);
			this.visibilityMotions.Add(motion);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(_, gameObject);

			this.views = new List<uGUICollectionObject3D>(3);

			this.viewCloneAsync = new CloneDiscrete()
			{
				Frequency = 1,
				Count = LiveValue.Create<int>(() => views.Count),
				MaxCount = LiveValue.Create<int>(() => Mathf.Max(1, Data.GetDisplayItems().TryGetCount())),
				Source = new UnityCloneableLive(() => _.ViewSource),
			};

			this.viewCloneAsync.OnCreate += OnCreateViewClone;

			this._.Scale.RequireComponent<uGUIRectReferenceScale>(
					(x) =>
					{	
						x.ScaleType = uGUIRectReferenceScale.Scaling.Physical;
						x.adjustDeltaSize = false;
					});

			this.EventListener.Drag += UIGenericEvents.ProcessEvent;

			// The template itself is hidden; only clones are used as views.
			this._.ViewSource.Activate(false);
		}

		protected override void OnRepaint()
		{
			base.OnRepaint();

			IList<ItemCount> displayItems = this.Data.GetDisplayItems();
			BuildingEntity construction = this.Data.Construction;
			PlayerInventory invenroty = this.Data.Player != null ? this.Data.Player.Inventory : null;
			bool anyDone = this.Data.AutoDone;

			if(construction != null)
			{
				// A construction takes the first view only, and every other view is deactivated.
				uGUICollectionObject3D chVW = views.GetByIndex(0);
				if(chVW) chVW.Construction = construction;
				if(chVW) chVW.SetVisible(true);

				for(int i = 1, iEN = views.TryGetCount(); i < iEN; i++)
					views[i].TrySetActive(false);
			}
			else
			{
				this.views.ForEachIndex(
					(i, view) =>
					{
						ItemCount item = displayItems.GetByIndex(i);
						view.Item = item;
						view.Visible = item.GetItem() != null;

						if(item == null) return;
					
						// The done flag is only recomputed when AutoDone is on. For example, 3
						// owned against 5 required gives false, and with no inventory the count is
						// 0.
						if(anyDone)
						{
							int playerCount = invenroty != null ? invenroty.Count(item) : 0;
							view.IsDone = playerCount >= item.Count;
						}
					});
			}

			// Both size and layout are rebuilt after the views change, so the bubble fits its
			// visible content.
			this._.ContentSize.TryRebuild();
			this._.LayoutGroup.TryRebuild();
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			viewCloneAsync.Update();

			LiveValueProxy<Vector3> stickPoint = this.Data.StickPoint;
			if(stickPoint.HasValue)
			{
				Vector3 sp = stickPoint.Value;
				// A zero vector is treated as no position, so the bubble is not snapped to the
				// origin.
				if(sp != default(Vector3)) 
					this.Position = sp;
			}
		}

		protected void OnCreateViewClone(CloneDiscrete source, object clone)
		{
			// A new clone is added to views and then repaint is requested, so its data is filled
			// on the next repaint.
			uGUICollectionObject3D ch = (clone as GameObject).RequireComponent<uGUICollectionObject3D>();
			if(ch == null) return;

			this.views.Add(ch);
			ch.Trace += OnViewEvent;
		
			this.SetDirty();
		}

		protected void OnViewEvent(uGUIElement instance)
		{
			uGUIEventListener sender = instance.EventListener;
			UnityEngine.EventSystems.EventTriggerType eventType = instance.EventType;
			uGUICollectionObject3D view = instance as uGUICollectionObject3D;
			Action<ItemCount> callback;
		
			// Clicks on a collection view pass its item to the callback; every other event goes to
			// generic UI processing.
			switch(eventType)
			{
			case UnityEngine.EventSystems.EventTriggerType.PointerClick:
				if(view == null) break;
				callback = this.Data.OnClick ?? this.DefaultOnClick;
				if(callback != null) callback(view.Item);
				break;
			default:
				UIGenericEvents.ProcessEvent(sender);
				break;
			}
		}

		/// <summary>
		/// If the player owns at least the required count (for example 2 of 2), the finder opens in
		/// the collection layout for this bubble's collection and takes focus. In every other case,
		/// including a missing player or finder, the worker search for the item runs instead.
		/// </summary>
		public void DefaultOnClick(ItemCount item)
		{
			Player p = this.Data.GetPlayer();
			if(p != null)
			{
				PlayerInventory inventory = p.Inventory;
				if(inventory.Count(item) >= item.Count)
				{
					uGUIFinderController wn = WindowService.FinderController;
					if(wn != null)
					{
						wn.Layout = uGUIFinderController.LayoutType.ProfCollection;
						wn.Data.Collection = this.Data.Collection;
						wn.Focus(true);
						return;	
					}
				}
			}
			
			ProfsWindowTools.Mono.FindWorkerItem(this.Data.Collection, item);
		}
	}
}
