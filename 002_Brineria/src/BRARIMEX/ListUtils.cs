/*
 * Index-based helpers for IList<T> that treat a null list as empty instead of throwing, and scan
 * items in index order.
 */
using System;
using System.Collections.Generic;
using Runtime = System.Runtime;


namespace BRARIMEX
{
	public static class ListUtils
	{
		/// <summary>
		/// Returns the first item, by index, for which match is true; if nothing matches or the
		/// list is null, returns defaultValue.
		/// </summary>
		public static T Find<T>(this IList<T> source, Func<T, bool> match, [System.Runtime.InteropServices.Optional] T defaultValue)
		{
			if (source != null)
			{
				int i = 0;
				for (int n = source.Count; i < n; i++)
				{
					if (match(source[i]))
						return source[i];
				}
			}

			return defaultValue;
		}

		public static bool Any<T>(this IList<T> source, Func<T, bool> match)
		{
			if (source == null)
				return false;
			int i = 0;
			for (int n = source.Count; i < n; i++)
			{
				if (match(source[i]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Out-of-range indices are pinned to the ends: with 4 items, -2 reads item 0 and 9 reads
		/// item 3. A null or empty list gives default(T).
		/// </summary>
		public static T GetClamped<T>(this IList<T> source, int index)
		{
			if (source == null || source.Count == 0)
				return default(T);
			return source[index < 0 ? 0 : index >= source.Count ? source.Count - 1 : index];
		}

		/// <summary>
		/// Calls action with each index and item in order; a null list calls nothing.
		/// </summary>
		public static void ForEachIndex<T>(this IList<T> source, Action<int, T> action)
		{
			if (source == null)
				return;
			for (int i = 0; i < source.Count; i++)
				action(i, source[i]);
		}
	}
}
