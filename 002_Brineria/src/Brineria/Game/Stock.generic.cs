using System;
using System.Collections.Generic;

namespace Brineria.Game
{
    /// <summary>
    /// Expresses base functionality of stocks dedicated to count items of library fed to it.
    /// </summary>
    /// 
    /// <typeparam name="T">The type of items fed to it.</typeparam>
    /// 
    public class Stock<T> : Stock, IDisposable, IStock, IStock<T>, IStockGateDirect<T>
    {
        protected int totalCount;
        protected int totalCapacity;
        protected Dictionary<T, int> items;


        /// <summary>
        /// Expresses total count of items.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
        }

        /// <summary>
        /// Expresses unique count of items.
        /// </summary>
        public int DistinctCount
        {
            get { return items.Count; }
        }


        /// <summary>
        /// Gets or sets total capacity wich can't be exceeded by functions other than Set. Use -1 to define infinite capacity.
        /// </summary>
        public int TotalCapacity
        {
            // Get:
            get { return totalCapacity; }

            // Set:
            set { totalCapacity = value; }
        }

        /// <summary>
        /// Expresses normalized value containing ratio of stock and it's total capacity. Varies from 0 to 1 if capacity is defined.
        /// </summary>
        public float Fill
        {
            get
            {
                // Unlimited capacity reads as empty, and zero capacity reads as full, which avoids
                // a division by zero.
                if (totalCapacity < 0)
                    return 0.0f;

                if(totalCapacity == 0)
                    return 1.0f;


                // May exceed 1 after overflowing transfers or SetQuantity, e.g. 120 / 100 gives
                // 1.2.
                return (float)totalCount / totalCapacity;
            }
        }

        /// <summary>
        /// Gets dictionary of items in the stock.
        /// </summary>
        public Dictionary<T, int> Items
        {
            get { return items; }
        }


        /// <summary>
        /// Gets or sets number of given item currently possed by stock.
        /// Returns 0 if stock doesn't contain given item.
        /// Any get / set accessor except get, doesn't touch overflow capacity.
        /// </summary>
        /// <param name="item">The item to get count or set number of.</param>
        /// 
        public int this[T item] // indexer declaration
        {
            // Get:
            get
            {
                int value;
                items.TryGetValue(item, out value);

                return value;
            }

            // Set:
            set
            {
                SetQuantity(item, value);
            }
        }

        /// <summary>
        /// Returns number of given item currently possed by stock.
        /// Returns 0 if stock doesn't contain given item.
        /// </summary>
        /// <param name="item">The item to get count or set number of.</param>
        /// 
        public int Count(T item)
        {
            int value;
            items.TryGetValue(item, out value);

            return value;
        }


        // constructors:

        /// <summary>
        /// Creates empty stock instance.
        /// </summary>
        /// 
        public Stock()
            : base()
        {
            items = new Dictionary<T, int>();
            totalCount = 0;
        }

        /// <summary>
        /// Creates replica of given items dictionary.
        /// </summary>
        /// <param name="items">The source dictionary of items.</param>
        /// 
        public Stock(Dictionary<T, int> items)
            : base()
        {
            // Uses the given dictionary itself, so later changes through either reference are
            // shared.
            this.items = items;
            this.totalCount = CalculateTotalCount(items);
        }


        // interface:

        /// <summary>
        /// Allows you to set number of an item in the stock which doesn't modify total capacity (like all other functions except Clear) and doesn't require overflowing.
        /// Setting it to 0 removes the item.
        /// </summary>
        /// <param name="item">The stock item to set value of.</param>
        /// <param name="value">The value to set item number to.</param>
        /// 
        public bool SetQuantity(T item, int value)
        {
            int quantity;
            items.TryGetValue(item, out quantity);

            if (quantity == value)
                return false;

            if (value == 0)
            {
                items.Remove(item);
            }
            else
                items[item] = value;

            totalCount += value - quantity;
            return true;
        }



        /// <summary>
        /// Allows you to take and add items in the stock if resulting value won't exceed total capacity and won't be negative.
        /// </summary>
        /// <param name="quantity">A parameter indicating number of items to take / add.
        /// For identification of exact number of an item in the stock is impossible, so if item is not in the stock it's thought to has 0 items.</param>
        /// 
        public bool Transfer(T item, int quantity, TransferOptions options, out object error, bool dryRun)
        {
            error = null;

            int alreadyPossed;
            items.TryGetValue(item, out alreadyPossed);

            if (quantity < 0 && alreadyPossed < -quantity)
            {
                error = "Stock doesn't have enough items!";
                return false;
            }

            int newTotalCount = this.totalCount + quantity;

            if (newTotalCount < 0)
            {
                error = "Transfer produce negative value of total items count!";
                return false;
            }

            // Only deposits are capped. A negative capacity disables the check and OVERFLOW skips
            // it.
            if (quantity > 0 && !options.overflow && newTotalCount > this.totalCapacity && totalCapacity >= 0)
            {
                error = "Transfer produce overflow!";
                return false;
            }

            if (dryRun)
            {
                return true;
            }

            this.totalCount = newTotalCount;

            int finalValue = alreadyPossed + quantity;

            if (finalValue == 0)
            {
                items.Remove(item);
            }
            else
            {
                items[item] = finalValue;
            }

            return true;
        }


        /// <summary>
        /// /// Removes all items of given instance from the stock. Doesn't modify total capacity and doesn't require overflowing.
        /// /// Returns number of items removed.
        /// </summary>
        /// 
        public int Remove(T item)
        {
            int value;
            if(!items.TryGetValue(item, out value))
                return 0;

            bool alreadyPossed = items.Remove(item);
            if(!alreadyPossed)
                return 0;

            totalCount -= value;
            return value;
        }

        /// <summary>
        /// Removes all items from the stock. Doesn't modify total capacity and doesn't require overflowing.
        /// Returns number of items removed.
        /// </summary>
        /// 
        public int Clear()
        {
            int result = totalCount;
            items.Clear();
            totalCount = 0;
            return result;
        }


        /// <summary>
        /// Capacity is reset to 0 as well; a zero capacity reads as full and blocks deposits that
        /// are not flagged overflow.
        /// </summary>
        public virtual void Dispose()
        {
            totalCount = 0;
            totalCapacity = 0;

            if (items != null)
            {
                items.Clear();
            }
        }


        /// <summary>
        /// Sums the values with no overflow check.
        /// </summary>
        protected static int CalculateTotalCount(Dictionary<T, int> items)
        {
            int count = 0;
            foreach (var value in items.Values)
            {
                count += value; continue;
            }
            return count;
        }
    }
}
