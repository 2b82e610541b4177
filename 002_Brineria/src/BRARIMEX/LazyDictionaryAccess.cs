/*
 * Bundles a dictionary with key and value collection views built once in the constructor, so
 * callers reuse the same view objects. The views track later changes to the dictionary, and
 * implicit conversions work in both directions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX
{

    public struct LazyDictionaryAccess<TKey, TValue>
    {
        public readonly Dictionary<TKey, TValue> dictionary;

        public readonly Dictionary<TKey, TValue>.KeyCollection keys;
        public readonly Dictionary<TKey, TValue>.ValueCollection values;

        public LazyDictionaryAccess(Dictionary<TKey, TValue> dictionary)
        {
            this.dictionary = dictionary;
            // The KeyCollection constructor throws ArgumentNullException for a null dictionary, so
            // converting null fails here.
            this.keys = new Dictionary<TKey, TValue>.KeyCollection(dictionary);
            this.values = new Dictionary<TKey, TValue>.ValueCollection(dictionary);
        }

        public static implicit operator LazyDictionaryAccess<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            return new LazyDictionaryAccess<TKey, TValue>(dictionary);
        }

        public static implicit operator Dictionary<TKey, TValue>(LazyDictionaryAccess<TKey, TValue> instance)
        {
            return instance.dictionary;
        }
    }

}
