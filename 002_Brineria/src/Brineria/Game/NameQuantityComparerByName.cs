/*
 * Orders NameQuantity pairs by name alone with an ordinal comparison. Quantity is ignored, so
 * equal names compare as equal.
 */
using Brineria.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brineria.Game
{
    public struct NameQuantity
    {
        public string name;
        public int quantity;

        public NameQuantity(string name, int quantity)
        {
            this.name = name;
            this.quantity = quantity;
        }
    }

    public class NameQuantityComparerByName : IComparer<NameQuantity>
    {
        public static readonly NameQuantityComparerByName Default = new NameQuantityComparerByName();
        public int Compare(NameQuantity x, NameQuantity y)
        {
            // Ordinal compares char codes, so "Zinc" sorts before "apple" ('Z' is 90, 'a' is 97).
            // A null name sorts first.
            return String.CompareOrdinal(x.name, y.name);
        }
    }
}
