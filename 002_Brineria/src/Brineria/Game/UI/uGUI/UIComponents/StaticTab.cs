/*
 * Tabs coordinate selection through dispatcher events. A clicked StaticTab emits ON_SELECTED
 * carrying itself. The TabGroupController that registered the tab then calls SelectTab, which
 * emits UNSELECTED on the previous tab and SELECTED on the new one. Each StaticTab reacts by
 * showing its enabled or its disabled object. TabGroup adds a typed callback and a typed accessor
 * for the selected tab.
 */
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.UIComponents
{
	public class StaticTab : View
	{
		public readonly Links _ = new Links();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			UILinks.InitLinks(_, gameObject);
			
			EventListener.AddEvent(EventTriggerType.PointerClick, ItemClickHandler);
			
			// These subscriptions react to the events SelectTab emits on this tab's own
			// dispatcher.
			Dispatcher.Subscribe(TabEvent.SELECTED).ToAction(Select);
			Dispatcher.Subscribe(TabEvent.UNSELECTED).ToAction(Deselect);
		}

		private void ItemClickHandler(uGUIEventListener listener)
		{
			Dispatcher.Emit(new TabEvent{tab = this }, TabEvent.ON_SELECTED);
		}

		public void Deselect()
		{
			SetSelection(false);
		}

		public void Select()
		{
			SetSelection(true);
		}

		private void SetSelection(bool isSelected)
		{
			_.Enabled.Activate(isSelected);
			_.Disabled.Activate(!isSelected);
		}

		public class Links : UILinksStore
		{
			public IUIText Label => RequireCacheByObject<IUIText>("label", UIFactory.GetTextFunc);
			public UnityEngine.GameObject Enabled => this["enabled"];
			public UnityEngine.GameObject Disabled => this["disabled"];
		}
	}
	
	public class TabGroup<TTabType> : TabGroupController
	{
		public System.Action<TTabType> onTabSelected = delegate { };

		protected override void OnTabSelected(IView tab)
		{
			base.OnTabSelected(tab);
			// The cast through object lets any IView become TTabType, and it throws
			// InvalidCastException if the tab is not one.
			onTabSelected((TTabType)(object)tab);
		}

		public TTabType SelectedTab => (TTabType)(object)selectedTab;
	}

	public class TabGroupController
	{
		protected IView selectedTab;

		public DynamicArray<IView> tabs = new DynamicArray<IView>();
		
		public void RegisterTab(IView tab)
		{
			tabs.Add(tab);
			
			// Listens on the tab's own dispatcher, which is where StaticTab emits ON_SELECTED when
			// clicked.
			tab.Dispatcher.Tie<TabEvent>(TabEvent.ON_SELECTED, OnTabSelectedHandler);
		}

		private void OnTabSelectedHandler(TabEvent evt)
		{
			SelectTab(evt.tab);
		}

		public void SelectTab(IView newTab, bool force = false)
		{
			// newTab must be non-null because Equals is called on it; force re-emits SELECTED for
			// a tab that is already selected.
			if(newTab.Equals(selectedTab) && !force) return;
			
			if(selectedTab != null) selectedTab.Dispatcher.EmitID(TabEvent.UNSELECTED);
			selectedTab = newTab;
			
			selectedTab.Dispatcher.EmitID(TabEvent.SELECTED);
			OnTabSelected(selectedTab);
		}

		protected virtual void OnTabSelected(IView tab)
		{
		}
	}

	public struct TabEvent
	{
		public static readonly EventID SELECTED = (EventID)"Select";
		public static readonly EventID UNSELECTED = (EventID)"Unselect";
		public static readonly EventID ON_SELECTED = (EventID)"OnSelected";
		
		public IView tab;
	}
}
