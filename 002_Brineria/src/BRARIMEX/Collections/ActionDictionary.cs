/*
 * Names event dictionaries of one-argument actions, keyed by int or by any chosen key type.
 */
using System;

namespace BRARIMEX.Collections
{
	public class ActionDictionary<T> : EventDictionary<int, Action<T>>
	{
		public ActionDictionary()
		{
		}
	}

	public class ActionDictionary<TKey, T> : EventDictionary<TKey, Action<T>>
	{
		public ActionDictionary()
		{
		}
	}
}
