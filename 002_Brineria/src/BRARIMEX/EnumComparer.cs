/*
 * Compares enum values by their numeric value, converted to long through IConvertible.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class EnumComparer< T > : IEqualityComparer< T > , IComparer< T >
		where T : struct , IComparable , IFormattable , IConvertible
	{
		public static readonly EnumComparer< T > Default = new EnumComparer<T>();



		public bool Equals( T x , T y )
		{
			// Values with the same underlying number are equal, such as two members both defined
			// as 2.
			return x.ToInt64( null ) == y.ToInt64( null );
		}

		public int Compare( T x , T y )
		{
			return x.ToInt64( null ).CompareTo( y.ToInt64( null ) );
		}

		public int GetHashCode( T x )
		{
			return x.GetHashCode();
		}
	}
}
