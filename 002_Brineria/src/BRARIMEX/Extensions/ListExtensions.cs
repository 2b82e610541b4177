using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Extensions
{
	/// <summary>
	/// Null-safe list helpers: a null list reads as empty.
	/// </summary>
	public static class ListExtensions
	{
		public static bool IsNullOrEmpty<T>(this IList<T> list)
		{
			return list == null || list.Count < 1;
		}

		public static bool HasElements<T>(this ICollection<T> collection)
		{
			return collection != null && collection.Count > 0;
		}

		/// <summary>
		/// The item at index, or default when the list is null or the index is out of range.
		/// </summary>
		public static T GetByIndex<T>(this IList<T> list, int index)
		{
			if (list == null || index < 0 || index >= list.Count)
				return default(T);

			return list[index];
		}

		public static T TryFind<T>(this IList<T> list, Predicate<T> match, T defaultValue = default(T))
		{
			if (list == null)
				return defaultValue;

			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					return list[i];
			}

			return defaultValue;
		}

		public static bool TryExists<T>(this IList<T> list, Predicate<T> match)
		{
			if (list == null)
				return false;

			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					return true;
			}

			return false;
		}

		public static bool TryContains<T>(this ICollection<T> collection, T item)
		{
			return collection != null && collection.Contains(item);
		}

		/// <summary>
		/// Empties the list when there is one; gives the list back.
		/// </summary>
		public static IList<T> TryClear<T>(this IList<T> list)
		{
			if (list != null)
				list.Clear();
			return list;
		}

		/// <summary>
		/// Adds the item when there is a list; gives the list back.
		/// </summary>
		public static IList<T> TryAdd<T>(this IList<T> list, T item)
		{
			if (list != null)
				list.Add(item);
			return list;
		}

		/// <summary>
		/// The index of the first item that matches; -1 when none does or the list is null.
		/// </summary>
		public static int IndexOf<T>(this IList<T> list, Func<T, bool> match)
		{
			if (list == null)
				return -1;
			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					return i;
			}
			return -1;
		}

		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			if (items == null)
				return;

			foreach (var item in items)
				collection.Add(item);
		}

		public static int TryCount<T>(this ICollection<T> collection)
		{
			return collection != null ? collection.Count : 0;
		}

		public static int TryCount<T>(this IList<T> list, Predicate<T> match)
		{
			if (list == null)
				return 0;

			int count = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					count++;
			}

			return count;
		}

		public static void TryForEach<T>(this IList<T> list, Action<T> action)
		{
			if (list == null)
				return;

			for (int i = 0; i < list.Count; i++)
			{
				action(list[i]);
			}
		}

		/// <summary>
		/// The index of the matching item that sorts first by the comparison, or -1.
		/// </summary>
		public static int IndexOf<T>(this IList<T> list, Func<T, bool> match, Comparison<T> comparison)
		{
			int best = -1;
			for (int i = 0; i < list.Count; i++)
			{
				if (!match(list[i]))
					continue;
				if (best < 0 || comparison(list[i], list[best]) < 0)
					best = i;
			}

			return best;
		}

		public static void ForEach<T>(this IList<T> list, Action<T> action)
		{
			for (int i = 0; i < list.Count; i++)
			{
				action(list[i]);
			}
		}

		/// <summary>
		/// Only the items that match get the action.
		/// </summary>
		public static void ForEach<T>(this IList<T> list, Action<T> action, Predicate<T> match)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					action(list[i]);
			}
		}

		/// <summary>
		/// Adds default items until the list holds count items.
		/// </summary>
		public static void Expand<T>(this IList<T> list, int count)
		{
			while (list.Count < count)
			{
				list.Add(default(T));
			}
		}

		public static void EnsureCapacity<T>(List<T> list, int capacity)
		{
			if (list.Capacity < capacity)
				list.Capacity = Math.Max(capacity, list.Capacity * 2);
		}

		/// <summary>
		/// Only a List grows its capacity ahead; other lists are left as they are.
		/// </summary>
		public static void EnsureCapacity<T>(this IList<T> list, int capacity)
		{
			var asList = list as List<T>;
			if (asList != null)
				EnsureCapacity(asList, capacity);
		}

		/// <summary>
		/// The item at index taken modulo the count, or default when the list is null or empty.
		/// </summary>
		public static T GetWrapped<T>(this IList<T> list, int index)
		{
			if (list == null || list.Count < 1)
				return default(T);

			var count = list.Count;
			return list[((index % count) + count) % count];
		}

		/// <summary>
		/// A random item, or default when the list is null or empty.
		/// </summary>
		public static T GetRandom<T>(this IList<T> list)
		{
			if (list == null || list.Count < 1)
				return default(T);

			return list[BRARIMEXMath.Random.Next(list.Count)];
		}

		/// <summary>
		/// A random item among those that match, or default when none does.
		/// </summary>
		public static T GetRandom<T>(this IList<T> list, Predicate<T> match)
		{
			if (list == null)
				return default(T);

			int matches = 0;
			T result = default(T);

			// Each match replaces the pick with chance 1/n, so every match is equally likely.
			for (int i = 0; i < list.Count; i++)
			{
				if (!match(list[i]))
					continue;

				matches++;
				if (BRARIMEXMath.Random.Next(matches) == 0)
					result = list[i];
			}

			return result;
		}

		public static List<object> GetPage(this IList source, int index, int pageSize)
		{
			var page = new List<object>(pageSize);
			GetPage(source, index, pageSize, page);
			return page;
		}

		/// <summary>
		/// Appends the items of page index (pages of pageSize items) to retVal.
		/// </summary>
		public static void GetPage(this IList source, int index, int pageSize, IList retVal)
		{
			if (source == null)
				return;

			int end = Math.Min(source.Count, (index + 1) * pageSize);
			for (int i = Math.Max(0, index * pageSize); i < end; i++)
			{
				retVal.Add(source[i]);
			}
		}

		public static List<T> GetPage<T>(this IList<T> source, int index, int pageSize)
		{
			var page = new List<T>(pageSize);
			GetPage(source, index, pageSize, page);
			return page;
		}

		public static void GetPage<T>(this IList<T> source, int index, int pageSize, IList<T> retVal)
		{
			if (source == null)
				return;

			int end = Math.Min(source.Count, (index + 1) * pageSize);
			for (int i = Math.Max(0, index * pageSize); i < end; i++)
			{
				retVal.Add(source[i]);
			}
		}
	}
}
