/*
 * Key that pairs a string name with an integer hash, so lookups compare the cheap number first and
 * the name only on a match. Two keys are equal only when both parts are equal, and the hash
 * doubles as GetHashCode. Strings convert to keys implicitly, which hashes the name.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX.Runtime.Serialization
{
    public struct PackKey : IEquatable<PackKey>
    {
        public readonly int key;
        public readonly string name;
        
        /// <summary>
        /// For each char the hash is key = (key*31) XOR char, wrapping on overflow in an unchecked
        /// context. Example: "ab" gives 97, then 97*31 = 3007 XOR 98 = 3037. A null name keeps key
        /// 0 and so equals Null.
        /// </summary>
        public PackKey( string name )
        {
            key = 0;
            this.name = name;
            if ( name == null )
                return;
            
            for ( int i = 0, n = name.Length; i < n; ++i )
            {
                this.key = (key * 31) ^ ((int)name[i]);
            }
        }
        
        /// <summary>
        /// Takes the key number as given; this key equals one built from the same name only if the
        /// number matches that name's string hash.
        /// </summary>
        public PackKey( string name, int key )
        {
            this.key = key;
            this.name = name;
        }

        public static readonly PackKey Null = new PackKey();
        
        /// <summary>
        /// Computes the same hash as the string constructor, but expects a non-null name.
        /// </summary>
        public static int GetKey( string name )
        {
            int key = 0;
            for ( int i = 0, n = name.Length; i < n; ++i )
            {
                key = (key * 31) ^ ((int)name[i]);
            }

            return key;
        }

        public bool Equals( PackKey x )
        {
            return key == x.key && name == x.name;
        }

        public override bool Equals( object x )
        {
            return x is PackKey && Equals( (PackKey)x );
        }

        public override int GetHashCode()
        {
            return key;
        }

        public override string ToString()
        {
            return name ?? "(null)";
        }

        public static implicit operator string( PackKey value )
        {
            return value.name;
        }

        public static implicit operator PackKey(string name )
        {
            return new PackKey( name );
        }
        
        /// <summary>
        /// Comparer that applies the same rule as Equals, for collections that take an
        /// IEqualityComparer.
        /// </summary>
        public sealed class Equality : IEqualityComparer<PackKey>
        {
            public static readonly Equality Default = new Equality();
            
            public bool Equals( PackKey x, PackKey y )
            {
                return x.key == y.key && x.name == y.name;
            }

            public int GetHashCode( PackKey x )
            {
                return x.key;
            }
        }
    }
}
