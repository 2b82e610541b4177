/*
 * Helpers over IList and DynamicArray. They map and filter elements into a caller-supplied buffer,
 * look up the first match, test whether any element matches and iterate elements of a given type.
 * A setter for Count returns the instance for chaining.
 */
namespace BRARIMEX.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public static class DynamicArrayExtensions
    {
        /// <summary>
        /// Sets Count directly, with no check against capacity and no clearing. Raising it makes
        /// whatever the backing array holds in those slots live.
        /// </summary>
        public static DynamicArray<T> Size<T>(this DynamicArray<T> instance, int size)
        {
            instance.size = size;
            return instance;
        }

        /// <summary>
        /// Appends to buffer without clearing it, so earlier contents stay ahead of the mapped
        /// values.
        /// </summary>
        public static DynamicArray<TProd> Map<TSource, TProd>(this IList<TSource> array, DynamicArray<TProd> buffer, Func<TSource, TProd> mapFunc)
        {
            for(var i = 0; i < array.Count; i++) {
                buffer.Add( mapFunc( array[i] ) );
            }

            return buffer;
        }

        /// <summary>
        /// The Optional attribute lets callers omit defaultValue, which then arrives as
        /// default(TType).
        /// </summary>
        public static TType Find<TType>(this IList<TType> array, Func<TType, bool> filterFunc, [Optional]TType defaultValue)
        {
            for(var i = 0; i < array.Count; i++) {
                var element = array[i];
                if(!filterFunc( element )) continue;

                return element;
            }

            return defaultValue;
        }

        public static bool Any<TType>(this IList<TType> array, Func<TType, bool> filterFunc)
        {
            for(var i = 0; i < array.Count; i++) {
                var element = array[i];
                if(!filterFunc( element )) continue;

                return true;
            }

            return false;
        }

        public static DynamicArray<TType> Filter<TType>(this IList<TType> array, DynamicArray<TType> buffer, Func<TType, bool> filterFunc)
        {
            for(var i = 0; i < array.Count; i++) {
                var element = array[i];
                if(!filterFunc( element )) continue;

                buffer.Add( array[i] );
            }

            return buffer;
        }

        public static void Iterate<TTransformType, TType>(this IList<TType> array, Action<TTransformType> func)
            where TTransformType : class
        {
            for(var i = 0; i < array.Count; i++) {
                // The as-cast skips null elements and elements that are not TTransformType.
                var element = array[i] as TTransformType;
                if(element == null) continue;

                func( element );
            }
        }
    }
}
