/*
 * Adds string extensions for formatting and case conversion that return the original instance when
 * it already has the requested casing, so they allocate only when something must change.
 */
using System;

namespace BRARIMEX
{
    public static class StringUtils
    {
        public static string Formatted(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Looks for any uppercase character first. An all-lowercase or empty string is returned
        /// unchanged; otherwise ToLower converts the whole string using the current culture.
        /// </summary>
        public static string ToLowerCase(this string value)
        {
            for (int index = 0, max = value.Length; index < max; ++index)
            {
                if (char.IsUpper(value[index])) return value.ToLower();
            }

            return value;
        }

        public static string ToUpperCase(this string value)
        {
            for (int index = 0, max = value.Length; index < max; ++index)
            {
                if (char.IsLower(value[index])) return value.ToUpper();
            }

            return value;
        }

        public static string ToTitleCase(this string value)
        {
            int max = value.Length;
            if (max < 1) return value;
            
            bool upper = char.IsUpper(value[0]);
            // The loop runs only while upper stays true, so upper ends true only when the first
            // character is uppercase and every later one lowercase, as in "Hello".
            for (int index = 1; index < max && upper; upper = char.IsLower(value[index]), ++index);

            if (upper) return value;

            using (var writer = BRARIMEX.IO.MemoryWriter.Get())
            {
                // Copies the characters into the writer's buffer so they can be changed in place,
                // turning "hELLO" into "Hello".
                writer.Write(value, 0, max);

                writer.data[0] = char.ToUpper(writer.data[0]);

                for (int index = 1; index < max; ++index)
                {
                    writer.data[index] = char.ToLower(writer.data[index]);
                }

                return writer.ToString();
            }
        }
    }
}
