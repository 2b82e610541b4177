/*
 * Groups failed facts by key and creates a key's list only on its first failure, so IsEmpty stays
 * true until a false fact is recorded.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Automation
{
	public class AutomationFactsByKey<T>
	{
		protected readonly Dictionary<T, IList<Fact>> dictionary;
		
		public AutomationFactsByKey()
		{
			dictionary = new Dictionary<T, IList<Fact>>();
		}

		public AutomationFactsByKey(IEqualityComparer<T> comparer)
		{
			dictionary = new Dictionary<T, IList<Fact>>(comparer);
		}
		
		public bool IsEmpty { get { return dictionary.Count < 1; } }

		public void Error(T key, Fact error)
		{
			// Facts whose Truth is true are dropped, so only failures are stored.
			if(error.Truth)
				return;

			IList<Fact> errors;
			if(!dictionary.TryGetValue(key, out errors))
			{
				errors = new DynamicArray<Fact>();
				dictionary[key] = errors;
			}
			
			errors.Add(error);
		}
		
		/// <summary>
		/// Returns false and a null list for a key with no recorded failure.
		/// </summary>
		public bool GetFacts(T key, out IList<Fact> errors)
		{
			return dictionary.TryGetValue(key, out errors);
		}
	}
}
