/*
 * Shares one pool of lists per element type; the static constructor gives Factory a maker of new
 * lists and a return hook that clears each list, and the non-generic Return forwards to that pool.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    public static class ListPool
    {
        public static void Return<T>(ref List<T> value)
        {
            ListPool<T>.Lazy.Return(ref value);
        }
    }

    public static class ListPool<T>
    {
        //========== class ListPool ==========================================
        public static readonly NativeObjectPool<List<T>> Lazy = new NativeObjectPool<List<T>>();
        
        static ListPool()
        {
            Factory.Initialize(() => new List<T>());
            NativeObjectPool<List<T>>.onReturnGlobal = x => x.Clear();
        }

        public static List<T> Get()
        {
            return Lazy.Get();
        }
    }
}
