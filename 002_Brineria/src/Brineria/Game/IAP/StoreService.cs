/*
 * Base for a platform store. It caches the platform's product list plus a local list built from
 * game data, and it runs at most one purchase or consume transaction at a time, tracked by one
 * pending future and its product ID. Purchase and Consume record that transaction and call the
 * abstract Request methods. The platform subclass then reports back through ConfirmProductList,
 * ConfirmPurchase, ConfirmConsume or the Reject methods, which check the product ID, clear the
 * state and settle the future. Purchase first waits for a product fetch when nothing is cached,
 * and ConfirmPurchase by default goes straight on to Consume.
 */
using System;
using System.Collections.Generic;
using Cytera.DI;
using JetBrains.Annotations;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data.Runtime;
using BRARIMEX.IO;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Service that manages the in-app purchases for the game.
    /// </summary>
    /// <remarks>
    /// The service should be a singleton registered using the BRARIMEX.ServiceLocation.
    /// Each platform will have its own service implementation.
    /// </remarks>
    public abstract class StoreService : TinyDisposableObject, IStoreService
    {
        /// <summary>
        /// Holds the first instance constructed; later instances leave it alone, and Dispose clears
        /// it only when the disposed object is the recorded one.
        /// </summary>
        private static StoreService _instnace;

        /// <summary>
        /// Fail promise resolves when some method call is made before the products are fetched for the game.
        /// </summary>
        public static readonly IFuture CantMakePaymentBeforeProductListRequest = 
            Promise.Reject("Can't make purchase before product list requested!");

        /// <summary>
        /// Fail promise resolves when consume or purchase method called with null or empty <see cref="IStoreProduct.ID"/>.
        /// </summary>
        public static readonly IFuture<IStoreTransaction> EmptyProductID = 
            Promise.Reject<IStoreTransaction>("Product ID is empty!");

        /// <summary>
        /// Fail promise resolves when consume or purchase method called with null or empty <see cref="IStoreTransaction.ID"/>.
        /// </summary>
        public static readonly IFuture<IStoreTransaction> EmptyTransactionID =
            Promise.Reject<IStoreTransaction>("Transaction ID is empty!");

        public static readonly IFuture<IStoreTransaction> TransactionNotExist =
            Promise.Reject<IStoreTransaction>("Transaction does not exist!");

        /// <summary>
        /// Purchase and Consume return this when a transaction for another product is still
        /// pending; every such caller gets the same already-rejected future.
        /// </summary>
        public static readonly IFuture<IStoreTransaction> CantHaveMoreThanOneTransaction =
            Promise.Reject<IStoreTransaction>("You can't have more than one transaction at the same time.");

        /// <summary>
        /// Non-null only while a platform product request is in flight; ConfirmProductList and
        /// RejectProductList null it before settling it.
        /// </summary>
        private Future        _productsPromise;
        /// <summary>
        /// Together with _transactionPromise this forms the single active transaction;
        /// ClearTransaction always resets both fields together.
        /// </summary>
        private string        _transactionProductID;
        private Future<IStoreTransaction> _transactionPromise;

        protected bool canProcessPayments;

        /// <summary>
        /// Dynamic list of cached store product information.
        /// </summary>
        private readonly DynamicArray<IStoreProduct> _products;
        /// <summary>
        /// Rebuilt from game data on every refresh, independently of what the platform returns.
        /// </summary>
        private readonly DynamicArray<IStoreProduct> _localProducts;
        /// <summary>
        /// Transactions still waiting for consumption, kept unique by transaction ID through
        /// UpdateUncosumed and removed by ConfirmConsume.
        /// </summary>
        private readonly DynamicArray<IStoreTransaction> _unconsumed;

        protected StoreService()
        {
            // The first constructed store wins; a second instance does not replace it.
            if (_instnace == null)
                _instnace = this;

            canProcessPayments = true;
            _products = new DynamicArray<IStoreProduct>();
            _localProducts = new DynamicArray<IStoreProduct>();
            _unconsumed = new DynamicArray<IStoreTransaction>();
        }

        /// <summary>
        /// The product key to their associated products
        /// </summary>
        public IList<IStoreProduct> Products
        {
            get { return _products.AsReadOnly(); }
        }

        public IList<IStoreTransaction> Unconsumed
        {
            get { return _unconsumed.AsReadOnly(); }
        }

        /// <summary>
        /// True when purchase or consume transaction is active.
        /// </summary>
        public bool HasActiveTransaction
        {
            // True from the moment Purchase or Consume records a transaction until a confirm or
            // reject path calls ClearTransaction.
            get { return _transactionPromise != null; }
        }

        /// <summary>
        /// Is the device payment capable?
        /// </summary>
        public bool CanProcessPayments
        {
            get { return canProcessPayments; }
        }

        public string TransactionProductID
        {
            get { return _transactionProductID; }
        }

        public IList<IStoreProduct> LocalProducts
        {
            get { return _localProducts.AsReadOnly(); }
        }

        /// <summary>
        /// Requests the product list if it is missing, does nothing if the list is cached already.
        /// </summary>
        public IFuture FetchProducts()
        {
            // The cache counts as present only when it holds at least one product, so an empty
            // platform reply leads to a new request on every later call.
            if (_products.size < 1)
                return RefreshProducts();

            return Promise.Resolve();
        }

        /// <summary>
        /// Requests the product list from the underlying platform.
        /// </summary>
        public IFuture RefreshProducts()
        {
            // Overlapping refreshes share the in-flight future, so the platform sees one
            // RequestProducts per round trip.
            if (_productsPromise != null)
                return _productsPromise;

            // The local list is rebuilt synchronously from game data before the platform is asked.
            _localProducts.Clear();
            FetchLocalProducts(_localProducts);

            this.Log("RequestProducts");
            // The future is stored before RequestProducts so a platform that answers synchronously
            // through ConfirmProductList finds it; the local copy survives ConfirmProductList
            // nulling the field.
            var promise = _productsPromise = Promise.Create();
            // Cleared before the request so ConfirmProductList appends to an empty list; Products
            // reads empty while the request is pending.
            _products.Clear();
            RequestProducts();
            return promise;
        }
        
        /// <summary>
        /// Start purchase process of the required product. 
        /// </summary>
        public IFuture<IStoreTransaction> Purchase(string productID)
        {
            // Invalid IDs are rejected before any transaction state is touched.
            if (string.IsNullOrEmpty(productID))
            {
                return EmptyProductID;
            }
            // Only one purchase or consume may be pending at a time.
            if (HasActiveTransaction)
            {
                this.Log("Can't start transaction of product " + productID + " because another transaction in process!", LogType.Error);
                return CantHaveMoreThanOneTransaction;
            }

            // The transaction is recorded before products are fetched, so a purchase still waiting
            // on the product list already blocks other transactions.
            var promise = _transactionPromise = Promise.Create<IStoreTransaction>();
            _transactionProductID = productID;

            // FetchProducts returns a resolved future when products are cached, otherwise it
            // starts a refresh.
            var proccess = FetchProducts();
            if (Promise.IsResolved(proccess))
            {
                this.Log("RequestPurchase: " + productID);
                RequestPurchase(productID);
            }
            else
            {
                // Because _productsPromise is usually still set here, this normally returns the
                // request FetchProducts just started, and the purchase request waits for it.
                proccess = RefreshProducts();
                proccess.Done(() =>
                {
                    this.Log("RequestPurchase: " + productID);
                    RequestPurchase(productID);
                });
                // A failed product fetch rejects and clears the pending purchase through
                // RejectTransaction.
                Promise.Catch(proccess, RejectTransaction);
            }
            // Settled later by ConfirmPurchase, ConfirmConsume or RejectTransaction, once the
            // platform reports back.
            return promise;
        }

        /// <summary>
        /// Consume the purchased product.
        /// </summary>
        public IFuture<IStoreTransaction> Consume(IStoreTransaction transaction)
        {
            Future<IStoreTransaction> promise;

            // Check we meet minimum criteria to process a transaction
            var transactionID = transaction.ID;
            if (string.IsNullOrEmpty(transactionID))
                return EmptyTransactionID;

            var productID = transaction.ProductID;
            if (string.IsNullOrEmpty(productID))
                return EmptyProductID;

            // When the pending transaction is for this same product, consumption shares that
            // future instead of opening a new one. If nothing is pending, the stored product ID is
            // null and never equals the checked non-empty ID.
            if (_transactionProductID == productID)
                promise = _transactionPromise;
            else
            {
                // A pending transaction for a different product blocks consumption.
                if(HasActiveTransaction)
                {
                    this.Log("Can't start consumption of product " + productID + " because another transaction in process!", LogType.Error);
                    return CantHaveMoreThanOneTransaction;
                }

                promise = _transactionPromise = Promise.Create<IStoreTransaction>();
                _transactionProductID = productID;
            }

            // Exceptions from the platform's RequestConsume reject and clear the transaction
            // instead of propagating, so the caller gets back a rejected future.
            try
            {
                this.Log("ConsumeProduct >> ProductID:" + productID);
                RequestConsume(transaction);
                return promise;
            }
            catch (Exception error)
            {
                RejectTransaction(error);
                return promise;
            }
        }

        public void NotifyRewarded(IStoreTransaction transaction)
        {
        }
        
        /// <summary>
        /// Platform uses this method to access productID to consume internally.
        /// </summary>
        protected void ReviveTransactionToConsume(string productID)
        {
            // Requires a pending transaction for this product; otherwise
            // ValidateTransactionConfirm logs or rejects and clears it.
            if (!ValidateTransactionConfirm(productID))
                return;

            // Takes the first unconsumed entry for the product; if several share a product ID,
            // later ones are not considered.
            var transaction = GetUnconsumedTransactionByProductID(productID);
            if (transaction == null)
            {
                RejectTransaction("Unable to find unconsumed transaction by product: " + productID);
                return;
            }
            
            // The pending future is saved and the state cleared so Consume can open its own
            // transaction without hitting CantHaveMoreThanOneTransaction. Always then settles the
            // saved future when consumption finishes.
            var reviveTransactionPromise = _transactionPromise;
            ClearTransaction();
            var consumeFuture = Consume(transaction);
            if (reviveTransactionPromise != null)
                consumeFuture.Always(reviveTransactionPromise);
        }

        protected string[] GetLocalProductIDs()
        {
            // The temporary list is disposed at the end of the using block, so the IDs are copied
            // out with ToArray before that.
            using (var results = DynamicArray<string>.Get())
            {
                GetLocalProductIDs(results);

                return results.ToArray();
            }
        }

        /// <summary>
        /// Appends local product IDs to results without clearing them first.
        /// </summary>
        protected void GetLocalProductIDs(IList<string> results)
        {
            for (var i = 0; i < _localProducts.size; i++)
            {
                results.Add(_localProducts.array[i].ID);
            }
        }

        /// <summary>
        /// Linear search with exact string comparison; returns null when no local product matches.
        /// </summary>
        protected IStoreProduct GetLocalProductByID(string productID)
        {
            for (var i = 0; i < _localProducts.size; i++)
            {
                var product = _localProducts.array[i];
                if (product.ID == productID)
                    return product;
            }
            return null;
        }
        
        /// <summary>
        /// Appends bank IAP entries first, then offer payments; entries with an empty SKU and null
        /// offers are skipped, and duplicate SKUs are kept.
        /// </summary>
        protected void FetchLocalProducts(IList<IStoreProduct> buffer)
        {
            foreach (var payment in GameData.BankIAPs)
            {
                if (string.IsNullOrEmpty(payment.SKU))
                    continue;

                buffer.Add(AsProduct(payment));
            }
            var offers = GameData.Offers;
            var iterator = offers.GetEnumerator();
            while (iterator.MoveNext())
            {
                var entity = iterator.Current;
                if (entity == null) continue;

                var payment = entity.OfferPayment;
                if (string.IsNullOrEmpty(payment.SKU))
                    continue;

                buffer.Add(AsProduct(payment));
            }
        }

        /// <summary>
        /// Returns the first unconsumed transaction whose product ID matches exactly, or null.
        /// </summary>
        protected IStoreTransaction GetUnconsumedTransactionByProductID(string productID)
        {
            for (var i = 0; i < _unconsumed.size; i++)
            {
                if (_unconsumed[i].ProductID == productID)
                    return _unconsumed[i];
            }
            return null;
        }

        /// <summary>
        /// Upserts by transaction ID. If an entry with ID "t1" exists it is replaced in place;
        /// otherwise the transaction is appended.
        /// </summary>
        protected void UpdateUncosumed(IStoreTransaction transaction)
        {
            for (int i = 0; i < _unconsumed.size; i++)
            {
                if (_unconsumed[i].ID != transaction.ID) continue;
                _unconsumed[i] = transaction;
                return;
            }
            _unconsumed.Add(transaction);
        }

        /// <summary>
        /// Store generic function to accept a collection of store product types and convert them to <see cref="IStoreProduct"/>.
        /// </summary>
        /// <typeparam name="T">The type of the products</typeparam>
        /// <param name="items">The list of products (raw)</param>
        /// <param name="transform">
        /// Optional function to transform the type to `IStoreProduct`.
        /// `Unity IAP`'s internal types work well with the typecast.
        /// </param>
        /// <remarks>
        /// When `transform` is omitted the the casting is used to convert the type to `IStoreProduct`
        /// </remarks>
        protected void ConfirmProductList<T>(IList<T> items, Func<T, IStoreProduct> transform = null)
        {
            var i = 0;
            // A null list is treated as empty, and the product request is still resolved.
            var count = items != null ? items.Count : 0;
            while (i < count)
            {
                var item = items[i];
                // Without a transform, items that are not IStoreProduct cast to null and are
                // dropped, as are null results from the transform.
                var product = transform != null ? transform(item) : item as IStoreProduct;
                // Advanced before the null check so skipped items cannot stall the loop.
                i++;
                if (product == null)
                    continue;

                _products.Add(product);
            }

            this.Log("Products received", _products);

            // resolve and clear the promise
            var promise = _productsPromise;
            _productsPromise = null;
            promise.Resolve();
        }

        /// <summary>
        /// The product list stays as RefreshProducts cleared it (empty), so the next FetchProducts
        /// asks the platform again.
        /// </summary>
        protected void RejectProductList(object error)
        {
            this.Log("Products refresh error: " + error, LogType.Error);

            var promise = _productsPromise;
            _productsPromise = null;
            promise.Reject(error);
        }

        /// <summary>
        /// With forceConsume true, the purchase caller's future settles only when the follow-up
        /// consumption does; with false, it resolves here directly.
        /// </summary>
        protected void ConfirmPurchase(IStoreTransaction transaction, bool forceConsume = true)
        {
            if (transaction == null)
            {
                RejectTransaction("Can't confirm purchase because active transaction is null!");
                return;
            }

            var productID = transaction.ProductID;
            // The confirmed product must match the pending one; a mismatch rejects the pending
            // transaction.
            if (!ValidateTransactionConfirm(productID))
                return;

            // Saved and cleared first, so Consume can open a fresh transaction for the same
            // purchase.
            var promise = _transactionPromise;
            ClearTransaction();
            
            if (forceConsume)
            {
                var future = Consume(transaction);
                if (promise != null)
                    future.Always(promise);
            }
            else
            {
                this.Log("Purchase CONFIRM: ", transaction);
                OnConfirmingTransaction(transaction);
                promise.Resolve(transaction);
            }
        }

        protected void ConfirmConsume(IStoreTransaction transaction)
        {
            if (transaction == null)
            {
                RejectTransaction("Can't confirm consume because active transaction is null!");
                return;
            }
            // Removes every unconsumed entry with this transaction ID. It runs backwards so
            // RemoveAt does not skip entries, and it runs before validation, so the cache is
            // cleaned even when no matching transaction is pending.
            for (var i = _unconsumed.size - 1; i >= 0; i--)
            {
                if (_unconsumed[i].ID != transaction.ID)
                    continue;
                _unconsumed.RemoveAt(i);
            }

            var productID = transaction.ProductID;
            if (!ValidateTransactionConfirm(productID))
                return;

            var promise = _transactionPromise;
            ClearTransaction();

            this.Log("Consume CONFIRM: ", transaction);
            // The subclass hook sees the transaction before the caller's future resolves.
            OnConfirmingTransaction(transaction);
            promise.Resolve(transaction);
        }

        protected void RejectTransaction(object error)
        {
            // The log line and the OnRejectingTransaction hook run even when no transaction is
            // pending.
            this.Log("Transaction REJECT: " + error + " productID: " + _transactionProductID, LogType.Error);
            OnRejectingTransaction(error);
            if (_transactionPromise == null)
            {
                this.Log("Can't reject transaction because it is null!", LogType.Error);
                ClearTransaction();
                return;
            }
            // State is cleared before Reject, so rejection handlers can start a new purchase.
            var promise = _transactionPromise;
            ClearTransaction();
            promise.Reject(error);
        }

        protected virtual void OnConfirmingTransaction(IStoreTransaction transaction)
        {
        }

        protected virtual void OnRejectingTransaction(object error)
        {
        }

        protected override void Dispose(bool disposing)
        {
            this.Log("Dispose IAP");

            if (_instnace == this)
                _instnace = null;
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Returns true only when a transaction is pending and its product ID equals productID.
        /// Example: pending "gem_1" and a confirm for "gem_2" rejects the gem_1 transaction and
        /// returns false.
        /// </summary>
        private bool ValidateTransactionConfirm(string productID)
        {
            if (_transactionPromise == null)
            {
                this.Log("Can't confirm transaction because active transaction is null!", LogType.Error);
                ClearTransaction();
                return false;
            }
            if (_transactionProductID != productID)
            {
                RejectTransaction("Transaction product ID doesn't match requested product ID: " + _transactionProductID);
                return false;
            }
            return true;
        }

        private void ClearTransaction()
        {
            _transactionPromise = null;
            _transactionProductID = null;
        }

        /// <summary>
        /// Each Request method must eventually report through the matching Confirm or Reject
        /// method. Otherwise the future never settles and HasActiveTransaction stays true.
        /// </summary>
        protected abstract void RequestProducts();
        protected abstract void RequestPurchase(string productID);
        protected abstract void RequestConsume(IStoreTransaction transaction);

        #region Logging
        /// <summary>
        /// Tags each line with the runtime type name, so the concrete platform subclass shows up in
        /// the log.
        /// </summary>
        protected void Log(object message, LogType type = LogType.Log)
        {
            var tag = GetType().Name;
            Debug.logger.Log(type, (object)(tag + " >> " + message));
        }
        /// <summary>
        /// Writes a multi-line dump with the transaction's fields indented beneath the message; the
        /// transaction must not be null.
        /// </summary>
        protected void Log(object message, IStoreTransaction transaction, LogType type = LogType.Log)
        {
            var prefix = GetType().Name;
            using (var builder = IndentedWriter.Get())
            {
                builder.Write(prefix);
                builder.Write(" >> ");
                builder.Write(message);
                builder.WriteLine(" Transaction: ");

                builder.Indent++;
                builder.WriteLine("ID: ", transaction.ID);
                builder.WriteLine("ProductID: ", transaction.ProductID);
                builder.WriteLine("Receipt: ", transaction.Receipt);
                builder.WriteLine("Data: ", transaction.Data);
                builder.Indent--;

                Debug.logger.Log(type, builder);
            }
        }
        /// <summary>
        /// A null collection is logged as a list of zero products.
        /// </summary>
        protected void Log(string text, IList<IStoreProduct> collection, LogType type = LogType.Log)
        {
            var count = collection != null ? collection.Count : 0;
            using (var builder = IndentedWriter.Get())
            {
                builder.Write(GetType().Name);
                builder.Write(" >> ");
                builder.Write(text);
                builder.Write(": ProductList [");
                builder.Write(count);
                builder.Write("]");
                builder.WriteLine();
                builder.Indent++;
                for (var i = 0; i < count; i++)
                {
                    builder.WriteLine();
                    var product = collection[i];
                    builder.Write("{ ");
                    builder.Write("ID: ");
                    builder.Write(product.ID);
                    builder.Write(", ");
                    builder.Write("Price: ");
                    builder.Write(product.Price);
                    builder.Write(", ");
                    builder.Write("CurrencySymbol: ");
                    builder.Write(product.CurrencySymbol);
                    builder.Write(", ");
                    builder.Write("CurrencyCode: ");
                    builder.Write(product.CurrencyCode);
                    builder.Write(", ");
                    builder.Write("FormattedPrice: ");
                    builder.Write(product.FormattedPrice);
                    builder.Write(" }");
                }
                builder.Indent--;

                Debug.logger.Log(type, builder.AsText());
            }
        }
        #endregion // Logging

        /// <summary>
        /// Create valid <see cref="IStoreProduct"/> instance based on <see cref="PaymentBountyEntity"/>.
        /// </summary>
        /// <param name="payment">Data object containg cost.</param>
        private static IStoreProduct AsProduct(PaymentBountyEntity payment)
        {
            // realCost is in cents: 499 gives 4.99 and the price "4.99", while 500 gives "5".
            // double.ToString follows the current culture, so the decimal separator depends on the
            // device locale.
            var cost = payment.realCost / 100.0; // runtime data is in cents
            var price = cost.ToString();
            return new StoreProduct
            {
                ID = payment.SKU,
                Price = price,
                CurrencyCode = "USD",
                CurrencySymbol = "$",
                FormattedPrice = "$" + price
            };
        }
    }

    /// <summary>
    /// Utility extensions for store service object
    /// </summary>
    public static class StoreServiceExtensions
    {
        /// <summary>
        /// Returns null for a null service or product list, otherwise the first product whose ID
        /// matches exactly.
        /// </summary>
        [CanBeNull]
        public static IStoreProduct GetProductByID([CanBeNull] this IStoreService service, string productID)
        {
            if (service == null)
                return null;
            var products = service.Products;
            var count = products != null ? products.Count : 0;
            for (var i = 0; i < count; i++)
            {
                var product = products[i];
                if (product.ID == productID)
                    return product;
            }
            return null;
        }

        /// <summary>
        /// Never returns null. It waits for FetchProducts, then resolves with the product or
        /// rejects with "Product not found!".
        /// </summary>
        [NotNull]
        public static IFuture<IStoreProduct> FetchProductByID([CanBeNull] this IStoreService service, string productID)
        {
            if (service == null)
                return Promise.Reject<IStoreProduct>("Service is null!");

            return service.FetchProducts().Thenf(() =>
            {
                var product = service.GetProductByID(productID);
                return product != null 
                    ? Promise.Resolve(product) 
                    : Promise.Reject<IStoreProduct>("Product not found!");
            });
        }
    }
}
