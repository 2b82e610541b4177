/*
 * Wraps a Comparison<T> delegate as an IComparer<T> for APIs that accept only the interface. The
 * reference-type wrapper handles nulls itself and calls the delegate only when both arguments are
 * non-null. The value-type wrapper passes every call straight through. Both constructors throw
 * ArgumentNullException for a null delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    public static class ComparerFactory
    {
        public static IComparer<T> OfReferenceType<T>(Comparison<T> comparison)
            where T : class
        {
            return new ComparisonOfReferenceType<T>(comparison);
        }

        public static IComparer<T> OfValueType<T>(Comparison<T> comparison)
            where T : struct
        {
            return new ComparisonOfValueType<T>(comparison);
        }

        private sealed class ComparisonOfReferenceType<T> : IComparer<T>
            where T : class
        {
            private readonly Comparison<T> _comparison;

            public ComparisonOfReferenceType(Comparison<T> comparison)
            {
                if (comparison == null)
                {
                    throw new ArgumentNullException("comparison");
                }
                _comparison = comparison;
            }

            public int Compare(T x, T y)
            {
                if (x == null)
                {
                    // Two nulls compare equal, and null ranks above any object, so ascending sorts
                    // put nulls last. Comparing null with an object gives 1, and the reverse gives
                    // -1.
                    return (y == null) ? 0 : 1;
                }
                else
                {
                    return (y == null) ? -1 : _comparison(x, y);
                }
            }
        }

        private sealed class ComparisonOfValueType<T> : IComparer<T>
            where T : struct
        {
            private readonly Comparison<T> _comparison;

            public ComparisonOfValueType(Comparison<T> comparison)
            {
                if (comparison == null)
                {
                    throw new ArgumentNullException("comparison");
                }
                _comparison = comparison;
            }

            public int Compare(T x, T y)
            {
                return _comparison(x, y);
            }
        }
    }
}
