/*
 * Offers null-tolerant dictionary lookups that return default or a given fallback. It also has
 * helpers that run actions on a key's value only when the key is present.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX
{
	public static class DictionaryExtensions
	{
		public static TValue TryGet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			// A null key returns default instead of reaching TryGetValue, which throws on a null
			// key for Dictionary.
			if (dictionary == null || key == null) return default(TValue);
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : default(TValue);
		}

		public static TValue TryGetAny<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, params TKey[] keys)
		{
			if (dictionary == null)
				return default(TValue);
			if (keys == null || keys.Length < 1)
				return default(TValue);
			
			TValue value;
			// Keys are tried in order and the first one present wins. With keys a and b and only b
			// stored, b's value comes back.
			for (int i = 0, iiLen = keys.Length; i < iiLen; i++)
			{
				if (dictionary.TryGetValue(keys[i], out value))
					return value;
			}
			return default(TValue);
		}

		public static TValue TryGet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			if (dictionary == null || key == null) return defaultValue;
			TValue value;
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}
		
		public static void ForKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Action<TValue> action)
		{
			// A null action throws even when the dictionary is null, while a missing key does
			// nothing.
			if (action == null)
				throw new ArgumentNullException("action");
			
			if (dictionary == null) return;
			TValue value;
			if (dictionary.TryGetValue(key, out value))
				action(value);
		}

		public static void ForKeyMany<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, IList<Action<TValue>> actions)
		{
			if(actions==null)
				throw new ArgumentNullException("actions");
			if (dictionary == null) return;
			if (actions.Count < 1) return;
			
			TValue value;
			if(!dictionary.TryGetValue(key, out value))
				return;
			
			// Actions run in list order; an exception stops the ones after it.
			for (int i = 0, iiLen = actions.Count; i < iiLen; i++)
			{
				actions[i](value);
			}
		}

		public static void ForKeyMany<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, params Action<TValue>[] actions)
		{
			// Unlike the list overload, a null array returns quietly.
			if (actions == null) return;
			if (dictionary == null) return;
			if (actions.Length < 1) return;
			
			TValue value;
			if(!dictionary.TryGetValue(key, out value))
				return;
			
			for (int i = 0, iiLen = actions.Length; i < iiLen; i++)
			{
				actions[i](value);
			}
		}
	}
}
