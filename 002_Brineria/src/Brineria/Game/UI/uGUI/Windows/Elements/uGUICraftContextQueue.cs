/*
 * Shows the construction building's contract queue as a row of slot views. At initialization it
 * takes every direct child of the container as a slot, indexes it and names it. On each repaint it
 * works out how many slots the queue needs, binds that many slots to the queue and hides the rest.
 * A property watch on the queue marks the view dirty when the queue changes. DropTarget gives the
 * first slot's icon position, or the window's position when there are no slots.
 */
using System.Linq;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
	/// <summary>
	/// Represents the placing queue as list.
	/// </summary>
	public class uGUICraftContextQueue : uGUIElement
	{
		#region Links

		public class Linker : UILinksStore
		{
			public GameObject SlotsPanel { get { return this["SLOTS-PANEL"]; } }
			public GameObject SlotContainer { get { return this["CONTAINER"]; } }
			public uGUICraftContextSlotView SlotView { get { return RequireComponentByObject<uGUICraftContextSlotView>("SLOT-VIEW"); } }
		}

		public readonly Linker @_ = new Linker();
		#endregion

		#region RunTime Data

		protected PlayerContractQueue queue;

		protected BRARIMEX.Reactive.PropertyWatch queueContractWatch;

		/// <summary>
		/// All data slot views.
		/// </summary>
		public DynamicArray<uGUICraftContextSlotView> slotViews;

		/// <summary>
		/// Used slot views
		/// </summary>
		public int size;

		/// <summary>
		/// Reference to the parent window.
		/// </summary>
		public uGUICraftContextWindow window;

		public ILiveValue<Vector2> DropTarget;

		#endregion

		/// <summary>
		/// Perform one time initialization
		/// </summary>
		protected override void OnInitialize()
		{
            slotViews = new DynamicArray<uGUICraftContextSlotView>();
			// Created without a subject; UpdateSlotViewsData points it at the current queue on
			// every repaint.
			queueContractWatch = PlayerObjectExtensions.PeekContact(null, OnQueueContractUpdate, false);
			DropTarget = new FunctionValue<Vector2>(() =>
			{
				// Uses the first collected slot, whether or not it is currently shown.
				uGUICraftContextSlotView maybe = slotViews.FirstOrDefault();
				if (maybe != null)
				{
					return (Vector2)maybe.@_.Icon.TryRectTransform().GetScreenPosition(true);
				}
				return window.viewPositionRef.Value;
			});
			UILinks.InitLinks(@_, gameObject);
			base.OnInitialize();
			InitSlots();
		}

        private void InitSlots()
		{
            // Only direct children of the container become slots.
            TransformLevelByLevel traverser = new TransformLevelByLevel(@_.SlotContainer.transform, TraverseDepth.Children);

            while (traverser.MoveNext())
            {
                GameObject go = traverser.Current.gameObject;
                uGUICraftContextSlotView view = go.RequireComponent<uGUICraftContextSlotView>();
                InitSlotView(view);
            }
		}

        #region Updates

		protected override void OnEnable()
		{
			base.OnEnable();
			if (initialized)
			{
				Repaint();
			}
		}

        protected override void OnRepaint()
		{
            base.OnRepaint();
            UpdateSlotViewsData();
            UpdateSlotViewsLayout();
			// Rebuilds the layout at once, so the new number of active slots is sized in the same
			// frame.
			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(@_.GameObject.TryRectTransform());
		}

		private void OnQueueContractUpdate(object x, System.ComponentModel.PropertyChangedEventArgs e)
		{
            SetDirty();
		}


		/// <summary>
		/// Initialize/Link to the slot view (one time process).
		/// </summary>
		/// <param name="view"></param>
		private void InitSlotView(uGUICraftContextSlotView view)
		{
			if (!view)
			{
				return;
			}
			view.window = window;
			// The index is the slot's position in the list, and its name counts from 1, as in
			// slot-view-1.
			view.index = slotViews.size;
			view.name = string.Format("slot-view-{0:0}", view.index+1);
			slotViews.Add(view );
		}

		/// <summary>
		/// Update the slot views data.
		/// </summary>
		private void UpdateSlotViewsData()
		{
			// Reset first and detach the watch, so a missing builder or queue leaves nothing
			// watched and no slots in use.
			size = 0;
			queue = null;
			queueContractWatch.SetSubject(queue, false);

			PlayerBuilding builder = window.Data.Construction;
			if (builder == null)
			{
				return;
			}

			queue = builder.contractQueue;
			queueContractWatch.SetSubject(queue, false);
			if (queue == null)
			{
				return;
			}

			if (queue.MaxCapacity <= 1)
			{
				size = 0;
			}
			else
			{
				// Shows one slot beyond the current capacity, capped at the maximum. Example:
				// capacity 2 and maximum 5 give 3; capacity 5 and maximum 5 give 5; capacity 0
				// gives 1.
				size = BRARIMEXMath.Min(queue.Capacity + 1, queue.MaxCapacity);
			}
		}

		private void UpdateSlotViewsLayout()
		{
			// A single slot, or none, hides the whole panel.
			@_.SlotsPanel.Activate(size > 1);
			if (size <= 1)
			{
				return;
			}

			if (slotViews.size < size)
			{
				Debug.LogError("Can't instantiate slot view");
			}

			for (int i = 0; i < size; ++i)
			{
				uGUICraftContextSlotView view = slotViews.array[i];
				view.queue = queue;
				view.SetDirty();
				view.SetActive(true);
			}


			for (int i = size; i < slotViews.size; ++i)
			{
				uGUICraftContextSlotView view = slotViews.array[i];
				view.SetActive(false);
            }
        }
        #endregion

        #region UI Effects

		/// <summary>
		/// Only visible slots with an animator get the show flag.
		/// </summary>
		public void Show(bool isShowed)
		{
			foreach (uGUICraftContextSlotView view in slotViews)
			{
				if (view != null && view.Visible && view.@_.Animator != null)
				{
					view.@_.Animator.SetBool("show", isShowed);
                }

			}
		}

		public void ReleaseResources()
		{
			foreach (uGUICraftContextSlotView view in slotViews)
			{
				view.ReleaseResources();
			}
		}

		#endregion
	}
}
