/*
 * Applies a batch transfer to a stock as one all-or-nothing step. Transfer reads every (item,
 * signed quantity) pair from the transfer's stream and sums them per item into a buffer that the
 * subclass supplies through GetQueueBuffer. Each withdrawal is checked against the stored amount
 * plus the amounts still pending. Only after the whole stream passes, along with the total-count
 * and capacity checks, are the sums written into the inherited items dictionary and totalCount. A
 * dry run stops just before that write.
 */
using System.Collections.Generic;

using BRARIMEX;

namespace Brineria.Game
{
    /// <summary>
    /// Serves as base class for effective stocks represents single dictionary of items instantionated for each of agents in the game.
    /// </summary>
    /// <typeparam name="T">The type of item records inside stock.</typeparam>
    /// 
    public abstract class BasicStock<T> : Stock<T> , IStockTransferGate<IStockTransfer<T>>
    {
        /// <summary>
        /// Must return a dictionary that collects per-item running sums for one Transfer call; a
        /// successful commit hands it to Disposer.Dispose.
        /// </summary>
        protected abstract Dictionary<T, int> GetQueueBuffer();



        protected BasicStock(Dictionary<T, int> items)
            : base(items)
        {
        }


        public int Transfer(IStockTransfer<T> transfer, out object error, bool dryRun)
        {
            IStockTransferStream<T> stream;

            transfer.GetStream(out stream);

            if(stream == null)
            {
                error = "Unable to acquire transfer stream!";
                return -1;
            }

            int index, alreadyPrepared;
            int netChange = 0, added = 0;

            var delta = GetQueueBuffer();
            var options = transfer.Options;

            using (stream)
            {
                index = 0;

                T item; int value;  while (stream.Next(out item, out value))
                {
                    // oldValue is the running sum of earlier entries for this item in this stream,
                    // and alreadyPrepared is the stored amount; TryGetValue leaves 0 when either
                    // is missing.
                    int oldValue; delta.TryGetValue(item, out oldValue);

                    items.TryGetValue(item, out alreadyPrepared);

                    if (value > 0)
                        added += value;

                    // Each withdrawal is checked against the stored amount plus the running sum
                    // for that item.
                    if (value < 0 && alreadyPrepared + oldValue + value < 0)
                    {
                        error = "Stock doesn't have enough items!";
                        // ~index encodes the failing entry as -(index+1), so a failure at the
                        // third entry (index 2) returns -3.
                        return ~index;
                    }

                    netChange += value;
                    delta[item] = oldValue + value;

                    ++index;
                }
            }

            if (index <= 0)
            {
                error = "Transfer stream is empty!";
                return -1;
            }

            int newTotalCount = this.totalCount + netChange;

            if (newTotalCount < 0)
            {
                error = "Transfer produce negative value of total items count!";
                return ~index;
            }

            // added is the gross deposit while newTotalCount is net: with 8 stored, capacity 10,
            // +5 of one item and -4 of another gives 9 and passes. A negative capacity means no
            // limit.
            if (added > 0 && !options.overflow && newTotalCount > this.totalCapacity && totalCapacity >= 0)
            {
                error = "Transfer produce overflow!";
                return ~index;
            }

            if (dryRun)
            {
                error = null;
                return 0;
            }

            foreach (var kv in delta)
            {
                var item = kv.Key;
                items.TryGetValue(item, out alreadyPrepared);

                int finalValue = alreadyPrepared + kv.Value;

                if (finalValue == 0)
                {
                    items.Remove(item);
                }
                else
                {
                    items[item] = finalValue;
                }
            }
            Disposer.Dispose(delta); delta = null;
            totalCount = newTotalCount;

            error = null;
            return 0;
        }
    }
}
