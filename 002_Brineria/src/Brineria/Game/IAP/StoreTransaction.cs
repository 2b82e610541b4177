using UnityEngine;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Transaction class is unbound from its corresponding StoreService, an is being used
    /// currently just as DTO.
    ///
    /// If StoreManager is able to work with multiples stores successfully, then it could
    /// be redesigned to istantiate a transaction as needed from a IStoreService Pool or
    /// directly from the StoreService.
    /// </summary>
    public class StoreTransaction : IStoreTransaction
    {
        public StoreTransaction() {}
        /// <summary>
        /// The ID of the transaction.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The ID of the purchased product.
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// If the transaction failed, this describes the error when it occurred.
        /// May be null in some cases. Use with extreme caution.
        /// </summary>
        public object Error { get; set; }

        /// <summary>
        /// Requests purchase again for this transaction.
        /// </summary>
        public void PurchaseRetry() {}

        /// <summary>
        /// If the transaction completed, finishes the transaction.
        /// </summary>
        public void Finish() {}

        /// <summary>
        /// The raw transaction receipt.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The raw transaction signature.
        /// </summary>
        public string Signature { get; set; }

        #region object

        /// <summary>
        /// Includes Data and Signature in full, so logging it prints the raw receipt.
        /// </summary>
        public override string ToString()
        {
            return $"ID: {ID}, ProductID: {ProductID}, Error: {Error}, Data: {Data}, Signature: {Signature}";
        }

        #endregion
    }
}
