/*
 * Generic form of reference equality. Each argument is cast to object before ==, so user-defined
 * operators are not used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BRARIMEX
{
	public sealed class ReferenceEquality< T > : IEqualityComparer, IEqualityComparer< T >
	{
		public static readonly ReferenceEquality< T > Default = new ReferenceEquality<T>();



		public bool Equals( T x , T y )
		{
			return (object)x == (object)y;
		}

		public bool Equals( object x , object y )
		{
			return x == y;
		}

		public int GetHashCode( T x )
		{
			// An identity hash that agrees with reference equality and ignores T's own
			// GetHashCode.
			return RuntimeHelpers.GetHashCode( x );
		}
		public int GetHashCode( object x )
		{
			return RuntimeHelpers.GetHashCode( x );
		}
	}
}
