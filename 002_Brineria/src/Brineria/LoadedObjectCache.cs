/*
 * Keeps loaded Unity objects in a static dictionary whose keys ignore case, so "Foo" and "foo"
 * share one entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brineria {
    public static class LoadedObjectCache {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns null for a missing key; when remove is true, the entry is taken out, so the next
        /// call misses.
        /// </summary>
        public static Object GetObject(string key, bool remove) {
            Object obj;
            if (!cache.TryGetValue(key, out obj))
                return null;
            if (remove)
                cache.Remove(key);
            return obj;
        }

        /// <summary>
        /// Overwrites any existing entry for the key.
        /// </summary>
        public static void CacheObject(string key, Object value) {
            cache[key] = value;
        }

    }
}
