/*
 * Pairs a name with an int key derived from it, and compares, equates and hashes by the key alone,
 * so the name never affects equality. Strings convert implicitly to a NameKey32 through GetKey,
 * and the struct converts back to int or string.
 */
using BRARIMEX.Reflection;

namespace BRARIMEX
{
	/// <summary>
	/// This type represents named integer that used as hash key.
	/// </summary>
	public struct NameKey32 : System.IEquatable<NameKey32>, System.IComparable<NameKey32>
	{
		public static readonly NameKey32 Null = new NameKey32( null, 0 );


		/// <summary>
		/// GetKey of an empty string is 0, so Empty equals Null even though their names differ.
		/// </summary>
		public static readonly NameKey32 Empty = new NameKey32( string.Empty );


		public string name;


		public int key;


		public NameKey32( string name )
		{
			this.name = name;

			// ReSharper disable once AccessToStaticMemberViaDerivedType
			key = name != null ? GetKey( name ) : 0;
		}


		/// <summary>
		/// When sensitive is true the key comes from GetLowKey, otherwise from GetKey.
		/// </summary>
		public NameKey32( string name, bool sensitive )
		{
			this.name = name;

			// ReSharper disable once AccessToStaticMemberViaDerivedType
			key = name != null ? sensitive ? GetLowKey( name ) : GetKey( name ) : 0;
		}


		public NameKey32( string name, int key )
		{
			this.name = name;

			this.key = key;
		}


		public int CompareTo( NameKey32 other )
		{
			return key.CompareTo( other.key );
		}


		public bool Equals( NameKey32 other )
		{
			return key == other.key;
		}


		public override bool Equals( object obj )
		{
			return obj is NameKey32 && key == ( (NameKey32)obj ).key;
		}


		public override int GetHashCode()
		{
			return key;
		}


		public static int GetKey( string text )
		{
			var key = 0;

			// Mixes characters from last to first, multiplying by 31 and XORing; e.g. "ab" gives
			// 98, then 98*31 ^ 97 = 3007. Overflow wraps in the default unchecked context.
			for( var i = text.Length - 1; i >= 0; i-- ) key = ( key * 31 ) ^ text[ i ];

			return key;
		}


		public static int GetLowKey( string text )
		{
			int key = 0;

			// Uses the same mixing as GetKey, but each character is first mapped through the
			// ASCII.Lower table.
			for( var i = text.Length - 1; i >= 0; i-- ) key = ( key * 31 ) ^ ASCII.Lower[ text[ i ] ];

			return key;
		}


		public override string ToString()
		{
			return this.name + ": " + this.key;
		}


		public static implicit operator int( NameKey32 value )
		{
			return value.key;
		}


		public static implicit operator string( NameKey32 value )
		{
			return value.name;
		}


		public static implicit operator NameKey32( string name )
		{
			return new NameKey32( name );
		}


		public sealed class EqualityByKey : System.Collections.Generic.IEqualityComparer<NameKey32>
		{
			public static readonly EqualityByKey Default = new EqualityByKey();


			public bool Equals( NameKey32 x, NameKey32 y )
			{
				return x.key == y.key;
			}


			public int GetHashCode( NameKey32 x )
			{
				return x.key;
			}
		}
	}
}
