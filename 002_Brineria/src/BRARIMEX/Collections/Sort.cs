/*
 * In-place quicksort for arrays and IList<T>. The public Quick overloads turn an index and count
 * into an inclusive left/right range and start a recursive QuickSort. That method partitions
 * around the last element and recurses into each side. Equal elements may change their relative
 * order.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public static class Sort
	{
		#region Quick
		#region array
		#region QuickSort public
		public static void Quick< T >( T[] array )
		{
			QuickSort< T >( array , 0 , array.Length - 1 , Comparer<T>.Default );
		}

		public static void Quick< T >( T[] array , IComparer< T > comparer )
		{
			QuickSort< T >( array , 0 , array.Length - 1 , comparer );
		}


		public static void Quick< T >( T[] array , int index , int count , IComparer< T > comparer )
		{
			// The right bound is inclusive, so index 2 and count 3 sort positions 2 to 4. A count
			// of 0 or 1 returns at once.
			QuickSort< T >( array , index , index + count - 1 , comparer );
		}
		#endregion QuickSort public
		#endregion array



		#region recursive container
		#region QuickSort public ( IList )
		public static void Quick< T >( IList< T > array )
		{
			QuickSort< T >( array , 0 , array.Count - 1 , Comparer<T>.Default );
		}

		public static void Quick< T >( IList< T > array , IComparer< T > comparer )
		{
			QuickSort< T >( array , 0 , array.Count - 1 , comparer );
		}


		public static void Quick< T >( IList< T > array , int index , int count , IComparer< T > comparer )
		{
			QuickSort< T >( array , index , index + count - 1 , comparer );
		}
		#endregion QuickSort public
		#endregion recursive container
		#endregion quick



		/// <summary>
		/// Uses the last element as the pivot. Every element not greater than the pivot is swapped
		/// into the growing prefix [left, i). The pivot then goes to i and i is returned. Trace for
		/// [3,1,2]: 3 is skipped, 1 is swapped to slot 0, then the pivot 2 lands at 1, giving
		/// [1,2,3] and a result of 1.
		/// </summary>
		private static int Partition< T >( T[] array , int left , int right , IComparer<T> comparer )
		{
			int i = left;
			T value = array[ right ];

			for ( var j = left ; j < right ; j++ )
			{
				if ( comparer.Compare( array[ j ] , value ) > 0 )
					continue;

				T swap = array[ j ];
				array[ j ] = array[ i ];
				array[ i ] = swap;

				i++;
			}

			// The first greater element moves into the pivot's old slot. That frees position i for
			// the pivot.
			array[ right ] = array[ i ];
			array[ i ] = value;
			return i;
		}

		private static int Partition< T >( IList< T > array , int left , int right , IComparer<T> comparer )
		{
			int i = left;
			T value = array[ right ];

			for ( var j = left ; j < right ; j++ )
			{
				if ( comparer.Compare( array[ j ] , value ) > 0 )
					continue;

				T swap = array[ j ];
				array[ j ] = array[ i ];
				array[ i ] = swap;

				i++;
			}

			array[ right ] = array[ i ];
			array[ i ] = value;
			return i;
		}
		////////////////////////////////
		////////////////////////////////
		/// Array
		private static void QuickSort< T >( T[] array , int left , int right , IComparer< T > comparer )
		{
			// Ranges of zero or one element are already sorted. An empty array arrives here as
			// left 0 and right -1.
			if ( left >= right )
				return;

			int partition = Partition< T >( array , left , right , comparer );

			QuickSort< T >( array , left , partition - 1 , comparer );
			QuickSort< T >( array , partition + 1 , right , comparer );
		}
		////////////////////////////////
		////////////////////////////////




		////////////////////////////////
		////////////////////////////////
		/// IList
		private static void QuickSort< T >( IList< T > array , int left , int right , IComparer< T > comparer )
		{
			if ( left >= right )
				return;

			int partition = Partition< T >( array , left , right , comparer );

			QuickSort< T >( array , left , partition - 1 ,comparer );
			QuickSort< T >( array , partition + 1 , right , comparer );
		}
		////////////////////////////////
		////////////////////////////////
	}
}
