/*
 * Compares objects by reference only. Hashes come from RuntimeHelpers.GetHashCode, which ignores
 * any overridden GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BRARIMEX
{
	public sealed class ReferenceEquality: IEqualityComparer, IEqualityComparer< object >
	{
		public static readonly ReferenceEquality Default = new ReferenceEquality();



		bool IEqualityComparer< object >.Equals( object x , object y )
		{
			return Equals( x , y );
		}
		int IEqualityComparer< object >.GetHashCode( object x )
		{
			// Gives an identity-based hash, so objects that override equality still hash by
			// instance.
			return RuntimeHelpers.GetHashCode( x );
		}



		public int GetHashCode( object x )
		{
			return RuntimeHelpers.GetHashCode( x );
		}

		public bool Equals( object x , object y )
		{
			return x == y;
		}
	}
}
