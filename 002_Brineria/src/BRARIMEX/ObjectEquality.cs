/*
 * Equality by reference: with the class constraint, == on T compares references and never uses an
 * overloaded operator.
 */
using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class ObjectEquality< T >: IEqualityComparer< T > where T: class
	{
		public static readonly ObjectEquality< T > Default = new ObjectEquality<T>();



		public bool Equals( T x , T y )
		{
			return x == y;
		}

		public int GetHashCode( T x )
		{
			// Null x throws here.
			return x.GetHashCode();
		}
	}
}
