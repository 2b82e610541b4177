/*
 * A pool of HashSet<T> whose sets are cleared when returned and created through a parameterless
 * factory.
 */
namespace BRARIMEX.Collections
{
    using System.Collections.Generic;

    public sealed class HashSetPool<T>
        : NativeObjectPool<HashSet<T>>
    {
        public static readonly HashSetPool<T> Lazy = new HashSetPool<T>();

        static HashSetPool()
        {
            onReturnGlobal = x => x.Clear();
            
            Factory.Initialize( () => new HashSet<T>() );
        }
    }
}
