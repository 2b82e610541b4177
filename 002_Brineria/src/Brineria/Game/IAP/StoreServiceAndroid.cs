/*
 * Connects the game's store service to the GoogleIAB billing plugin on Android. Inject fetches the
 * Android verifier and registers it as the IStoreVerifier; AfterPropertiesSet subscribes to the
 * GoogleIABManager events and then initialises billing. The Request overrides issue plugin calls
 * whose results arrive later through those event handlers, which wrap plugin purchases as
 * TransactionAndroid and SKUs as ProductAndroid and report them through the base class's confirm,
 * reject and enqueue methods. Dispose(true) unsubscribes the same handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using BRARIMEX;
using BRARIMEX.ServiceLocation;

using Brineria.MVCS;
using Brineria.Game;

using Prime31;

using Debug = UnityEngine.Debug;

namespace Brineria.Game.IAP
{
    public class StoreServiceAndroid : StoreService, IInitializingService, IInjectable
    {
        protected StoreVerfifierAndroid verifier;

        public StoreServiceAndroid()
        {
        }

        public void Inject(IContext context)
        {
            context.Inject(ref verifier);

            // Binding this same instance means anything resolving IStoreVerifier gets this
            // verifier.
            context.Services.Bind<IStoreVerifier>().ToConstant(verifier);
        }

        /// <summary>
        /// Handlers are attached before init so events raised once billing starts reach this
        /// service.
        /// </summary>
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

            GoogleIAB.init(GetPublicKey());
            GoogleIAB.setAutoVerifySignatures(true);
        }

        protected override void RequestProducts()
        {
            LogInfo("RequestProducts");
            // Results arrive through QueryInventorySucceededEvent or QueryInventoryFailedEvent.
            GoogleIAB.queryInventory(GetLocalProductIDs());
        }

        /// <summary>
        /// Buys only once the product list is loaded: if FetchProducts is already resolved the
        /// purchase starts now; otherwise the list is refreshed first, and a refresh failure
        /// rejects the transaction. The quantity is always one and is only logged.
        /// </summary>
        protected override void RequestPurchase(string productID)
        {
            const int quantity = 1;
            LogInfo("StartPurchase: ProductID: " + productID + " Quantity: " + quantity);

            var future = FetchProducts();
            if (Promise.IsResolved(future))
            {
                GoogleIAB.purchaseProduct(productID);
            }
            else
            {
                future = RefreshProducts();
                future.Done(() =>
                {
                    GoogleIAB.purchaseProduct(productID);
                });
                future.Fail(RejectTransaction);
            }
        }

        protected override void RequestConsume(IStoreTransaction transaction)
        {
            var productID = transaction.ProductID;
            LogInfo("StartConsume >> ProductID: " + productID);
            // The outcome arrives through the consume success or failure handler.
            GoogleIAB.consumeProduct(productID);
        }

        
        private void BillingSupportedEvent()
        {
            // canProcessPayments follows the plugin's billing support report.
            canProcessPayments = true;
            LogInfo("BillingSupportedEvent");
        }
        private void BillingNotSupportedEvent(string error)
        {
            canProcessPayments = false;
            LogError("BillingNotSupportedEvent: " + error);
        }

        private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            LogInfo("QueryInventorySucceededEvent");

            // Every purchase returned by the query is queued as a transaction before the product
            // list is confirmed.
            foreach (var purchase in purchases)
            {
                EnqueueTransaction(new TransactionAndroid(purchase));
            }

            // Each SKU is wrapped as a ProductAndroid through Transform.
            ConfirmProductList(skus, ProductAndroid.Transform);
        }
        private void QueryInventoryFailedEvent(string error)
        {
            RejectProductList(error);
            LogError("QueryInventoryFailedEvent: " + error);
        }

        /// <summary>
        /// Only logs; nothing is confirmed or rejected here.
        /// </summary>
        private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            LogInfo("PurchaseCompleteAwaitingVerificationEvent");
        }
        private void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            LogInfo("PurchaseSucceededEvent");

            // Purchase confirmations pass true; consume confirmations pass false.
            ConfirmTransaction(new TransactionAndroid(purchase), true);
        }
        private void PurchaseFailedEvent(string error, int response)
        {
            switch (response)
            {
                // An already-owned item is not rejected; the pending product's transaction is
                // revived for consumption instead.
                case (int)APIStatusCode.ITEM_ALREADY_OWNED:
                    {
                        ReviveTransactionToConsume(TransactionProductID);
                        break;
                    }
                default:
                    {
                        LogError("PurchaseFailedEvent: " + error);
                        RejectTransaction(error);
                        break;
                    }
            }
        }

        private void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            var t = new TransactionAndroid(purchase);
            LogInfo("ConsumePurchaseSucceededEvent", t);

            ConfirmTransaction(t, false);
        }
        private void ConsumePurchaseFailedEvent(string error)
        {
            LogError("ConsumePurchaseFailedEvent: " + error);
            RejectTransaction(error);
        }

        /// <summary>
        /// Always disposes the base first; the event handlers are removed only on an explicit
        /// dispose. Without removing them, the plugin's static events would keep this instance
        /// alive and keep calling it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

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

        /// <summary>
        /// Supplies the key passed to GoogleIAB.init.
        /// </summary>
        protected static string GetPublicKey()
        {
            return "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        }

        /// <summary>
        /// Adapts a plugin SKU to IStoreProduct; Price and FormattedPrice both return the SKU's
        /// price string, and CurrencySymbol is always empty.
        /// </summary>
        protected class ProductAndroid : IStoreProduct
        {
            public readonly GoogleSkuInfo googleSkuInfo;
            public ProductAndroid(GoogleSkuInfo googleSkuInfo)
            {
                this.googleSkuInfo = googleSkuInfo;
            }

            public static readonly Func<GoogleSkuInfo, IStoreProduct> Transform = x => new ProductAndroid(x);

            public string ID { get { return googleSkuInfo.productId; } }
            public string Price { get { return googleSkuInfo.price; } }
            public string CurrencyCode { get { return googleSkuInfo.priceCurrencyCode; } }
            public string CurrencySymbol { get { return string.Empty; } }
            public string FormattedPrice { get { return googleSkuInfo.price; } }
        }
        /// <summary>
        /// Adapts a plugin purchase to IStoreTransaction: quantity is always 1, Receipt is null,
        /// and the purchase's original JSON and signature are exposed as Data and Signature.
        /// </summary>
        protected class TransactionAndroid : IStoreTransaction
        {
            public readonly GooglePurchase googlePurchase;
            public TransactionAndroid(GooglePurchase googlePurchase)
            {
                this.googlePurchase = googlePurchase;
            }

            public string ID { get { return googlePurchase.orderId; } }
            public string ProductID { get { return googlePurchase.productId; } }
            public int Quantity { get { return 1; } }
            public bool IsBase64Receipt { get { return false; } }

            public string Receipt { get { return null; } }
            public string Data { get { return googlePurchase.originalJson; } }
            public string Signature { get { return googlePurchase.signature; } }
        }
    }
}
