using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class ValueEquality<T>: IEqualityComparer<T>
	{
		public static readonly ValueEquality< T > Default = new ValueEquality< T >();



		public bool Equals( T x , T y )
		{
			// Hash equality stands in for value equality, so distinct values that collide compare
			// equal, and null throws.
			return x.GetHashCode() == y.GetHashCode();
		}

		public int GetHashCode( T x )
		{
			return x.GetHashCode();
		}
	}
}
