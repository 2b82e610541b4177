/*
 * Deep-copy helpers for ICopyable<T> values and lists, plus shallow list copies that share item
 * references. Each list form ends in one non-ref CopyListTo or CopyListRefsTo, which resizes the
 * target to the source length and fills it, reusing the target list when one is given. The ref
 * overloads store that result back into the caller's variable. A null source clears an existing
 * target and leaves a null target null.
 */
using System;
using System.Collections.Generic;


namespace BRARIMEX
{
	public static class CopyableUtils
	{
		/// <summary>
		/// A null source yields default(T); otherwise the copy comes from CopyTo, given no existing
		/// object to fill.
		/// </summary>
		public static T Copy<T>(this ICopyable<T> source)
		{
			return ReferenceEquals(source, null)
				? default(T)
				: source.CopyTo(default(T));
		}

		/// <summary>
		/// Lets CopyTo reuse the caller's current object as its target, then replaces the variable
		/// with whatever CopyTo returns.
		/// </summary>
		public static void CopyTo<T>(this ICopyable<T> source, ref T other)
		{
			other = ReferenceEquals(source, null)
				? default(T)
				: source.CopyTo(other);
		}


		public static IList<T> CopyList<T>(this IList<T> source)
			where T : ICopyable<T>
		{
			return CopyListTo<T>(source, null);
		}

		public static void CopyListTo<T>(this IList<T> source, ref IList<T> other)
			where T : ICopyable<T>
		{
			other = CopyListTo<T>(source, other);
		}

		public static void CopyListTo<T>(this IList<T> source, ref List<T> other)
			where T : ICopyable<T>
		{
			other = (List<T>)CopyListTo<T>(source, other);
		}

		/// <summary>
		/// Unlike the ref IList form, a null target becomes a new TList before copying, so the
		/// result keeps the caller's list type.
		/// </summary>
		public static void CopyListTo<TList, T>(this IList<T> source, ref TList other)
			where TList : class, IList<T>, new()
			where T : ICopyable<T>
		{
			if (ReferenceEquals(source, null))
			{
				if (!ReferenceEquals(other, null))
					other.Clear();
				return;
			}

			if (ReferenceEquals(other, null))
				other = new TList();

			other = (TList)CopyListTo<T>(source, other);
		}



		/// <summary>
		/// Example: with a source of 3 and a target of 5, items 4 and then 3 are removed from the
		/// end and slots 0-2 are copied into. With a source of 5 and a target of 2, slots 0-1 reuse
		/// their objects through CopyTo and 3 new copies are appended.
		/// </summary>
		public static IList<T> CopyListTo<T>(this IList<T> source, IList<T> other)
			where T : ICopyable<T>
		{
			if (ReferenceEquals(source, null))
			{
				if (!ReferenceEquals(other, null))
					other.Clear();
				return other;
			}

			int srcSize = source.Count;
			if (ReferenceEquals(other, null))
				other = new List<T>(srcSize);

			int i = 0;
			int oldSize = other.Count;
			for (; oldSize > srcSize; oldSize--)
				other.RemoveAt(oldSize - 1);
			for (int maxOld = oldSize; i < maxOld; i++)
				other[i] = source[i].CopyTo(other[i]);

			T newItem = default(T);
			for (int maxNew = srcSize; i < maxNew; i++)
				other.Add(source[i].CopyTo(newItem));

			return other;
		}

		public static IList<T> CopyListRefs<T>(this IList<T> source)
		{
			return CopyListRefsTo(source, null);
		}

		public static void CopyListRefsTo<T>(this IList<T> source, ref IList<T> other)
		{
			other = CopyListRefsTo(source, other);
		}

		public static void CopyListRefsTo<T>(this IList<T> source, ref List<T> other)
		{
			other = (List<T>)CopyListRefsTo(source, other);
		}

		/// <summary>
		/// The type arguments come as T, TList here, the reverse of CopyListTo&lt;TList, T&gt;.
		/// </summary>
		public static void CopyListRefsTo<T, TList>(this IList<T> source, ref TList other)
			where TList : class, IList<T>, new()
		{
			if (ReferenceEquals(source, null))
			{
				if (!ReferenceEquals(other, null))
					other.Clear();
				return;
			}

			if (ReferenceEquals(other, null))
				other = new TList();

			other = (TList)CopyListRefsTo(source, other);
		}



		/// <summary>
		/// Resizes the target the same way as CopyListTo, but each slot receives the source
		/// reference itself, so both lists share their items.
		/// </summary>
		public static IList<T> CopyListRefsTo<T>(this IList<T> source, IList<T> other)
		{
			if (ReferenceEquals(source, null))
			{
				if (!ReferenceEquals(other, null))
					other.Clear();
				return other;
			}

			int srcSize = source.Count;
			if (ReferenceEquals(other, null))
				other = new List<T>(srcSize);

			int i = 0;
			int oldSize = other.Count;
			for (; oldSize > srcSize; oldSize--)
				other.RemoveAt(oldSize - 1);
			for (int maxOld = oldSize; i < maxOld; i++)
				other[i] = source[i];
			for (int maxNew = srcSize; i < maxNew; i++)
				other.Add(source[i]);

			return other;
		}
	}
}
