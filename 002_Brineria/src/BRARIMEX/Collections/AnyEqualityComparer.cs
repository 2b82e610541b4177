/*
 * Chooses one equality comparer for each closed type T when the type is first used. Reference
 * types compare by identity through ReferenceEquality<T>, int uses Int32Comparer, and every other
 * value type uses ValueEquality<T>.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace BRARIMEX.Collections
{
    public class AnyEqualityComparer<T>
    {
        public static IEqualityComparer<T> Default;

        static AnyEqualityComparer()
        {
            Default = typeof(T).IsValueType ?
                GetValueEquality() :
                GetReferenceEquality();
        }

        [MustUseReturnValue]
        private static IEqualityComparer<T> GetReferenceEquality()
        {
            return ReferenceEquality<T>.Default;
        }
        
        [MustUseReturnValue]
        private static IEqualityComparer<T> GetValueEquality()
        {
            if (typeof(T) == typeof(int))
            {
                return Int32Comparer.Default as IEqualityComparer<T>;
            }
            
            return ValueEquality<T>.Default;
        }
    }
}
