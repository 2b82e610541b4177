/*
 * Data and mediator for the locked territory popup. The caller fills the data struct before
 * opening. OnOpened pushes it into the view and hides the HUD through a ticket that OnClosed
 * releases. Buying runs a price-only exchange whose success unlocks the territory and closes the
 * window; the close button, a back touch and loss of focus also close it.
 */
using System;
using Brineria;
using Brineria.Automation;
using Brineria.Game;
using Brineria.Game.Actions;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Project.Game.Commands;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.Controllers;

namespace Brineria.Game.UI.uGUI.Windows.Territory
{
	public struct TrritoryLockedViewData
	{
		private bool
		  _isVoid;

		public string
		  title,
		  description;

		public GameEntityCount
		  cost;

		public string
		  buttonLabel;

		public bool
		  hasButton;

		public TerritoryEntity
		  territory;

		/// <summary>
		/// Only this property produces a void value; default(TrritoryLockedViewData) has IsVoid
		/// false.
		/// </summary>
		public static TrritoryLockedViewData Void
		{
			get
			{
				return new TrritoryLockedViewData()
				{
				  _isVoid = true
				};
			}
		}

		public bool IsVoid
		{
			get { return _isVoid; }
		}
	}

	public class LockedTerritoryWindow : UIMediator<LockedTerritoryView>, IBackTouchReceiver
	{
		public TrritoryLockedViewData data;

		protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			view.Dispatcher.Tie(UIEvents.CLOSE, () => this.Close(true));
			view.Dispatcher.Tie(LockedTerritoryView.BUY_BUTTON_CLICK, BuyButtonClickHandler);
		}

		private void BuyButtonClickHandler()
		{
			Deal deal = Deal.PriceOnly(data.cost);

			new Exchange<TerritoryEntity>()
			  .Context(data.territory)
			  .Deal(deal)
			  .Success(context =>
			  {
				// Tells the unlock call whether the price was paid in coins.
				var isCoins = data.cost.entity == GameEntity.Coins;
				var result = WindowTools.territory.UnlockTerritory(data.territory, isCoins);

				// A negative result is only logged; the window closes either way.
				if (result < 0)
					Debug.LogError("Can't unlock territory, error: " + result);

				this.Close(true);
			  })
			  .ResolveNew();
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			base.OnLostFocus(scope);

			this.Close(true);
		}

		protected override void OnOpened()
		{
			base.OnOpened();

			view.UpdateView(data);

			notVisibleHud.IsActive = true;
		}

		protected override void OnClosed()
		{
			base.OnClosed();

			notVisibleHud.IsActive = false;
		}

		public override bool IsAutomationAvailable()
		{
			// Automation also needs the buy button to be active in the hierarchy, so popups
			// without a price button are skipped.
			return this.Visible && this.view.@_.BuyButton.GameObject.activeInHierarchy;
		}

		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
		{
			var concreteButtonClick
			 = windowUnit.concreteButtonClick.UseButton(this.view.@_.BuyButton.GameObject);

			// The click is executed at once, before the action is returned.
			concreteButtonClick.Execute(actor);

			return concreteButtonClick;
		}

		public void OnBackTouched()
		{
			this.Close(true);
		}
	}
}
