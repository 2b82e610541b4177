using System;
using System.Collections.Generic;
using System.Linq;

namespace com.ootii.Collections
{
    /// <summary>
    /// Provides extensions for basic arrays
    /// </summary>
    public static class ArrayExt
    {
        /// <summary>
        /// Removes the specified item from the array by creating a new 
        /// array. Although you don't have the same thrashing as List<>,
        /// be aware if you do this a lot, it can be slow.
        /// </summary>
        /// <param name="rSource">Source array to remve the item from</param>
        /// <param name="rIndex">Index where the item is to be removed</param>
        public static void RemoveAt<T>(ref T[] rSource, int rIndex)
        {
            // Empty or out-of-range input leaves the array untouched and raises no error.
            if (rSource.Length == 0) { return; }
            if (rIndex < 0 || rIndex >= rSource.Length) { return; }

            T[] lDest = new T[rSource.Length - 1];
            if (rIndex > 0)
            {
                // With length 5 and index 2, this copies elements 0 and 1.
                Array.Copy(rSource, 0, lDest, 0, rIndex);
            }

            if (rIndex < rSource.Length - 1)
            {
                // With length 5 and index 2, this copies elements 3 and 4 into slots 2 and 3.
                Array.Copy(rSource, rIndex + 1, lDest, rIndex, rSource.Length - rIndex - 1);
            }

            rSource = lDest;
        }

        /// <summary>
        /// Removes the specified item from the array by creating a new 
        /// array. Although you don't have the same thrashing as List<>,
        /// be aware if you do this a lot, it can be slow.
        /// 
        /// This version does not alter the source array.
        /// </summary>
        /// <param name="rSource">Source array to remve the item from</param>
        /// <param name="rIndex">Index where the item is to be removed</param>
        public static T[] RemoveAt<T>(T[] rSource, int rIndex)
        {
            int lLength = rSource.Length;
            // Unlike the ref overload, bad input returns null instead of keeping the source.
            if (lLength == 0) { return null; }
            if (rIndex < 0 || rIndex >= lLength) { return null; }

            int lDestIndex = 0;
            // A one-element source yields an empty array, not null.
            T[] lDest = new T[lLength - 1];

            for (int i = 0; i < lLength; i++)
            {
                if (i != rIndex)
                {
                    lDest[lDestIndex] = rSource[i];
                    lDestIndex++;
                }
            }

            return lDest;
        }

        /// <summary>
        /// Sorts the array using the method provided
        /// </summary>
        /// <param name="rSource">Source array to sort</param>
        /// <param name="rComparison">Method to sort by</param>
        public static void Sort<T>(this T[] rSource, Comparison<T> rComparison)
        {
            // Array.Sort is unstable, so equal elements may change order.
            if (rSource.Length <= 1) { return; }

            Array.Sort(rSource, rComparison);
        }

        /// <summary>
        /// Determine if the array contains the specified item
        /// </summary>
        /// <param name="rArray">Array to look in</param>
        /// <param name="rValue">Value to search for</param>
        /// <returns></returns>
        public static bool Contains<T>(this T[] rArray, T rValue)
        {
            // Matches by calling each element's Equals with rValue.
            return Array.Exists(rArray, (T item) => { return item.Equals(rValue); });
        }
    }
}
