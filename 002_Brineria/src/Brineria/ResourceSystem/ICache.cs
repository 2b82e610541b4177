/*
 * Cache contracts: basic info and cleanup, keyed existence and deletion, and separate read and
 * write interfaces that return a Fact.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface ICache
    {
        bool CanWrite {get;}
        string Name {get;}
        int Count {get;}

        void Clean ();
        void DeleteAll ();
    }

    public interface ICacheRead<TKey, TValue> 
    {
        Fact Get (TKey key, out TValue value);
    }

    public interface ICacheWrite<TKey, TValue>
    {
        /// <summary>
        /// Save takes an overwrite flag, like the file cache's save and move methods.
        /// </summary>
        Fact Save (TKey key, TValue value, bool overwrite);
    }

    public interface ICache<TKey> : 
        ICache
    {
        bool Exist (TKey key);
        bool Delete (TKey key);
    }
}
