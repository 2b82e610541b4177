/*
 * Records storage overflow events in the session scope of stats flushed under the storage event
 * path. Each SubmitOverflow raises the overflow count. When the player cannot afford the expansion
 * price, it also stores how much of that price they hold.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
    public class StorageStats : UserStats
    {
        public readonly PlayerStorage storage;

        private static readonly PackKey overflowCountKey = "overflow_count";
        private static readonly PackKey overflowExpansionPriceFill = "overflow_expansion_price_fill";

        public StorageStats(PlayerStorage storage) : base("storage")
        {
            this.storage = storage;
        }

        public bool WasAnyOverflow
        {
            get { return Session(false).Int32(overflowCountKey) > 0; }
        }

        public void SubmitOverflow(IList<GameEntityCount> items, IList<GameEntityCount> priceOfExpansion)
        {
            Player player = storage.Player;

            var session = Session(true);
            PackValue overflowCount;
            session.TryGetValue(overflowCountKey, out overflowCount);
            // The count is raised before any early return, so it grows even when the price list is
            // empty.
            session[overflowCountKey] = overflowCount.AsInt32(0) + 1;

            var priceOfExpansionCount = 0;
            var playerInventoryCount = 0;
            // Price and holdings are summed over all entries, so the check compares combined
            // totals rather than each entity on its own.
            for (int n = 0, count = priceOfExpansion.Count; n < count; n++)
            {
                GameEntityCount priceItem = priceOfExpansion[n];
                priceOfExpansionCount += priceItem.count;
                playerInventoryCount += player.GetCount(priceItem.entity);
            }

            if (priceOfExpansionCount <= 0)
                return;

            if (playerInventoryCount >= priceOfExpansionCount)
                return;

            var filled = (float)playerInventoryCount / priceOfExpansionCount;
            // Stored as a percent string with one decimal, so 3 of 4 gives 75.0 % in the current
            // culture's format.
            session[overflowExpansionPriceFill] = filled.ToString("P1");
        }


    }
}
