namespace BRARIMEX.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Chooses the equality comparer per T once, as GenericComparer does: the reference version
    /// treats nulls safely.
    /// </summary>
    public static class GenericEqualityComparer<T>
        where T: IEquatable<T>
    {
        /// <summary>
        /// Gets the default equality comparer for the type specified by the generic argument.
        /// </summary>
        /// <value>The default equality comparer for the type specified by the generic argument.</value>
        public static readonly IEqualityComparer<T> Default;

        static GenericEqualityComparer()
        {
            if(typeof(T).IsValueType) {
                Default = new Value();
            }
            else {
                Default = new Reference();
            }
        }

        public sealed class Value: IEqualityComparer<T>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object.</param>
            /// <param name="y">The second object.</param>
            /// <returns>
            /// true if the specified objects are equal; otherwise, false.
            /// </returns>
            public bool Equals(T x, T y)
            {
                return x.Equals( y );
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <param name="obj">The object.</param>
            /// <returns>
            /// A hash code for the specified object.
            /// </returns>
            public int GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }
        }

        public sealed class Reference: IEqualityComparer<T>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object.</param>
            /// <param name="y">The second object.</param>
            /// <returns>
            /// true if the specified objects are equal; otherwise, false.
            /// </returns>
            public bool Equals(T x, T y)
            {
                // null equals only null; a non-null x is never compared with a null y.
                if(x == null) {
                    return y == null;
                }

                if(y == null) {
                    return false;
                }

                return x.Equals( y );
            }

            /// <summary>
            /// Returns a hash code for this instance.
            /// </summary>
            /// <param name="obj">The object.</param>
            /// <returns>
            /// A hash code for the specified object.
            /// </returns>
            public int GetHashCode(T obj)
            {
                // null hashes to 0, which keeps it consistent with Equals treating two nulls as
                // equal.
                return (obj != null) ? obj.GetHashCode() : 0;
            }
        }
    }
}
