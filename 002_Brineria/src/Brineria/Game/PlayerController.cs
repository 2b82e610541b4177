/*
 * Appends each successful in-app purchase to the active player's payment history, stamped with the
 * current Unix time in seconds; non-IAP payments are ignored.
 */
using System;
using Brineria.Game.Analytics;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	public class PlayerController : PlayerAwareService
	{
		protected readonly DateTime epoch;

		public PlayerController()
		{
			epoch = new DateTime(1970, 1, 1, 0, 0, 0);
		}

		public override void InjectEvents(IEventDispatcher dispatcher)
		{
			base.InjectEvents(dispatcher);
			dispatcher.Tie<PaymentEvent>(PaymentEvent.PAYMENT_SUCCESS, OnPaymentSuccess);
		}

		protected void OnPaymentSuccess(PaymentEvent e)
		{
			if (!e.IsIAP)
			{
				return;
			}

			var history = player.vault.history;
			double _;
			// If the price string fails to parse, the out value is 0, so the entry is stored with
			// price 0.
			double.TryParse(e.product.Price, out _);
			var entry = new PlayerPaymentEntry
			{
				productID = e.transaction.ProductID,
				currency = e.product.CurrencyCode,
				price = _,
				unixTime = UnixSeconds()
			};
			history.Add(entry);
		}

		protected long UnixSeconds()
		{
			return Convert.ToInt32((DateTime.UtcNow - epoch).TotalSeconds);
		}
	}
}
