/*
 * Turns a finished purchase into account changes, whether it came from the platform store or is an
 * in-game payment with no store involved. ProcessPayment sends IAP payments through the store's
 * purchase future and handles other payments directly; both paths reach ConsumePayment.
 * ConsumePayment withdraws the price, grants the bounty or the offer rewards, tells the store the
 * transaction was rewarded and emits the success events. Each time the app resumes from pause,
 * RestoreDelayedTransactions fetches products and replays unconsumed store transactions, matching
 * each to bank or offer data by SKU. Inject must run before AfterPropertiesSet, because the pause
 * subscription uses the injected runtime.
 */
using Brineria.Game;
using Brineria.Game.IAP;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.Commands;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data.Runtime;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// Payload for the game/payment events: the payment data plus the store product and
    /// transaction. Only store purchases that resolved to a known product emit these events.
    /// </summary>
    public struct PaymentEvent
    {
        public readonly IStoreProduct product;
        public readonly IStoreTransaction transaction;
        public readonly PaymentBountyEntity payment;

        public PaymentEvent(PaymentBountyEntity payment, IStoreProduct product, IStoreTransaction transaction)
        {
            this.payment = payment;
            this.product = product;
            this.transaction = transaction;
        }

		/// <summary>
		/// The three templates below are looked up in this scope by path and cast to their payload
		/// shapes. The two-argument templates also carry one item count per emit.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PaymentEvent), "game/payment");
		public static readonly EventTemplate<PaymentEvent> PAYMENT_SUCCESS = (EventTemplate<PaymentEvent>)routes.Require("/success");
		public static readonly EventTemplate<PaymentEvent, GameEntityCount> PAYMENT_SUCCESS_PRICE_ITEM = (EventTemplate<PaymentEvent, GameEntityCount>)routes.Require("/success/price/item");
		public static readonly EventTemplate<PaymentEvent, GameEntityCount> PAYMENT_SUCCESS_COLLECT_ITEM = (EventTemplate<PaymentEvent, GameEntityCount>)routes.Require("/success/collect/item");

		public bool IsIAP
		{
			get { return payment.IsIAP; }
		}
    }

    public class PaymentService : TinyDisposableObject, IInjectable, IInitializingService
    {
        protected Runtime runtime;
        protected GameService gameService;
        protected IStoreService storeService;
        protected NetworkService networkService;
        protected SettingsService settingsService;

        /// <summary>
        /// Holds the latest restore chain, so RestoreDelayedTransactions can refuse to start a
        /// second restore while this one is pending.
        /// </summary>
        protected IFuture paymentsRestorePromise;

        /// <summary>
        /// Emitted at the end of every ConsumePayment whose price withdrawal succeeded, for both
        /// IAP and in-game payments.
        /// </summary>
        public Signal<PaymentBountyEntity> paymentSuccess = new Signal<PaymentBountyEntity>();

        public void Inject(IContext context)
        {
            context.AutoWire(ref runtime);
            context.AutoWire(ref gameService);
            context.AutoWire(ref storeService);
            context.AutoWire(ref networkService);
            context.AutoWire(ref settingsService);
        }

        /// <summary>
        /// Depends on runtime having been set in Inject; Dispose removes this same handler.
        /// </summary>
        public void AfterPropertiesSet(IContext context)
        {
            //hook-up events
            runtime.OnPause += OnApplicationPause;
        }

        public bool HasActiveTransaction()
        {
            return storeService != null && storeService.HasActiveTransaction;
        }

        /// <summary>
        /// For IAP, the internet check comes before the store check, so with neither available the
        /// rejection is NoInternet. The returned future settles after the rewards are applied.
        /// </summary>
        public IFuture ProcessPayment(PaymentBountyEntity payment)
        {
			Debug.Log("ProcessPayment: " + payment.Name + " SKU: " + payment.SKU + " isIAP: " + payment.IsIAP);
            if (payment.IsIAP)
            {
                if (!InternerReachable) return Promise.Reject(PaymentErorr.NoInternet);
                if (storeService == null) return Promise.Reject(PaymentErorr.ServiceNotInitialized);

                // Submit request to platform
                var future = storeService.Purchase(payment.SKU);

                // Return a promise that takes action on success
                return Promise.Tap(future, (transaction) =>
                {
                    // The product is resolved from the transaction's ProductID rather than
                    // payment.SKU, so event data reflects what the store reports.
                    var productID = transaction.ProductID;
                    var product = storeService.GetProductByID(productID);

                    OnPaymentComplete(payment, product, transaction);
                });
            }
            else
            {
                // In-game payments are granted synchronously before an already-resolved promise is
                // returned. With no product and no transaction, they emit only paymentSuccess.
                OnPaymentComplete(payment);
                return Promise.Resolve();
            }
        }

        public bool InternerReachable
        {
            get { return networkService != null && networkService.HasInternterAccess; }
        }

        /// <summary> Invoked when purchasing is completed from either platform plugin or external source. </summary>
        protected void OnPaymentComplete(PaymentBountyEntity payment)
        {
            OnPaymentComplete(payment, null, null);
        }

        /// <summary> Invoked when purchasing is completed from either platform plugin or external source. </summary>
        protected void OnPaymentComplete(PaymentBountyEntity payment, IStoreProduct product, IStoreTransaction transaction)
        {
            UnityEngine.Debug.Log("OnPaymentComplete: " + payment.Name + " SKU: " + payment.SKU + " isIAP: " + payment.IsIAP);
            // Consume goodness to account
            ConsumePayment(payment, transaction, product);
            // Runs even when ConsumePayment stopped early on a failed withdrawal.
            TryContinueBuilding();
        }

        private void ConsumePayment(PaymentBountyEntity payment, IStoreTransaction transaction, IStoreProduct product)
        {
			var playerService = gameService.PlayerService;

            // A price that can't be withdrawn stops everything here: nothing is granted, the store
            // is not notified and no events fire.
            if (!TryWithdrawPaymentPrice(payment))
            {
                return;
            }
			
            // The pooled transfer array is returned by the using block after all events that read
            // it have fired.
            using (var transfers = DynamicArray<GameEntityTransfer>.Get())
            {
                payment.FullBounty(transfers);
				// A non-null transaction means a store purchase (Payment); in-game payments arrive
				// with null and are tagged Bank.
				var transferGenesis = transaction != null ? GameTransferGenesis.Payment : GameTransferGenesis.Bank;
                // Offer payments hand the whole transfer list to ApplyOfferRewards and skip the
                // reward window event; other payments deposit each transfer and then request the
                // reward window.
                if (payment.relatedOffer != null)
                {
                    playerService.ApplyOfferRewards(payment.relatedOffer, transfers, transferGenesis);
                }
                else
                {
                    for (int i = 0; i < transfers.size; i++)
                    {
                        var transfer = transfers.array[i];
                        playerService.Deposit(transfer, transferGenesis);
                    }

					// producing event to show rewards in window
					PaymentRewardEvent.SHOW_PAYMENT_REWARDS.Emit(new PaymentRewardEvent
					{
						payment = payment,
					});
                }
				
				// Reached for in-game payments too, in which case the transaction passed is null.
				storeService.NotifyRewarded(transaction);

				if (product != null)
				{
					// Emit event
					var eventData = new PaymentEvent(payment, product, transaction);
					PaymentEvent.PAYMENT_SUCCESS.Emit(eventData);

					// Only the first price entry is reported, even when a payment has several.
					if (payment.price != null && payment.price.Count > 0)
					{
						// Emit event for price item
						PaymentEvent.PAYMENT_SUCCESS_PRICE_ITEM.Emit(eventData, payment.price[0]);
					}

					// Emit event for every collect item
					for (int i = 0; i < transfers.size; i++)
					{	
						// One event per granted transfer. For example, a bounty of coins and gems
						// emits two collect events.
						PaymentEvent.PAYMENT_SUCCESS_COLLECT_ITEM.Emit(eventData, transfers.array[i].item);
					}
				}

				paymentSuccess.Emit(payment);
            }
        }

        /// <summary>
        /// Same withdrawal, with the success flag discarded.
        /// </summary>
        private void WithdrawPaymentPrice(PaymentBountyEntity payment)
        {
            TryWithdrawPaymentPrice(payment);
        }

        /// <summary>
        /// GetPrice fills a pooled array, which is returned on both exits. An empty price succeeds
        /// without touching the player. A negative Withdraw result counts as failure.
        /// </summary>
        private bool TryWithdrawPaymentPrice(PaymentBountyEntity payment)
        {
            var playerService = gameService.PlayerService;

            var price = DynamicArray<GameEntityCount>.Lazy.Get();
            payment.GetPrice(price);
            if (price.Count > 0)
            {
                UnityEngine.Debug.Log("WithdrawPaymentPrice: " + payment.Name + " SKU: " + payment.SKU + " isIAP: " + payment.IsIAP);
                var actualPayment = playerService.Withdraw(price);
                if (actualPayment < 0)
                {
                    Debug.LogError("OnPaymentComplete: Can't withdraw payment resource cost" + payment.Name + " SKU: " + payment.SKU + " isIAP: " + payment.IsIAP);
                    DynamicArray<GameEntityCount>.Lazy.Return(ref price);
                    return false;
                }
            }
            DynamicArray<GameEntityCount>.Lazy.Return(ref price);
            return true;
        }

        /// <summary>
        /// If a building is waiting in BuildService and the player can now afford it, this closes
        /// the bank, focuses the store on that construction and clears the pending building. If it
        /// is still unaffordable, both windows are left as they are.
        /// </summary>
        private void TryContinueBuilding()
        {
            if (BuildService.Active.Building != null)
            {
                var bankUI = WindowService.BankWindow;
                if (!BuildService.CanBuyActive())
                {
                    return;
                }

                //close bank and focus store
                bankUI.Close(true);
                var storeUI = WindowService.StoreUI;
                storeUI.FocusConstruction(BuildService.Active.Building.ID);
                storeUI.Focus();

                BuildService.Active.Clear();
            }
        }

        /// <summary>
        /// Bank IAPs are searched before offers, and the first SKU match wins. isOffer is true only
        /// for a match taken from an offer's payment. A null or empty ID returns null.
        /// </summary>
        public PaymentBountyEntity GetPaymentByProductID(string productID, out bool isOffer)
        {
            if(string.IsNullOrEmpty(productID))
            {
                isOffer = false;
                return null;
            }

            var paymentBounties = GameData.BankIAPs;
            if (paymentBounties != null)
                foreach (var paymentEntity in paymentBounties)
                {
					if (paymentEntity == null) continue;

                    if (paymentEntity.SKU != productID) continue;
                    isOffer = false;
                    return paymentEntity;
                }

            var offers = GameData.Offers;
            if (offers != null)
                foreach (var offerEntity in offers)
                {
					if (offerEntity == null) continue;

                    var payment = offerEntity.OfferPayment;
                    if (payment.SKU != productID) continue;
                    isOffer = true;
                    return payment;
                }
            isOffer = false;
            return null;
        }

        /// <summary>
        /// Three guards apply: no restore during a live purchase, none while a previous restore is
        /// pending, and none before the player exists. The last one matters because rewards are
        /// deposited into that player.
        /// </summary>
        public void RestoreDelayedTransactions()
        {
            // Don't restore if transaction is going on
            if (storeService.HasActiveTransaction) return;
            if (Promise.IsPending(paymentsRestorePromise)) return;

            // Player is not initialized yet, couldn't restore transaction...
            if (gameService.Player == null) return;

            // Fetch products information from plugins
            paymentsRestorePromise = Promise.Catch(Promise.Tap(storeService.FetchProducts(), DoRestoreDelayedTransactions), delegate(object e)
            {
                // Failures from the product fetch or the restore are only logged here.
                Debug.LogError("PaymentService: RestoreDelayedTransactions Error: " + e);
            });
        }

        /// <summary>
        /// Runs after FetchProducts, so GetProductByID can resolve the products inside
        /// OnConsumePaymentComplete. Promise.Each visits each unconsumed transaction with its own
        /// callback.
        /// </summary>
        protected void DoRestoreDelayedTransactions()
        {
            UnityEngine.Debug.Log("RestoreDelayedTransactions");
            var transactions = storeService.Unconsumed;
            // Unconsumed may be null; the count then logs as 0.
            var count = transactions?.Count ?? 0;
            UnityEngine.Debug.Log("RestoreDelayedTransactions >> Transactions count: " + count);

            Promise.Each(transactions, (transaction, index, total) =>
            {
                Debug.Log("RestoreDelayedTransactions >> ProductID:  " + transaction.ProductID);

                // Find payment information
				bool isOffer;
                var payment = GetPaymentByProductID(transaction.ProductID, out isOffer);
                if (payment == null)
                {
                    Debug.LogError("Unable to restore transaction because payment data not found: " + transaction.ProductID);
                    // A transaction with no matching bank or offer data is skipped and left
                    // unconsumed.
                    return null;
                }

                // Consume transaction
                return Promise.Tap(storeService.Consume(transaction), (t) =>
                {
                    // For iap, transaction are consumed internally while recieving new payment
                    if (payment.IsIAP) OnConsumePaymentComplete(payment, t);
                });
            });
        }

        /// <summary> Invoked when purchasing is completed from either platform plugin or external source. </summary>
        public void OnConsumePaymentComplete(PaymentBountyEntity payment, IStoreTransaction transaction)
        {
            // Reached through restore after the store has consumed the transaction, and only for
            // IAP payments.
            UnityEngine.Debug.Log("OnConsumePaymentComplete: " + payment.Name + " SKU: " + payment.SKU + " isIAP: " + payment.IsIAP);

            // Get transaction platform
            var transactionPlatform = storeService.GetProductByID(transaction.ProductID);
            // If the store doesn't know the product, nothing is granted and the offer does not
            // advance.
            if (transactionPlatform == null)
            {
                return;
            }

            // Consume goodness to account
            ConsumePayment(payment, transaction, transactionPlatform);

            // The offer advances after its rewards have been granted.
            Player player = this.gameService.Player;

            if (payment.relatedOffer != null)
            {
                // Set offer as purchased
                player.Offers.AdvanceOffer(payment.relatedOffer.ID);
            }
        }

        /// <summary>
        /// The handler is removed before runtime is nulled; reversing the order would dereference
        /// null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                //hook-off events
                runtime.OnPause -= OnApplicationPause;

                //dispose data
                runtime = null;
            }
        }

        /// <summary>
        /// Acts only on resume (pause == false), which is when delayed transactions are retried.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                RestoreDelayedTransactions();
            }
        }
    }
}
