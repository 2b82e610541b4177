/*
 * Extension methods that give a pooled list or StringBuilder back to its lazy pool and hand the
 * caller a result read from it first.
 */
using System.Collections.Generic;
using System.Text;
using BRARIMEX.Extensions;

namespace BRARIMEX.Collections
{
    public static class ObjectPoolCollections
    {
        public static T LazyRandomReturn<T>(this List<T> buffer)
        {
            // Read before returning, since the list pool's return hook clears the list.
            T value = buffer.GetRandom();
            ListPool<T>.Lazy.Return(buffer);
            return value;
        }
        public static void LazyReturn<T>(this List<T> buffer)
        {
            ListPool<T>.Lazy.Return(buffer);
        }
        public static string LazyTextReturn(this StringBuilder buffer)
        {
            string value = buffer.ToString();
            StringBuilderPool.Lazy.Return(buffer);
            return value;
        }
    }

}
