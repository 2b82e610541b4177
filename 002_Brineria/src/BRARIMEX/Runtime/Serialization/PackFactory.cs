/*
 * Builds IPackObject containers. Get returns pooled PackList instances and Create returns fresh
 * ones, with the class chosen by the expected entry count or by a requested Type. Small
 * collections use a PackList, whose lookups scan linearly, while ten or more expected entries get
 * a PackDictionary.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Serialization;

namespace BRARIMEX.Runtime.Serialization
{
    public class PackFactory
    {
        /// <summary>
        /// Expected entry count at which Create(int) switches from a list to a dictionary.
        /// </summary>
        private const int DICTIONARY_CAPACITY = 10;
        
        /// <summary>
        /// Returns a pooled list; disposing it puts it back for reuse.
        /// </summary>
        public static IPackObject Get()
        {
            return PackList.Get();
        }
        
        public static IPackObject Get( int capacity )
        {
            return PackList.Get( capacity );
        }
        
        public static IPackObject Create()
        {
            return new PackList();
        }

        public static IPackObject Create( int capacity )
        {
            // Example: Create(9) gives a PackList with room for 9, while Create(10) gives a
            // PackDictionary; the capacity is not passed on to the dictionary.
            if ( capacity >= DICTIONARY_CAPACITY )
                return new PackDictionary();
            
            return new PackList( capacity );
        }

        public static IPackObject Create<T>( Dictionary<string,T> dictionary )
        {
            // A null dictionary yields an empty list; otherwise each value is wrapped with
            // PackValue.Generic and stored under its string key.
            if ( dictionary == null )
                return Create();
            
            var data = Create( dictionary.Count );
            
            foreach ( var kvp in dictionary )
            {
                data[kvp.Key] = PackValue.Generic( kvp.Value );
            }
            
            return data;
        }
        
        public static IPackObject Create( Type objectType )
        {
            if ( objectType == null )
                return Create();

            // Interfaces cannot be instantiated, so they fall back to a plain list.
            if ( objectType.IsInterface )
                return Create();
            
            if ( objectType == typeof( LazyPack ) )
                return default( LazyPack );
            
            if ( objectType == typeof( PackList ) )
                return new PackList();
            
            if ( objectType == typeof( PackDictionary ) )
                return new PackDictionary();
            
            // Any other type needs a constructor Activator can call with no arguments and must
            // implement IPackObject; otherwise the call or the cast throws.
            return (IPackObject)Activator.CreateInstance( objectType );
        }
    }
}
