/*
 * Binds a list of data items to a list of item views, matched by index. SetData replaces the items
 * and calls UpdateItems. UpdateItems asks the subclass for more views when there are fewer views
 * than items, pushes each item into its view and hides any views left over. Views join the group
 * only through InitItemView, which initializes them, runs the registration handler and appends
 * them. ConstDataGroup takes its views from existing children and cannot add more, while DataGroup
 * finds an item template through links and clones it when it needs more views.
 */
using System;
using System.Collections.Generic;
using Brineria.UI;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.UIComponents
{
	public abstract class GenericDataGroup<TElement, TData> : View where TElement : Component, IView, IItemRenderer<TData>
	{
		/// <summary>
		/// Views are kept in registration order, and view i shows items[i]; views past items.Count
		/// stay in the list, hidden, for later reuse.
		/// </summary>
		public readonly IList<TElement> itemViews = new DynamicArray<TElement>();
		public IList<TData> items = new DynamicArray<TData>();
		
		/// <summary>
		/// Starts as an empty delegate so InitItemView can call it without a null check.
		/// </summary>
		private Action<TElement> _registerItemViewHandler = delegate { };
		public Action<TElement> RegisterItemViewHandler
		{
			get { return _registerItemViewHandler; }
			// Setting the handler replays it on every view already registered, so views created
			// before the assignment are covered too; later views receive it in InitItemView.
			set
			{
				_registerItemViewHandler = value;
				foreach (var itemView in itemViews)
				{
					_registerItemViewHandler(itemView);
				}
			}
		}

		public TElement GetViewBy(TData data)
		{
			// Null data matches nothing; otherwise the first non-null view whose Data equals the
			// argument is returned.
			if(data == null) return null;
			
			foreach (var itemView in itemViews)
			{
				if (itemView == null) continue;
				if(data.Equals(itemView.Data)) return itemView;
			}

			return null;
		}

		public TElement GetViewBy(Func<TElement, bool> checkFunc)
		{
			foreach (var itemView in itemViews)
			{
				if (itemView == null) continue;
				if(checkFunc(itemView)) return itemView;
			}

			return null;
		}

		public virtual void SetData(IList<TData> dataBuffer)
		{
			items.Clear();
			items.AddRange(dataBuffer);

			UpdateItems();
		}

		public virtual void UpdateItems()
		{
			// Example: with 5 items and 3 views, the subclass is asked for 2 more views; with 3
			// items and 5 views the count is negative and the loop is skipped.
			var itemsCount = items.Count - itemViews.Count;
			for (var i = 0; i < itemsCount; i++)
			{
				RequireNewItem();
			}
			
			for (var i = 0; i < items.Count; i++)
			{
				// RequireNewItem may add no view (ConstDataGroup only logs), so items that have no
				// view are skipped.
				if(i >= itemViews.Count) continue;

				var itemView = itemViews[i];
				itemView.Data = items[i];
				itemView.gameObject.SetActive(true);
				itemView.SetData(items[i]);
				itemView.name = "item" + i;
			}

			// Example: with 2 items and 5 views, views 2 to 4 are hidden.
			for (var i = items.Count; i < itemViews.Count; i++)
			{
				itemViews[i].gameObject.SetActive(false);
			}
		}

		protected void InitItemView(TElement view)
		{
			var vv = view as View;
			if(vv != null) vv.Initialize();
			
			RegisterItemViewHandler(view);
			
			itemViews.Add(view);
			
			// Moves the view to the end of its parent's children, so sibling order follows
			// registration order.
			view.transform.SetSiblingIndex(int.MaxValue);
		}

		protected abstract void RequireNewItem();

		protected virtual void SetItemActive(TElement item, bool isActive)
		{
			item.gameObject.SetActive(isActive);
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();

			foreach (var itemView in itemViews)
			{
				var view = itemView as View;
				if (view != null) view.ReleaseResources();
			}
		}
	}

	public class ConstDataGroup<TElement, TData> : GenericDataGroup<TElement, TData> where TElement : Component, IView, IItemRenderer<TData>
	{
		protected override void OnInitialize()
		{
			base.OnInitialize();
			InitializePredefinedItems();
		}

		protected virtual void InitializePredefinedItems()
		{
			// Each object the walk visits gets its TElement through RequireComponent and is
			// registered as a view in visit order.
			var locator = new TransformLevelByLevel(transform, TraverseDepth.SecondLevel);

			while (locator.MoveNext())
			{
				var go = locator.Current.gameObject;
				var render = go.RequireComponent<TElement>();
				
				InitItemView(render);
			}
		}

		protected override void RequireNewItem()
		{
			Debug.LogError("Create new items at const data group not supported!");
		}
	}
	
	public class DataGroup<TElement, TData> : ConstDataGroup<TElement, TData> where TElement : Component, IView, IItemRenderer<TData>
	{
		protected class Linker : UILinksStore
		{
			public TElement Item => RequireComponentByObject<TElement>(ItemViewId);
		}
		
		protected TElement prefab;

		protected readonly Linker _ = new Linker();
		
		protected static readonly string[] ItemViewId = {"ITEM", "item"};

		public bool usePredifinedItems = true;

		protected override void InitializePredefinedItems()
		{
			// The links must be bound first so that _.Item can look up the template under the ITEM
			// or item names.
			UILinks.InitLinks(_, gameObject);
			
			prefab = _.Item;
			
			if(prefab != null)
			{
				// When this is set, every child of the template's parent becomes a view, the
				// template included; otherwise only the template does, and further views are
				// clones of it.
				if(usePredifinedItems)
				{
					var parent = prefab.transform.parent;
					for (int i = 0, len = parent.childCount; i < len; i++)
					{
						var go = parent.GetChild(i);
						var item = go.RequireComponent<TElement>();
						
						InitItemView(item);
					}
				}
				else
				{
					InitItemView(prefab);
				}
			}
		}

		protected override void RequireNewItem()
		{
			// Resolves the template lazily if initialization has not run yet, then clones it and
			// registers the clone as a new view.
			if(prefab == null) InitializePredefinedItems();
			
			InitItemView(prefab.CloneAsIs());
		}
	}
}
