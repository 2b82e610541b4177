/*
 * Pairs an object with an int hash key so that collections hash by the stored key instead of
 * calling GetHashCode again. Equality needs both the keys and the values to match, the values by
 * object.Equals, while hashing uses only the key. The nested Equality classes apply the same rule
 * as IEqualityComparer implementations, and the generic form adds conversions to and from T.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX
{
	public struct HashKey : IEquatable<HashKey>
	{
		public class Equality : IEqualityComparer<HashKey>
		{
			public static readonly Equality Default = new Equality();


			public bool Equals( HashKey x, HashKey y )
			{
				return x.key == y.key && object.Equals( x.value, y.value );
			}


			public int GetHashCode( HashKey x )
			{
				return x.key;
			}
		}

		#region Fields
		/// <summary> Hash key. </summary>
		public readonly int key;


		/// <summary> Object reference. </summary>
		public readonly object value;
		#endregion


		#region Constructors
		public HashKey( object value )
		{
			this.value = value;

			// A null value gets key 0, so it hashes like any value whose own hash code is 0.
			key = value != null ? value.GetHashCode() : 0;
		}


		/// <summary>
		/// The key is taken as given, so two HashKeys over equal values but with different keys are
		/// unequal.
		/// </summary>
		public HashKey( object value, int key )
		{
			this.value = value;

			this.key = key;
		}
		#endregion


		public bool Equals( HashKey x )
		{
			return key == x.key && object.Equals( value, x.value );
		}


		public override int GetHashCode()
		{
			return key;
		}


		public override string ToString()
		{
			return value != null ? value.ToString() : "(null)";
		}


		public static implicit operator int( HashKey x )
		{
			return x.key;
		}
	}

	public struct HashKey<T> : IEquatable<HashKey<T>>
		where T : class
	{
		public class Equality : IEqualityComparer<HashKey<T>>
		{
			public static readonly Equality Default = new Equality();


			public bool Equals( HashKey<T> x, HashKey<T> y )
			{
				return x.key == y.key && object.Equals( x.value, y.value );
			}


			public int GetHashCode( HashKey<T> x )
			{
				return x.key;
			}
		}

		#region Fields
		/// <summary> Hash key. </summary>
		public readonly int key;


		/// <summary> Object reference. </summary>
		public readonly T value;
		#endregion


		#region Constructors
		public HashKey( T value )
		{
			this.value = value;

			key = value != null ? value.GetHashCode() : 0;
		}


		public HashKey( T value, int key )
		{
			this.value = value;

			this.key = key;
		}
		#endregion


		public bool Equals( HashKey<T> x )
		{
			return key == x.key && object.Equals( value, x.value );
		}


		public override int GetHashCode()
		{
			return key;
		}


		public override string ToString()
		{
			// Unlike the non-generic ToString, a null value yields null here instead of "(null)".
			return value != null ? value.ToString() : default( string );
		}


		public static implicit operator int( HashKey<T> x )
		{
			return x.key;
		}


		public static implicit operator T( HashKey<T> x )
		{
			return x.value;
		}


		public static implicit operator HashKey<T>( T value )
		{
			return new HashKey<T>( value );
		}
	}
}
