/*
 * Simulates a store entirely in-process. Product list requests and purchases resolve after a short
 * random delay and succeed or fail according to productsPolicy and transactionPolicy, while
 * consumption confirms at once. Confirmed purchases and consumes use a fixed transaction ID.
 */
using System;

using UnityEngine;

using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.IAP
{
    public class StoreServiceMock : StoreService
    {
        public enum Policy
        {
            Confirm,
            Reject
        }

        public Policy productsPolicy;
        public Policy transactionPolicy;

        public StoreServiceMock()
        {
        }

        protected override void RequestProducts()
        {
            Delay().Done(OnProductListDelay);
        }
        protected override void RequestPurchase(string productID)
        {
            const int quantity = 1;
            // The product ID is captured so the delayed callback decides against it.
            Delay().Done(() => OnPurchaseDelay(productID, quantity));
        }
        protected override void RequestConsume(IStoreTransaction transaction)
        {
            var productID = transaction.ProductID;
            // Consumption ignores transactionPolicy and confirms immediately.
            ConfirmTransaction(new StoreTransaction
            {
                ID = "fake-transaction",
                ProductID = productID,
                Quantity = 1
            }, false);
        }

        private void OnProductListDelay()
        {
            switch (productsPolicy)
            {
                // Confirm offers the local product list.
                case Policy.Confirm:
                    {
                        ConfirmProductList(localProducts);
                        break;
                    }
                // Reject, and any unknown policy, fail the request.
                case Policy.Reject:
                default:
                    {
                        RejectProductList("Products reject policy!");
                        break;
                    }
            }
        }
        private void OnPurchaseDelay(string productID, int quantity)
        {
            switch (transactionPolicy)
            {
                case Policy.Confirm:
                    {
                        // A purchase for a product missing from the local list is rejected even
                        // under Confirm.
                        IStoreProduct p = GetLocalProductByID(productID);
                        if (p == null)
                        {
                            RejectTransaction("Can't find product!");
                            return;
                        }

                        ConfirmTransaction(new StoreTransaction
                        {
                            ID = "fake-transaction",
                            ProductID = productID,
                            Quantity = quantity
                        }, false);

                        break;
                    }
                case Policy.Reject:
                default:
                    {
                        RejectTransaction("Transactions reject policy!");
                        break;
                    }
            }
        }

        private Promises.IPromise Delay()
        {
            // The delay is Next(10, 20) times 0.10; for example, 15 gives 1.5.
            return Promises.PromiseHelpers.Delay(BRARIMEXMath.Random.Next(10, 20) * 0.10f);
        }
    }
}
