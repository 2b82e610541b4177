using System.Diagnostics.CodeAnalysis;

namespace Brineria.Game
{
    /// <summary>
    /// Instance of this class represents offer player statistics.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class PlayerOfferStatistics
    {
        /// <summary>
        /// Pairs an offer entity ID with how many times the player completed it.
        /// </summary>
        public int offerID;
        public int completeCount;
    }
}
