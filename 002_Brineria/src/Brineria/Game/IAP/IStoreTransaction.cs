namespace Brineria.Game.IAP
{
    /// <summary>
    /// A purchase reported by the store.
    /// </summary>
    public interface IStoreTransaction
    {
        string ID { get; }
        string ProductID { get; }
        string Receipt { get; }
        string Data { get; }
        string Signature { get; }
    }
}
