/*
 * Turns the category item views into tabs. Each item view that the group registers is added to the
 * TabGroup. When the TabGroup reports a selected tab, this group emits a CategoryEvent that
 * carries that tab's category.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
	public class StoreCategoriesTabGroup : DataGroup<StoreCategoriesItemView, ConstructionsWindowTools.Category>
	{
		public readonly TabGroup<StoreCategoriesItemView> tabs = new TabGroup<StoreCategoriesItemView>();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			RegisterItemViewHandler += (item) => tabs.RegisterTab(item);

			tabs.onTabSelected += EmitCategotySelected;
		}

		void EmitCategotySelected(StoreCategoriesItemView tab)
		{
			Dispatcher.Emit(new CategoryEvent() { selected = tab.Data });
		}
	}
}
