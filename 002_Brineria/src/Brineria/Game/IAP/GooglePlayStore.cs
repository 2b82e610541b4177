/*
 * Connects the Prime31 GoogleIAB plugin to StoreService. AfterPropertiesSet subscribes to every
 * GoogleIABManager event, initializes billing with the public key and automatic signature checks,
 * and starts a 500 ms delay that product requests wait on. Plugin callbacks are translated into
 * base-class calls that confirm or reject product lists, purchases and transactions, or record
 * unconsumed purchases. A purchase failure with response -1002 is deferred by 3 seconds, and that
 * delay is rejected early once a transaction is confirmed or rejected. Dispose removes every
 * subscription.
 */
using Prime31;
using System.Collections.Generic;
using System;
using BRARIMEX;
using UnityEngine;
using Brineria.MVCS;

namespace Brineria.Game.IAP
{
    public class GooglePlayStore : StoreService, IInitializingService
    {
        /// <summary>
        /// Set only in AfterPropertiesSet. RequestProducts dereferences it, so initialization must
        /// come first.
        /// </summary>
        protected IFuture initDelay;
        /// <summary>
        /// Holds the 3-second delay started by a -1002 failure and is null until the first one.
        /// </summary>
        protected BRARIMEX.Future promiseError1002;

        public GooglePlayStore() {}

        #region IInitializingService

        public void AfterPropertiesSet(IContext context)
        {
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;

            GoogleIAB.init(GooglePlayStore.GetPublicKey());
            GoogleIAB.setAutoVerifySignatures(true);

            // Product queries are held back by 500 ms after init; see RequestProducts.
            this.initDelay = Promise.Delay(500f, TimeUnitType.MilliSeconds);
        }

        #endregion

        #region StoreService

        protected override void RequestProducts() 
        {
            initDelay.Done(() => {                
                GoogleIAB.queryInventory(this.GetLocalProductIDs());
            });
        }

        protected override void RequestPurchase(string productID)
        {
            GoogleIAB.purchaseProduct(productID);
        }

        /// <summary>
        /// Consumption is requested by product ID, not by transaction ID.
        /// </summary>
        protected override void RequestConsume(IStoreTransaction transaction)
        {
            var localID = transaction.ProductID;
            GoogleIAB.consumeProduct(localID);
        }

        protected override void OnRejectingTransaction(object error)
        {
            base.OnRejectingTransaction(error);
            // After the base handling, a still-pending -1002 delay is rejected, because the
            // transaction has already been settled another way.
            RejectError1002();
        }

        protected override void OnConfirmingTransaction(IStoreTransaction transaction)
        {
            base.OnConfirmingTransaction(transaction);
            RejectError1002();
        }

        private void RejectError1002()
        {
            // Only a pending delay is rejected; one that has already resolved or been rejected is
            // left as it is.
            if (Promise.IsPending(promiseError1002)) {
                promiseError1002.Reject("Successfully received response, recover after error -1002.");
            }
        }

        #endregion

        #region GoogleIABManager callbacks

        private void BillingSupportedEvent()
        {
            // Records billing support in the base class's canProcessPayments flag.
            canProcessPayments = true;

            Log("BillingSupportedEvent");
        }

        private void BillingNotSupportedEvent(string error)
        {
            canProcessPayments = false;

            Log("BillingNotSupportedEvent: " + error, LogType.Error);
        }

        private void QueryInventorySucceededEvent(
            List<GooglePurchase> purchases
            , List<GoogleSkuInfo> skus
        ) {
            Log("QueryInventorySucceededEvent");

            // Only purchases in the purchased state are recorded as unconsumed transactions; all
            // other states are ignored.
            for (int i = 0, purchaseCount = purchases.Count; i < purchaseCount; ++i) {
                var purchase = purchases[i];
                switch (purchase.purchaseState) {
                    case GooglePurchase.GooglePurchaseState.purchased : {
                        var transaction = CreateTransaction(purchase);
                        UpdateUncosumed(transaction);
                        break;
                    }
                }
            }

            // Each SKU is turned into a StoreProduct through CreateProduct.
            ConfirmProductList(skus, CreateProduct);
        }

        private void QueryInventoryFailedEvent(string error)
        {
            RejectProductList(error);
            Log("QueryInventoryFailedEvent: " + error, LogType.Error);
        }

        private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            // Only logs here; the purchase itself is handled in PurchaseSucceededEvent.
            Log("PurchaseCompleteAwaitingVerificationEvent >> data: " + purchaseData + " signature: " + signature);
        }

        private void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            Log("PurchaseSucceededEvent-raw >> " + purchase);
            var transaction = CreateTransaction(purchase);

            Log("PurchaseSucceededEvent" + purchase.orderId, transaction);
            ConfirmPurchase(transaction);
        }

        private void PurchaseFailedEvent(string error, int response)
        {
            Log("PurchaseFailedEvent >> errorCode: " + response + " " + error, LogType.Error);

            switch (response) {
                case -1002: {
                    // A repeat -1002 while the 3-second delay is pending is ignored, so one burst
                    // of these failures rejects the transaction at most once.
                    if (Promise.IsPending(promiseError1002)) return;

                    float delayOf1002 = 3.0f;
                    promiseError1002 = Promise.Delay(delayOf1002, TimeUnitType.Seconds);

                    // The transaction is rejected only after the delay. Confirming or rejecting
                    // the transaction in the meantime rejects the delay instead (see
                    // RejectError1002).
                    Promise.Tap(promiseError1002, () => {
                        this.RejectTransaction(error);
                    });
                    break;
                } 
                // 7 is Google Play Billing's item-already-owned response. The product of the
                // current transaction is revived for consumption instead of being rejected.
                case 7 : {
                    string buyID = TransactionProductID;
                    ReviveTransactionToConsume(buyID);
                    break;
                } 
                default : {
                    // Any other response code rejects the transaction at once.
                    this.RejectTransaction(error);
                    break;
                }
            }
        }

        private void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            var transaction = CreateTransaction(purchase);

            Log("ConsumePurchaseSucceededEvent", transaction);

            // With an active transaction, the consumed purchase confirms it with forceConsume
            // false, since consumption has already happened. Without one, it is recorded as
            // unconsumed.
            if (HasActiveTransaction) {
                ConfirmPurchase(transaction, forceConsume: false);
            } else {
                UpdateUncosumed(transaction);
            }
        }

        private void ConsumePurchaseFailedEvent(string error)
        {
            Log("ConsumePurchaseFailedEvent: " + error, LogType.Error);
            this.RejectTransaction(error);
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing) return;

            GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;            
        }

        #endregion

        /// <summary>
        /// Returns the fixed key string passed to GoogleIAB.init.
        /// </summary>
        protected static string GetPublicKey()
        {
            var publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
            return publicKey;
        }

        /// <summary>
        /// The plugin's price string fills both Price and FormattedPrice, and CurrencySymbol is
        /// left empty.
        /// </summary>
        public static StoreProduct CreateProduct(GoogleSkuInfo product) {
            return new StoreProduct {
                ID = product.productId,
                Price = product.price,
                CurrencyCode = product.priceCurrencyCode,
                CurrencySymbol = string.Empty,
                FormattedPrice = product.price
            };
        }

        public static StoreTransaction CreateTransaction(Prime31.GooglePurchase purchase)
        {
            var transactionID = purchase.orderId;

            // A purchase without an orderId gets the ID "sandbox#" followed by its purchaseTime.
            // For example, purchaseTime 1500 gives "sandbox#1500".
            if (string.IsNullOrEmpty(transactionID)) {
                transactionID = "sandbox#" + purchase.purchaseTime;
            }

            return new StoreTransaction {
                ID = transactionID,
                ProductID = purchase.productId,
                Data = purchase.originalJson,
                Signature = purchase.signature,
            };
        }
    }
}
