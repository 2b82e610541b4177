/*
 * Lists StoreItemView entries for buildings. The ConstructionSelectedEvent from each registered
 * item's dispatcher is forwarded to this group's dispatcher, so listeners only need to subscribe
 * here. FocusItem scrolls the list horizontally toward a given construction.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IContext = Brineria.MVCS.IContext;



namespace Brineria.Game.UI.uGUI.Windows.Store
{
	public class StoreItemsDataGroup : DataGroup<StoreItemView, BuildingEntity>
	{
		public readonly Links __ = new Links();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			Brineria.UI.UILinks.InitLinks(__, gameObject);

			RegisterItemViewHandler += item => item.Dispatcher.Subscribe<ConstructionSelectedEvent>().To(Dispatcher);
		}

		public void FocusItem(int constructionId)
		{
			// This is a linear search for the first item with a matching ID. With no match, the
			// index ends at items.Count.
			var constructionIndex = 0;
			for (; constructionIndex < items.Count; constructionIndex++)
				if (items[constructionIndex].ID == constructionId)
					break;


			// The scroll target is one item before the match, clamped at 0, divided by the item
			// count. For 10 items: a match at index 4 gives 3 / 10 = 0.3, a match at index 0 gives
			// 0, and no match gives 9 / 10 = 0.9.
			var itemIndex = Mathf.Max(constructionIndex - 1, 0);
			var n = (float)itemIndex / (float)items.Count;

			__.ScrollPos.HorizontalNormalizedPosition = n;
		}


		public class Links : UILinksStore
		{
			public HorizontalOrVerticalLayoutGroup Layout { get { return GetComponentByObject<HorizontalOrVerticalLayoutGroup>("constructions-layout"); } }
			public ScrollRect Scroll { get { return RequireComponentByObject<ScrollRect>("constructions-views"); } }
			public Project.Game.UI.uGUI.Elements.ScrollRectPos ScrollPos { get { return RequireComponentByObject<Project.Game.UI.uGUI.Elements.ScrollRectPos>("constructions-views"); } }
			public RectTransform InRect { get { return BRARIMEX.Utility.UnityTools.TryRectTransform(this["in-rect"]); } }
			public RectTransform OutRect { get { return BRARIMEX.Utility.UnityTools.TryRectTransform(this["out-rect"]); } }
		}

	}
}
