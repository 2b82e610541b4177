/*
 * iOS receipt verification. The constructor caches the environment string and a completion
 * delegate. RunVerification decodes the base64 receipt and passes it, with the product and
 * transaction IDs, to IAPiOSBinder.verifyPurchaseWithAction. The native completion is wrapped in a
 * TransactionVerifyResult and given to NotifyComplete.
 */
using UnityEngine;
using System;
using NotImplementedException = System.NotImplementedException;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using Brineria.MVCS;

namespace Brineria.Game.IAP
{
    public class AppleStoreCyteraVerifier : StoreVerifier, IInitializingService
    {
        protected readonly Cytera.DI.ReceiptVerificationCompletionHandler verificationCompletion;
        protected readonly string environemnt;

        public AppleStoreCyteraVerifier() 
        {
            this.environemnt = StoreVerifier.Environemnt.ToString();
            // Cached in a readonly field so the same delegate instance is passed on every
            // verification and stays referenced by this object.
            this.verificationCompletion = this.OnVerifyComplete;
        }

        protected override void RunVerification(IStoreProduct product, IStoreTransaction transaction)
        {
            // Verification runs only in an iPhone player; in the editor or on any other platform
            // it throws.
            if (Application.isEditor || Application.platform != RuntimePlatform.IPhonePlayer) {
                throw new NotImplementedException();
            }

            var productID = transaction.ProductID;
            var transactionID = transaction.ID;
            // Convert.FromBase64String throws on a null or malformed receipt, before any native
            // call is made.
            var data = Convert.FromBase64String(transaction.Receipt);

            IAPiOSBinder.verifyPurchaseWithAction(
                data
                , productID
                , transactionID
                , this.environemnt
                , this.verificationCompletion
            );
        }

        #region IInitializingService

        public void AfterPropertiesSet(IContext context)
        {
            // Skipped only in the editor. Unlike RunVerification, it does not check the platform.
            if (Application.isEditor) return;

            InAppPurchase.Init(null, StoreVerifier.Environemnt);
        }

        #endregion

        /// <summary>
        /// Every argument goes through unchanged, including the transaction ID that the native side
        /// reports.
        /// </summary>
        private void OnVerifyComplete(
            bool success
            , int code
            , string name
            , string message
            , string transactionID) {
                this.NotifyComplete(new TransactionVerifyResult {
                    success = success,
                    code = code,
                    name = name,
                    message = message,
                    transactionID = transactionID,
                });
        }
    }
}
