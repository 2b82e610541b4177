namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
	using System;
	using System.Collections.Generic;
	using Brineria;
	using Brineria.Game;
	using Brineria.Game.IAP;
	using Brineria.Game.UI;
	using Brineria.Game.UI.uGUI.Windows.BankWindow;
	using Brineria.MVCS;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using BRARIMEX.ServiceLocation;

	/// <summary>
	/// What the bank shows: the payments of each tab and the store products behind them. The store
	/// is asked for its products once a run; fetched stays set after they arrive.
	/// </summary>
	public class BankWindowData : UIViewData
	{
		public static bool fetched;

		/// <summary>
		/// Runs each time a product fetch started by this data completes.
		/// </summary>
		public Action fetchComplete;

		protected IFuture fetching;

		protected static readonly Comparison<PaymentBountyEntity> bySortIdDescending = (x, y) => y.sortId.CompareTo(x.sortId);

		protected static IStoreService Store
		{
			get { return Context.Game != null ? Context.Game.Get<IStoreService>() : null; }
		}

		public void Initialize()
		{
			if (fetched || fetching != null)
			{
				return;
			}

			var store = Store;
			if (store == null)
			{
				return;
			}

			fetching = store.FetchProducts();
			fetching.Done(() =>
			{
				fetched = true;
				if (fetchComplete != null)
				{
					fetchComplete();
				}
			});
		}

		/// <summary>
		/// Null for a payment in coins or while the store has not listed the product.
		/// </summary>
		public IStoreProduct GetProduct(PaymentBountyEntity payment)
		{
			if (payment == null || !payment.IsIAP)
			{
				return null;
			}

			return Store.GetProductByID(payment.SKU);
		}

		/// <summary>
		/// The offers tab lists the payments of the player's active offers; the coin and money tabs
		/// list the enabled bank payments of that tab whose conditions the player meets. Both come
		/// sorted by descending sort id.
		/// </summary>
		public void GetPaymentsFor(BankTabId tab, DynamicArray<PaymentBountyEntity> buffer)
		{
			var player = GameService.ActivePlayer;
			var payments = new List<PaymentBountyEntity>();

			if (tab == BankTabId.Offers)
			{
				if (player != null)
				{
					foreach (var offer in player.Offers.ActiveOffers)
					{
						var entity = offer.Entity;
						if (entity != null && entity.Enabled)
						{
							payments.Add(entity.OfferPayment);
						}
					}
				}
			}
			else if (GameData.BankIAPs != null)
			{
				foreach (var payment in GameData.BankIAPs)
				{
					if (payment != null && payment.enabled && payment.packTab == (int)tab && Satisfies(payment, player))
					{
						payments.Add(payment);
					}
				}
			}

			payments.Sort(bySortIdDescending);
			for (int i = 0; i < payments.Count; i++)
			{
				buffer.Add(payments[i]);
			}
		}

		private static bool Satisfies(PaymentBountyEntity payment, Player player)
		{
			if (payment.conditions == null)
			{
				return true;
			}

			for (int i = 0; i < payment.conditions.size; i++)
			{
				var condition = payment.conditions.array[i];
				if (condition != null && (player == null || !condition.Satisfy(player)))
				{
					return false;
				}
			}

			return true;
		}
	}
}
