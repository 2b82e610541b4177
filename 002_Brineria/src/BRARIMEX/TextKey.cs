using System;
using System.Collections.Generic;

namespace BRARIMEX {
    /// <summary>
    /// A key combination of a value + an addition unique key used for unity tables and value disambiguation.
    /// </summary>
    public struct TextKey {
        /// <summary>
        /// The actual key (unique) without any value.
        /// </summary>
        public readonly int key;
        /// <summary>
        /// The value which is associated with the <see cref="key" />.
        /// </summary>
        public readonly string value;

        public TextKey( string value, TextKeyEqualityType equalityType ) {
            this.value = value;
            // A null string always gets key 0, so every null value shares a single bucket
            // whichever comparison is chosen.
            key        = value == null ? 0 : GetTextEquality( equalityType ).GetHashCode( value );
        }
        
        public TextKey( string value, IEqualityComparer<string> equality ) {
            this.value = value;
            // The comparer used here must be the one later used to compare values, otherwise equal
            // strings can end up with different keys.
            key        = value == null ? 0 : equality.GetHashCode( value );
        }
        
        /// <summary>
        /// The key is taken as given and never checked against the value; equality comparers still
        /// check the key first.
        /// </summary>
        public TextKey( string value, int key ) {
            this.value = value;
            this.key   = key;
        }

        /// <summary>
        /// <inheritdoc />
        /// <para>NOTE: Same as accessing <see cref="key" />.</para>
        /// </summary>
        public override int GetHashCode() {
            // Returns the precomputed key, so hashing costs nothing and never looks at the string
            // again.
            return key;
        }


        /// <summary>
        /// <para>Gets associated<see cref="IEqualityComparer{T}" /> for this type given the specified <see cref="TextKeyEqualityType" />.</para>
        /// <para>NOTE: If the type you specify is <see cref="TextKeyEqualityType.Default" /> it defaults to <see cref="TextKeyEqualityType.CaseSensitive" />.</para>
        /// </summary>
        /// <param name="equalityType"><inheritdoc /></param>
        public static IEqualityComparer<TextKey> GetEquality( TextKeyEqualityType equalityType ) {
            switch ( equalityType ) {
                // Any value outside the listed members throws instead of falling back to a
                // comparer.
                default:
                    throw new ArgumentOutOfRangeException( nameof(equalityType) );

                case TextKeyEqualityType.Default:
                case TextKeyEqualityType.CaseSensitive:
                    return CaseSensitiveEquality.Default;

                case TextKeyEqualityType.NonCaseSensitive:
                    return NonSensitiveEquality.Default;

                case TextKeyEqualityType.NonCaseSensitiveAscii:
                    return NonSensitiveASCIIEquality.Default;
            }
        }

        /// <summary>
        /// <para>Gets associated <see cref="IEqualityComparer{T}" /> for just the <see cref="string" /> component of this struct.</para>
        /// <para>NOTE: If the type you specify is <see cref="TextKeyEqualityType.Default" /> it defaults to <see cref="TextKeyEqualityType.CaseSensitive" />.</para>
        /// </summary>
        /// <param name="equalityType"><inheritdoc /></param>
        public static IEqualityComparer<string> GetTextEquality( TextKeyEqualityType equalityType ) {
            switch ( equalityType ) {
                default:
                    throw new ArgumentOutOfRangeException( nameof(equalityType) );

                case TextKeyEqualityType.Default:
                case TextKeyEqualityType.CaseSensitive:
                    return TextCaseSensitiveEquality.Default;

                case TextKeyEqualityType.NonCaseSensitive:
                    return TextNonSensitiveEquality.Default;

                case TextKeyEqualityType.NonCaseSensitiveAscii:
                    return TextNonSensitiveASCIIEquality.Default;
            }
        }

        /// <summary>
        /// Automatic cast to the <see cref="key" /> value of this struct. This is the same as accessing <see cref="GetHashCode" /> or assigning the value of <see cref="key" />.
        /// </summary>
        /// <param name="x">This struct.</param>
        public static implicit operator Int32(TextKey x) {
            return x.key;
        }
        

        #region Texual Equality Comparers

        /// <summary>
        /// Uses the specified <see cref="equality" /> for comparisions instead.
        /// </summary>
        public sealed class Equality : IEqualityComparer<TextKey> {
            public readonly IEqualityComparer<string> equality;

            public Equality( IEqualityComparer<string> equality ) {
                this.equality = equality;
            }

            /// <inheritdoc />
            public bool Equals( TextKey x, TextKey y ) {
                // Keys are compared first as a cheap filter, so two keys built from equal strings
                // by different comparers will not match.
                return x.key == y.key && equality.Equals( x.value, y.value );
            }

            /// <inheritdoc />
            public Int32 GetHashCode( TextKey x ) {
                return x.key;
            }
        }

        /// <summary>
        /// Texual case sensitive equality comparer.
        /// </summary>
        public sealed class CaseSensitiveEquality : IEqualityComparer<TextKey> {
            /// <summary>
            /// The shared instances are public mutable fields, so code that reassigns one changes
            /// what GetEquality returns everywhere.
            /// </summary>
            public static CaseSensitiveEquality Default = new CaseSensitiveEquality();

            /// <inheritdoc />
            public bool Equals( TextKey x, TextKey y ) {
                // String equality here is ordinal and case-sensitive, and two null values count as
                // equal.
                return x.key == y.key && x.value == y.value;
            }

            /// <inheritdoc />
            public Int32 GetHashCode( TextKey x ) {
                return x.key;
            }
        }

        /// <summary>
        /// Texual ASCII non case sensitive equality comparer.
        /// </summary>
        public sealed class NonSensitiveASCIIEquality : IEqualityComparer<TextKey> {
            public static NonSensitiveASCIIEquality Default = new NonSensitiveASCIIEquality();

            /// <inheritdoc />
            public bool Equals( TextKey x, TextKey y ) {
                return x.key == y.key && String.Equals( x.value, y.value, StringComparison.OrdinalIgnoreCase );
            }

            /// <inheritdoc />
            public Int32 GetHashCode( TextKey x ) {
                return x.key;
            }
        }

        /// <summary>
        /// Texual non case sensitive equality comparer.
        /// </summary>
        public sealed class NonSensitiveEquality : IEqualityComparer<TextKey> {
            public static NonSensitiveEquality Default = new NonSensitiveEquality();

            /// <inheritdoc />
            public bool Equals( TextKey x, TextKey y ) {
                // Ignoring case only works when both keys were built with a case-insensitive hash,
                // since differing keys fail before the strings are compared.
                return x.key == y.key && String.Equals( x.value, y.value, StringComparison.OrdinalIgnoreCase );
            }

            /// <inheritdoc />
            public Int32 GetHashCode( TextKey x ) {
                return x.key;
            }
        }
        
        #endregion
        
        #region TEXT ONLY Equality Comparers
        

        /// <summary>
        /// Texual case sensitive equality comparer.
        /// </summary>
        public sealed class TextCaseSensitiveEquality : IEqualityComparer<String> {
            public static TextCaseSensitiveEquality Default = new TextCaseSensitiveEquality();

            /// <inheritdoc />
            public bool Equals( String x, String y ) {
                return x == y;
            }

            /// <inheritdoc />
            public Int32 GetHashCode( String x ) {
                // Throws on a null string, which is why the TextKey constructors hash only
                // non-null values.
                return x.GetHashCode();
            }
        }

        /// <summary>
        /// Texual ASCII non case sensitive equality comparer.
        /// </summary>
        public sealed class TextNonSensitiveASCIIEquality : IEqualityComparer<String> {
            public static TextNonSensitiveASCIIEquality Default = new TextNonSensitiveASCIIEquality();

            /// <inheritdoc />
            public bool Equals( String x, String y ) {
                return String.Equals( x, y, StringComparison.OrdinalIgnoreCase );
            }

            /// <inheritdoc />
            public Int32 GetHashCode( String x ) {
                // This hash ignores case, so strings that differ only in case share a bucket.
                return StringComparer.OrdinalIgnoreCase.GetHashCode( x );
            }
        }

        /// <summary>
        /// Texual non case sensitive equality comparer.
        /// </summary>
        public sealed class TextNonSensitiveEquality : IEqualityComparer<String> {
            public static TextNonSensitiveEquality Default = new TextNonSensitiveEquality();

            /// <inheritdoc />
            public bool Equals( String x, String y ) {
                return String.Equals( x, y, StringComparison.OrdinalIgnoreCase );
            }

            /// <inheritdoc />
            public Int32 GetHashCode( String x ) {
                // Matches the OrdinalIgnoreCase equality above, so "Abc" and "ABC" give the same
                // hash and compare equal.
                return StringComparer.OrdinalIgnoreCase.GetHashCode( x );
            }
        }

        #endregion
    }
}
