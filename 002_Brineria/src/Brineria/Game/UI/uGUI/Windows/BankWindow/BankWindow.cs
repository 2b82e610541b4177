/*
 * Opening initialises the data, ties the purchase-complete handler through the disposer so closing
 * unties it, and selects the requested tab before the first render. Tab switches and data fetches
 * both rerender through UpdateView, which pairs each payment of the active tab with its product.
 * Each callback is cleared before it runs, so it fires at most once per assignment.
 */
using System;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Collections;
using Project.Game.Commands;

namespace Brineria.Game.UI.uGUI.Windows.BankWindow
{
	/// <summary>
	/// Bank mediator: opens on TabToSelect, lists the tab's payments, and starts a purchase for the
	/// item picked. Closing calls onCancel; a completed purchase calls onConfirm.
	/// </summary>
	public class BankWindow : UIMediator<BankWindowView>, IBankWindow, IBackTouchReceiver
	{
		public BankTabId TabToSelect = BankTabId.Coins;

		public Action onCancel;
		public Action onConfirm;

		/// <summary>
		/// None until the first opening; while it is None, UpdateView does nothing.
		/// </summary>
		protected BankTabId activeTab = BankTabId.None;

		public BankWindowData Data
		{
			get { return GetLazyViewDataAs<BankWindowData>(); }
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			Data.fetchComplete += UpdateView;
			view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
			view.Dispatcher.Tie<BankItemSelectedEvent>(ItemClickHandler);
			view.TabGroup.group.onTabSelected += tab => SelectTab(tab.tabId);
		}

		protected override void OnOpened()
		{
			base.OnOpened();

			Data.Initialize();
			disposer.Add(Context.Game.Tie(PaymentEvents.PURCHASE_COMPLETE, PurchaseCompleteHandler));

			// Set before the tab group selects it, so if the group reports the selection,
			// SelectTab sees the same tab and returns early; UpdateView then renders once.
			activeTab = TabToSelect;
			view.TabGroup.SelectTab(TabToSelect, true);
			UpdateView();
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			disposer.Clear();
		}

		/// <summary>
		/// Forgets the callbacks of the previous opening.
		/// </summary>
		public void Clenup()
		{
			onCancel = null;
			onConfirm = null;
		}

		public void UpdateView()
		{
			if (!initialized || activeTab == BankTabId.None)
			{
				return;
			}

			// Borrowed from a shared pool and handed back at the end, once the view and tabs have
			// been updated.
			var payments = DynamicArray<PaymentBountyEntity>.Lazy.Get();
			var elements = DynamicArray<BankWindowElementData>.Lazy.Get();

			Data.GetPaymentsFor(activeTab, payments);
			for (int i = 0; i < payments.size; i++)
			{
				elements.Add(new BankWindowElementData(payments.array[i], Data.GetProduct(payments.array[i])));
			}

			view.UpdateItems(elements, activeTab);
			view.TabGroup.UpdateTabs(Data);

			DynamicArray<BankWindowElementData>.Lazy.Return(ref elements);
			DynamicArray<PaymentBountyEntity>.Lazy.Return(ref payments);
		}

		protected void SelectTab(BankTabId tabId)
		{
			if (activeTab == tabId)
			{
				return;
			}

			activeTab = tabId;
			UpdateView();
		}

		private void ItemClickHandler(BankItemSelectedEvent evt)
		{
			PaymentEvents.DO_PURCHASE.Emit(new PaymentEvents
			{
				payment = evt.item,
				paymentType = activeTab
			});
		}

		private void PurchaseCompleteHandler()
		{
			// Cleared before the call, so a callback that leads to another purchase completion
			// cannot run it twice.
			var confirm = onConfirm;
			onConfirm = null;
			if (confirm != null)
			{
				confirm();
			}
		}

		private void CloseHandler()
		{
			// Closes before running onCancel, which is cleared first so it fires once per
			// assignment.
			this.Close(true);

			var cancel = onCancel;
			onCancel = null;
			if (cancel != null)
			{
				cancel();
			}
		}

		public void OnBackTouched()
		{
			CloseHandler();
		}
	}
}
