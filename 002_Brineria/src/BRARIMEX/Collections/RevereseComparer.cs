/*
 * Compares in reverse order by swapping the arguments given to Comparer<T>.Default, so sorting
 * with it gives descending order.
 */
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public sealed class RevereseComparer< T >: IComparer< T >
	{
		public static readonly RevereseComparer< T > Default = new RevereseComparer<T>();

		public int Compare( T x , T y )
		{
			return Comparer< T >.Default.Compare( y , x );
		}
	}
}
