/*
 * Holds the fetched products and the unconsumed transactions, and returns IFuture handles for
 * fetching products, for buying by product ID and for consuming a transaction.
 */
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// In-app purchases of one platform store.
    /// </summary>
    public interface IStoreService
    {
        IList<IStoreProduct> Products { get; }
        IList<IStoreTransaction> Unconsumed { get; }
        bool HasActiveTransaction { get; }

        IFuture FetchProducts();
        IFuture<IStoreTransaction> Purchase(string productID);
        IFuture<IStoreTransaction> Consume(IStoreTransaction transaction);
        void NotifyRewarded(IStoreTransaction transaction);
    }
}
