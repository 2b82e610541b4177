/*
 * Comparer and equality for int without boxing. The hash is the value itself.
 */
using System.Collections;
using System.Collections.Generic;



namespace BRARIMEX
{
	public sealed class Int32Comparer : IEqualityComparer< int > , IComparer< int >
	{
		public static readonly Int32Comparer Default = new Int32Comparer();



		public bool Equals( int x , int y )
		{
			return x == y;
		}

		public int GetHashCode( int value )
		{
			return value;
		}

		public int Compare( int x , int y )
		{
			// Uses comparisons instead of x - y; with int.MinValue and 1, subtraction would
			// overflow and give the wrong sign.
			return x < y ? -1 : x > y ? 1 : 0;
		}
	}
}
