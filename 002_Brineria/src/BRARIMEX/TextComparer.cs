/*
 * String comparer that uses string == for equality and ordinal character codes for ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX
{
	public sealed class TextComparer: IEqualityComparer< string > , IComparer< string >
	{
		public static readonly TextComparer Default = new TextComparer();



		public bool Equals( string x , string y )
		{
			return x == y;
		}
		public int GetHashCode( string x )
		{
			// Null x throws here.
			return x.GetHashCode();
		}



		public int Compare( string x , string y )
		{
			// Ordinal order compares char codes, so "Z" sorts before "a". A null string sorts
			// before any non-null one.
			return String.CompareOrdinal( x, y );
		}
	}
}
