namespace Brineria.Game.IAP
{
    /// <summary>
    /// Plain product data filled in by the store services.
    /// </summary>
    public class StoreProduct : IStoreProduct
    {
        public StoreProduct() {}

        /// <summary>
        /// The ID of the product
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The price of the product
        /// </summary>
        public string Price { get; set; }
        
        /// <summary>
        /// The code of the currency used to price this product.
        /// </summary>
        public string CurrencyCode { get; set; }
        
        /// <summary>
        /// The currency symbol for this product.
        /// </summary>
        public string CurrencySymbol { get; set; }
        
        /// <summary>
        /// The formatted price (price + currency symbol).
        /// </summary>
        public string FormattedPrice { get; set; }
    }
}
