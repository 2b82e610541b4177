/*
 * An enumerator that is finished from the start. MoveNext always returns false, Current is always
 * default(T), Reset and Dispose do nothing, and Default is a shared instance.
 */
namespace BRARIMEX.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    public struct EmptyEnumerator<T>: IEnumerator<T>
    {
        public static readonly EmptyEnumerator<T> Default = default(EmptyEnumerator<T>);
        
        object IEnumerator.Current => default(T);
        
        public T Current => default(T);

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
        
        public void Dispose()
        {
        }
    }
}
