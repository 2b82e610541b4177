/*
 * Small string helpers: null/empty tests, a split that appends pieces to a caller's list, and a
 * prefix test on char array ranges for each StringComparison mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BRARIMEX
{
    public static class TextUtils
    {
        /// <summary>
        /// Returns true if the string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string text)
        {
            return text == null || text.Length == 0;
        }

        /// <summary>
        /// Returns true if the string is neither null nor empty.
        /// </summary>
        public static bool HasText(this string text)
        {
            return text != null && text.Length > 0;
        }

        /// <summary>
        /// Appends the pieces to buffer without clearing it and returns how many were added. With
        /// ',' as separator, "a,,b" adds "a", "" and "b" (3). ",a" adds "" and "a". "a," adds only
        /// "a", because a trailing separator gives no empty piece. An empty or null value adds
        /// nothing and returns 0.
        /// </summary>
        public static int Split(this string value, char separator, IList<string> buffer)
        {
            if (value == null)
            {
                return 0;
            }
            var count = buffer.Count;
            int index, lastIndex, length;
            length = value.Length;
            index = lastIndex = 0;
            while (index < length)
            {
                if (value[index] == separator)
                {
                    // The substring stops before the separator, and the post-increment moves index
                    // past it, so the next piece starts after the separator.
                    buffer.Add(value.Substring(lastIndex, index++ - lastIndex));
                    lastIndex = index;
                }
                else
                {
                    index++;
                }
            }
            // Adds the text after the last separator, if there is any.
            if (index > lastIndex && lastIndex < length)
            {
                buffer.Add(value.Substring(lastIndex, index - lastIndex));
            }
            return buffer.Count - count;
        }

        public static bool StartsWith(ArrayRange<char> source, ArrayRange<char> value, StringComparison comparisonType)
        {
            if (value.size > source.size) {
                return false;
            }
            int x = source.offset;
            int xEnd = x + source.size;
            int y = value.offset;
            int yEnd = y + value.size;
            // ToUpper needs a culture even for the ordinal modes, which fall back to the invariant
            // culture.
            CultureInfo culture;
            switch (comparisonType)
            {
                case StringComparison.CurrentCulture:
                case StringComparison.CurrentCultureIgnoreCase:
                    culture = CultureInfo.CurrentCulture;
                    break;
                case StringComparison.InvariantCulture:
                case StringComparison.InvariantCultureIgnoreCase:
                case StringComparison.Ordinal:
                case StringComparison.OrdinalIgnoreCase:
                        culture = CultureInfo.InvariantCulture;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("comparisonType");
            }
            switch (comparisonType)
            {
                case StringComparison.CurrentCulture:
                case StringComparison.InvariantCulture:
                case StringComparison.Ordinal:
                    // A case-sensitive match compares raw chars one by one, so even the culture
                    // modes do no culture-aware matching here.
                    for (; x < xEnd && y < yEnd; x++, y++) {
                        if (source.array[x] != value.array[y]) {
                            break;
                        }
                    }
                    break;
                case StringComparison.CurrentCultureIgnoreCase:
                case StringComparison.InvariantCultureIgnoreCase:
                case StringComparison.OrdinalIgnoreCase:
	                // A case-insensitive match upper-cases both chars with the chosen culture
	                // before comparing them.
	                for (; x < xEnd && y < yEnd; x++, y++) {
		                if (Char.ToUpper(source.array[x], culture) != 
                            Char.ToUpper(value.array[y], culture)) {
			                break;
		                }
	                }
	                break;
                default:
                    throw new ArgumentOutOfRangeException("comparisonType");
            }
            // True only if the loop used up every char of value. An empty value therefore always
            // counts as a prefix.
            return y == yEnd;
        }
    }
}
