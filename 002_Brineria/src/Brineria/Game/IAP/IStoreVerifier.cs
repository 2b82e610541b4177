using BRARIMEX;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Checks a store transaction of a product.
    /// </summary>
    public interface IStoreVerifier
    {
        IFuture<TransactionVerifyResult> Verify(IStoreProduct product, IStoreTransaction transaction);
    }
}
