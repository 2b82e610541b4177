/*
 * Maps keys to object pools made on demand. TryGetPool looks up a key and, when allowed, asks the
 * subclass's CreatePool for a pool and stores it; TryGetObject then takes one object from that
 * pool. The form with two type parameters fixes the pool type to Pool<TObject>.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
  public abstract class PoolDictionary<TKey, TPool, TObject> : PoolDictionary, IEnumerable<KeyValuePair<TKey, TPool>> where TPool : Pool<TObject>
  {
    protected Dictionary<TKey, TPool> dictionary;

    protected PoolDictionary()
    {
      dictionary = new Dictionary<TKey, TPool>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// With create false, a missing key returns null and nothing is stored. Otherwise the first
    /// call for "a" runs CreatePool("a") once, and later calls return the stored pool.
    /// </summary>
    public TPool TryGetPool(TKey key, bool create = true)
    {
      TPool result;
      if (dictionary.TryGetValue(key, out result))
      {
        return result;
      }

      if (!create)
      {
        return null;
      }

      result = CreatePool(key);
      dictionary[key] = result;
      return result;
    }

    public TObject TryGetObject(TKey key, bool create = true)
    {
      return GetObject(TryGetPool(key, create));
    }

    /// <summary>
    /// A null pool, which TryGetPool returns when create is false, gives default(TObject) instead
    /// of throwing.
    /// </summary>
    protected static TObject GetObject(TPool objectPool)
    {
      return objectPool != null ? objectPool.Get() : default(TObject);
    }

    /// <summary>
    /// Removes the pools from the map only; the objects they hold are left as they are.
    /// </summary>
    public void Clear()
    {
      dictionary.Clear();
    }

    public IEnumerator<KeyValuePair<TKey, TPool>> GetEnumerator()
    {
      return dictionary.GetEnumerator();
    }

    protected abstract TPool CreatePool(TKey key);
  }

  public abstract class PoolDictionary<TKey, TObject> : PoolDictionary<TKey, Pool<TObject>, TObject>
  {
    protected PoolDictionary()
    {
    }
  }
}
