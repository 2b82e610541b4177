/*
 * Lets a pool dictionary get its pools from a delegate instead of a subclass. Each CreatePool
 * override passes the dictionary itself and the missing key to the factory given to the
 * constructor.
 */
namespace BRARIMEX.Collections
{
  public class AnonymousPoolDictionary<TKey, TPool, TObject> : PoolDictionary<TKey, TPool, TObject> where TPool : Pool<TObject>
  {
    /// <summary>
    /// Called once for each key that has no pool yet.
    /// </summary>
    protected readonly PoolFactoryDelegate<TKey, TPool, TObject> factory;

    public AnonymousPoolDictionary(PoolFactoryDelegate<TKey, TPool, TObject> factory)
    {
      this.factory = factory;
    }

    protected override TPool CreatePool(TKey key)
    {
      return factory(this, key);
    }
  }

  public class AnonymousPoolDictionary<TKey, TObject> : PoolDictionary<TKey, TObject>
  {
    protected readonly PoolFactoryDelegate<TKey, Pool<TObject>, TObject> factory;

    public AnonymousPoolDictionary(PoolFactoryDelegate<TKey, Pool<TObject>, TObject> factory)
    {
      this.factory = factory;
    }

    protected override Pool<TObject> CreatePool(TKey key)
    {
      return factory(this, key);
    }
  }
}
