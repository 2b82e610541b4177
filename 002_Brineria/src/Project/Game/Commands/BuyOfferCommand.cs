/*
 * Buys a bank payment or special offer with coins. Execute stores the payment and its tab in
 * fields and skips if the payment service already has a transaction. Otherwise it queues a
 * coin-price exchange, whose success handler shows a loading window and starts either the offer
 * acceptance or the payment processing. Completion emits the offer or purchase event, errors
 * become PaymentErrorEvent, and the loading window closes either way. PaymentEvents doubles as the
 * DO_PURCHASE payload and holds the event templates.
 */
using System.Linq;
using Brineria;
using Brineria.Game;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI;
using Brineria.Game.Commands;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Brineria.UI.uGUI;
using Brineria.Game.Analytics;
using Brineria.Collections;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using UnityEngine;

namespace Project.Game.Commands {
	public class PurchasePayment : EventCommand<PaymentEvents> {
		static PurchasePayment() {
			Factory.Initialize(typeof(PurchasePayment), () => { return new PurchasePayment(); });
		}

		/// <summary>
		/// These fields hold the state of the current Execute, which the asynchronous handlers read
		/// later.
		/// </summary>
		protected PaymentService paymentService;
		protected Brineria.Game.UI.uGUI.Windows.BankWindow.BankTabId paymentType;
		protected PaymentBountyEntity payment;

		public PurchasePayment() : base() { }

		public override void Execute(IEvent e, PaymentEvents data)
		{
			paymentType = data.paymentType;
			payment = data.payment;
			
			paymentService = Context.Game.Get< PaymentService >();
			if (paymentService.HasActiveTransaction())
				return;

			Brineria.Game.Commands.ExchangeManager.Mono.AddSubResolve( new Exchange< PaymentBountyEntity >().Deal( Deal.PriceOnly(new GameEntityCount(GameEntity.Coins, data.payment.coinsCost)))
				.Context(data.payment)
				.Success(AcceptPaymentHandler)
			);
		}

		private void AcceptPaymentHandler(PaymentBountyEntity obj)
		{
			// Buying from the offers tab drops every pending exchange and force-closes the
			// not-enough-resources window before processing.
			if (paymentType == Brineria.Game.UI.uGUI.Windows.BankWindow.BankTabId.Offers)
			{
				Brineria.Game.Commands.ExchangeManager.Mono.ClearAll();
				WindowService.NotEnoughResourcesWindow.Close(true);
			}
			
			WindowService.InGameLoading.Open();

			IFuture future = GetProcessFuture();

			future.Done(() =>
				{
					Debug.Log("Payment success: " + payment);

					if (paymentType == Brineria.Game.UI.uGUI.Windows.BankWindow.BankTabId.Offers)
						PaymentEvents.OFFER_PURCHASE_COMPLETE.Emit();
					else {
						// For regular payments, PURCHASE_COMPLETE waits until the rewards splash
						// closes.
						WaitForSplashClose();
					}
				});
				
			Promise.Error<PaymentErorr>( future, (PaymentErorr e) =>
				{
					Context.Game.Emit<PaymentErrorEvent>(
						new PaymentErrorEvent() { error = e });
				});

			Promise.Catch(future, (object e) =>
				{
					Debug.LogError("Payment error: " + e);

					var error = PaymentErorr.Undefined;
					// Failures that are not a PaymentErorr are reported as PaymentErorr.Undefined.
					if (e is PaymentErorr)
						error = (PaymentErorr) e;

					Context.Game.Emit<PaymentErrorEvent>(
						new PaymentErrorEvent() { error = error });
				});

			future.Always(() => CloseInGameLoading());
		}
		
		private IFuture GetProcessFuture()
		{
			if(paymentType == Brineria.Game.UI.uGUI.Windows.BankWindow.BankTabId.Offers) {
				// The offer is looked up by the payment's relatedOffer among the player's active
				// offers.
				PlayerOffer offer = GameService.ActivePlayer.Offers.GetActiveOffer(payment.relatedOffer);
				return GameService.ActivePlayerService.AcceptSpecialOffer(offer);
			}
			else
				return paymentService.ProcessPayment(payment);
		}
		
		private void CloseInGameLoading()
		{
			WindowService.InGameLoading.Close();
		}
		
		private void WaitForSplashClose()
		{
			RewardsSplash win = WindowService.RewardsSplash;
			win.Events.AddEvent(uGUIObject.EVENT_CLOSE, (_)=>
			{
					PaymentEvents.PURCHASE_COMPLETE.Emit();
				});
		}
		
	}
	
	public struct PaymentEvents
	{
		/// <summary>
		/// Event names are registered once in this type's scope; the templates are static, while
		/// paymentType and payment form the DO_PURCHASE data.
		/// </summary>
		static readonly IEventScope events = EventScopeFactory.OfType(typeof(PaymentEvents), null);
		
		public Brineria.Game.UI.uGUI.Windows.BankWindow.BankTabId paymentType;
		public PaymentBountyEntity payment;
		public static readonly EventTemplate PURCHASE_COMPLETE = events.Require("DO_PURCHASE_COMPLETE");
		public static readonly EventTemplate OFFER_PURCHASE_COMPLETE = events.Require("DO_OFFER_PURCHASE_COMPLETE");
		public static readonly EventTemplate<PaymentEvents> DO_PURCHASE = events.Require<PaymentEvents>("DO_PURCHASE");
	}
}
