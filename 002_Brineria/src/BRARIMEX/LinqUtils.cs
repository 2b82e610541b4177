/*
 * Emptiness test for any non-generic sequence: null counts as empty and an ICollection is judged
 * by its Count. Any other sequence gets one MoveNext, and its enumerator is disposed.
 */
using System.Collections;


namespace BRARIMEX
{
	public static class LinqUtils
	{
		public static bool IsNullOrEmpty(this IEnumerable source)
		{
			if (source == null)
			{
				return true;
			}

			ICollection collection = source as ICollection;
			if (collection != null)
			{
				return collection.Count < 1;
			}

			IEnumerator enumerator = source.GetEnumerator();
			using (enumerator as System.IDisposable)
			{
				return !enumerator.MoveNext();
			}
		}
	}
}
