/*
 * Keeps a public list ordered by an optional comparer, sorting it again after inserts. Without a
 * comparer it stays in insertion order.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game
{
    public class OrderedList<T>
    {
        public List<T> Values;
        public IComparer<T> Comparer;

        public OrderedList()
        {
            Values = new List<T>();
        }

        public OrderedList(IComparer<T> comparable) : this()
        {
            Comparer = comparable;
        }

        public void Add(T value)
        {
            // Each Add sorts the whole list, while AddRange appends everything and sorts only
            // once.
            Values.Add(value);
            if (Comparer != null)
                Values.Sort(Comparer);
        }

        public void Remove(T value)
        {
            // Removes only the first matching occurrence.
            if(Values.Contains(value))
                Values.Remove(value);
        }

        public void AddRange(IEnumerable<T> values)
        {
            foreach (var value in values)
                Values.Add(value);
            if (Comparer != null)
                Values.Sort(Comparer);
        }
    }
}
