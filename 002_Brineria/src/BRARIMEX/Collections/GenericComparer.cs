namespace BRARIMEX.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Picks a comparer per T once: value types call CompareTo directly, and reference types order
    /// null before any other value.
    /// </summary>
    public sealed class GenericComparer<T>
        where T: IComparable<T>
    {
        public static readonly IComparer<T> Default;

        static GenericComparer()
        {
            if(typeof(T).IsValueType) {
                Default = new Value();
            }
            else {
                Default = new Reference();
            }
        }

        public sealed class Value: IComparer<T>
        {
            /// <summary>
            /// Compares the specified objects.
            /// </summary>
            /// <param name="x">The first object.</param>
            /// <param name="y">The second object.</param>
            /// <returns>
            /// <list type="table">
            ///     <listheader>
            ///         <term> Value </term>
            ///         <description> Condition </description>
            ///     </listheader>
            ///     <item>
            ///         <term> Positive </term>
            ///         <description> x is greater than y </description>
            ///     </item>
            ///     <item>
            ///         <term> Zero </term>
            ///         <description> x equals y </description>
            ///     </item>
            ///     <item>
            ///         <term> Negative </term>
            ///         <description> x is less than y </description>
            ///     </item>
            /// </list>
            /// </returns>
            public int Compare(T x, T y)
            {
                // No null check, because a value-type T can never be null.
                return x.CompareTo( y );
            }
        }

        public sealed class Reference: IComparer<T>
        {
            /// <summary>
            /// Compares the specified objects.
            /// </summary>
            /// <param name="x">The first object.</param>
            /// <param name="y">The second object.</param>
            /// <returns>
            /// <list type="table">
            ///     <listheader>
            ///         <term> Value </term>
            ///         <description> Condition </description>
            ///     </listheader>
            ///     <item>
            ///         <term> Positive </term>
            ///         <description> x is greater than y </description>
            ///     </item>
            ///     <item>
            ///         <term> Zero </term>
            ///         <description> x equals y </description>
            ///     </item>
            ///     <item>
            ///         <term> Negative </term>
            ///         <description> x is less than y </description>
            ///     </item>
            /// </list>
            /// </returns>
            public int Compare(T x, T y)
            {
                // Two nulls are equal and null sorts first, so CompareTo is never called on null.
                if(x == null) {
                    return y != null ? -1 : 0;
                }
                
                return y == null ? 1 : x.CompareTo( y );
            }
        }
    }
}
