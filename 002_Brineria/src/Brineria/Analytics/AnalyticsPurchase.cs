using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.IAP;

namespace Brineria.Analytics
{
    /// <summary>
    /// Purchase data sent to analytics.
    /// </summary>
    public struct AnalyticsPurchase
    {
        public IStoreProduct product;
        public IStoreTransaction transaction;
        /// <summary>
        /// In a default AnalyticsPurchase all three fields are null.
        /// </summary>
        public IList<GameEntityCount> rewards;
    }
}
