/*
 * Pairs a key and a value in a mutable struct that is compared field by field with the default
 * equality comparers; the non-generic KeyValue.Create infers both type arguments.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX
{
    public static class KeyValue
    {
        public static KeyValue<TKey, TValue> Create<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValue<TKey, TValue>(key, value);
        }
    }

    public struct KeyValue<TKey, TValue> : IEquatable<KeyValue<TKey, TValue>>
    {
        /// <summary>
        /// Shared selector delegates, created once per closed type, that project a pair to its key
        /// or its value.
        /// </summary>
        public static readonly Func<KeyValue<TKey, TValue>, TKey> GetKey = x => x.key;
        public static readonly Func<KeyValue<TKey, TValue>, TValue> GetValue = x => x.value;

        public TKey key;
        public TValue value;

        public KeyValue(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }

        static KeyValue()
        {
            // Runs once per closed generic type and records in TypeMeta whether either argument is
            // a reference type, so KeyValue<int, float> records false and KeyValue<int, string>
            // records true.
            TypeMeta meta = TypeMeta.Require(typeof(KeyValue<TKey, TValue>));
            meta.HasReferenceTypes = !typeof(TKey).IsValueType || !typeof(TValue).IsValueType;
        }

        public bool IsEmpty()
        {
            // True only when both fields equal their defaults: (0, null) is empty, and (0, "a") is
            // not.
            return EqualityComparer<TKey>.Default.Equals(key, default(TKey)) &&
                EqualityComparer<TValue>.Default.Equals(value, default(TValue));
        }

        public bool Equals(KeyValue<TKey, TValue> other)
        {
            return EqualityComparer<TKey>.Default.Equals(key, other.key) &&
                EqualityComparer<TValue>.Default.Equals(value, other.value);
        }

        public override string ToString()
        {
            return (key == null ? "(null)" : key.ToString()) + " : " + (value == null ? "(null)" : value.ToString());
        }
    }
}
