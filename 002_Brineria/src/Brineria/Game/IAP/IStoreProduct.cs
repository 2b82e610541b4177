namespace Brineria.Game.IAP
{
    /// <summary>
    /// A product offered by the store, with its price as the store formats it.
    /// </summary>
    public interface IStoreProduct
    {
        string ID { get; }
        string Price { get; }
        string CurrencyCode { get; }
        string CurrencySymbol { get; }
        string FormattedPrice { get; }
    }
}
