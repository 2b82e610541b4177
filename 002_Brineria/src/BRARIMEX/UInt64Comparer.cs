/*
 * Comparer and equality for ulong without boxing.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX
{
	public sealed class UInt64Comparer: IEqualityComparer< ulong > , IComparer< ulong >
	{
		public static readonly UInt64Comparer Default = new UInt64Comparer();



		public bool Equals( ulong x , ulong y )
		{
			return x == y;
		}
		public int GetHashCode( ulong value )
		{
			// XORs the low and high 32-bit halves. For example, 4294967297 has 1 in both halves
			// and hashes to 0.
			return unchecked( (int)value ^ (int)( value >> 32 ) );
		}



		public int Compare( ulong x , ulong y )
		{
			// Plain comparisons give -1, 0 or 1, as subtraction could not for unsigned values.
			return x < y ? -1 : x > y ? 1 : 0;
		}
	}
}
