/*
 * Hands out shared PropertyChangedEventArgs instances so notifications reuse one object per
 * property name instead of allocating each time. Null and empty names map to two fixed instances.
 * Other names are cached lazily by their string hash code until ClearPropertyCache empties the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BRARIMEX.Reactive
{
    public static class ReactiveDomain
    {
        private static readonly Dictionary<int, PropertyChangedEventArgs> propertyCache = new Dictionary<int, PropertyChangedEventArgs>(Int32Comparer.Default);

        public static readonly PropertyChangedEventArgs NullProperty = new PropertyChangedEventArgs(null);
        public static readonly PropertyChangedEventArgs EmptyProperty = new PropertyChangedEventArgs(String.Empty);

        public static PropertyChangedEventArgs GetProperty(string propertyName)
        {
            if (propertyName == null)
            {
                return NullProperty;
            }

            if (propertyName.Length < 1)
            {
                return EmptyProperty;
            }

            PropertyChangedEventArgs res;
            // Example: the first call for "Name" stores a new args object under
            // "Name".GetHashCode(), and later calls return that same object.
            int hash = propertyName.GetHashCode();
            if (!propertyCache.TryGetValue(hash, out res))
            {
                propertyCache[hash] = res = new PropertyChangedEventArgs(propertyName);
            }

            return res;
        }

        public static void ClearPropertyCache()
        {
            propertyCache.Clear();
        }
    }
}
