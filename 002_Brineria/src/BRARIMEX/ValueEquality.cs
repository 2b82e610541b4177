using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class ValueEquality<T>: IEqualityComparer<T>
	{
		public static readonly ValueEquality< T > Default = new ValueEquality< T >();



		public bool Equals( T x , T y )
		{
			// Values are compared by their own equality, and null arguments are compared safely.
			return EqualityComparer< T >.Default.Equals( x , y );
		}

		public int GetHashCode( T x )
		{
			return x.GetHashCode();
		}
	}
}
