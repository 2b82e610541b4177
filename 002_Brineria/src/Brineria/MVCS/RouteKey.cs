/*
 * Defines two key types for route lookups. RouteKey pairs a string with a precomputed hash, so
 * comparisons check the cheap int first and the string second. RoutePartKey names a slice of a
 * larger string by offset and size without copying it. Its comparer can match either
 * case-sensitively or ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BRARIMEX;

namespace Brineria.MVCS
{
    public struct RouteKey : IEquatable<RouteKey>
    {
        public class Equality : IEqualityComparer<RouteKey>
        {
            public static readonly Equality Default = new Equality();

            /// <summary>
            /// Compares the stored hashes before the strings, and both must match. Two keys with
            /// the same text but different supplied hashes are therefore unequal.
            /// </summary>
            public bool Equals(RouteKey x, RouteKey y)
            {
                if (x.key != y.key)
                    return false;
                return x.value == y.value;
            }

            public int GetHashCode(RouteKey x) { return x.key; }
        }
        
        public readonly int key;
        public readonly string value;

        public RouteKey(string value)
        {
            this.value = value;
            // A null string gets key 0, and IsEmpty then reports true.
            this.key = value != null ? value.GetHashCode() : 0;
        }

        /// <summary>
        /// Takes the hash as given without checking it against the text. It must equal what the
        /// string constructor computes if these keys are to match keys built from strings.
        /// </summary>
        public RouteKey(string value, int key)
        {
            this.value = value;
            this.key = key;
        }

        public bool IsEmpty { get { return value == null; } }

        public bool Equals(RouteKey x) { return key == x.key && value == x.value; }
        public override int GetHashCode() { return key; }
        public override string ToString() { return value; }

        public static implicit operator string(RouteKey x) { return x.value; }
        /// <summary>
        /// Lets plain strings be passed wherever a RouteKey is expected, and each conversion hashes
        /// the string again.
        /// </summary>
        public static implicit operator RouteKey(string x) { return new RouteKey(x); }
    }

    public struct RoutePartKey
    {
        public class Equality : IEqualityComparer<RoutePartKey>
        {
            public static readonly Equality Sensitive = new Equality(false);
            public static readonly Equality NotSensitive = new Equality(true);

            public readonly bool ignoreCase;
            public Equality(bool ignoreCase)
            {
                this.ignoreCase = ignoreCase;
            }

            /// <summary>
            /// Rejects on the stored key and the size first. Only then does it compare size
            /// characters of both slices through string.Compare with the chosen case rule.
            /// </summary>
            public bool Equals(RoutePartKey x, RoutePartKey y)
            {
                if (x.key != y.key)
                    return false;
                if (x.size != y.size)
                    return false;
                return string.Compare(x.text, x.offset, y.text, y.offset, x.size, ignoreCase) == 0;
            }

            /// <summary>
            /// Folds the slice's characters the same way GetKey does, lower-casing each one through
            /// ASCII.Lower when case is ignored.
            /// </summary>
            public int GetHashCode(RoutePartKey x)
            {
                int result = 0;
                int i = x.offset;
                int e = x.offset + x.size;
                if (ignoreCase)
                {
                    for (; i < e; ++i)
                        result = result * 31 ^ BRARIMEX.ASCII.Lower[x.text[i]];
                }
                else
                {
                    for (; i < e; ++i)
                        result = result * 31 ^ x.text[i];
                }
                return result;
            }
        }

        public readonly int key;
        public string text;
        public int offset;
        public int size;

        public RoutePartKey(string text)
        {
            this.text = text;
            offset = 0;
            size = text != null ? text.Length : 0;
            this.key = GetKey(text, offset, size);
        }

        public RoutePartKey(string text, int offset)
        {
            this.text = text;
            this.offset = offset;
            // Size is the rest of the string after offset; a null text gives size 0.
            size = text != null ? text.Length - offset : 0;
            this.key = GetKey(text, offset, size);
        }

        public RoutePartKey(string text, int offset, int size)
        {
            this.text = text;
            this.offset = offset;
            this.size = size;
            this.key = GetKey(text, offset, size);
        }

        public RoutePartKey(string text, int offset, int size, int key)
        {
            this.text = text;
            this.offset = offset;
            this.size = size;
            this.key = key;
        }

        /// <summary>
        /// Multiplies by 31 and XORs each character in, and multiplication binds tighter than XOR.
        /// For "ab": 0*31^97 = 97, then 97*31 = 3007 and 3007^98 = 3037. An empty slice hashes to
        /// 0.
        /// </summary>
        public static int GetKey(string text, int offset, int size)
        {
            int hash = 0;
            for (int i = offset, end = offset + size; i < end; ++i)
                hash = hash * 31 ^ text[i];
            return hash;
        }

        public static int GetLowKey(string text, int offset, int size)
        {
            int hash = 0;
            for (int i = offset, end = offset + size; i < end; ++i)
                hash = hash * 31 ^ ASCII.Lower[text[i]];
            return hash;
        }

        public bool IsEmpty { get { return size < 1 || offset < 0 || text == null; } }
        
        public bool Equals(string other, bool ignoreCase)
        {
            return string.Compare(text, offset, other, 0, other.Length, ignoreCase) == 0;
        }
        
        public override string ToString()
        {
            // Returns null for an empty slice, the original string when the slice spans all of it,
            // and a new substring otherwise.
            if (size < 1)
                return null;
            if (offset == 0 && size == text.Length)
                return text;
            return text.Substring(offset, size);
        }
        
        public static implicit operator RoutePartKey(string x) { return new RoutePartKey(x); }
    }
}
