/*
 * Comparer and equality for uint without boxing.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class UInt32Comparer: IEqualityComparer< uint > , IComparer< uint >
	{
		public static readonly UInt32Comparer Default = new UInt32Comparer();



		public bool Equals( uint x , uint y )
		{
			return x == y;
		}

		public int GetHashCode( uint value )
		{
			// Reinterprets the bits as int, so 4294967295 hashes to -1.
			return unchecked( (int)value );
		}

		public int Compare( uint x , uint y )
		{
			// Plain comparisons give -1, 0 or 1, as subtraction could not for unsigned values.
			return x < y ? -1 : x > y ? 1 : 0;
		}
	}
}
