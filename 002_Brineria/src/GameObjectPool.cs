/*
 * Pools GameObject instances, one pool per sample name, in a static dictionary. GetResource
 * creates a pool on first use with the sample as its template. Create instantiates the template
 * and strips "(Clone)" so instances keep the sample's name, which is what lets ReturnEntry find
 * their pool by name.
 */
using CityBuilder;
using BRARIMEX.Collections;
using UnityEngine;

public class GameObjectPool : Pool<GameObject>
{
    public GameObject gameObject;
    public string key;

    public GameObjectPool() : base (new StackRepository<GameObject>()) { }

    protected static PoolDictionary<string, GameObjectPool, GameObject> objectPools =
        new AnonymousPoolDictionary<string, GameObjectPool, GameObject>(PoolFactory);

    public static GameObject GetResource(GameObject sample)
    {
        // The lookup with false finds only an existing pool; the call with true supplies a new
        // one, and its template is set here because PoolFactory sets only the key.
        var pool = objectPools.TryGetPool(sample.name, false);
        if (pool == null) {
            pool = objectPools.TryGetPool(sample.name, true);
            pool.gameObject = sample;
        }
        return pool.Get();
    }

    public static void ReturnEntry(GameObject sample)
    {
        // An object whose name has no pool is left as it is.
        var pool = objectPools.TryGetPool(sample.name, false);
        if (pool != null)
            pool.Return(sample);
    }

    static GameObjectPool PoolFactory(PoolDictionary<string, GameObjectPool, GameObject> creator, string key)
    {
        return new GameObjectPool { key = key, };
    }

    public override GameObject Create()
    {
        // With no template set, Create yields null.
        if (gameObject == null)
            return null;

        var obj = GameObject.Instantiate(gameObject) as GameObject;
        
        var name = obj.name;
        if (name.EndsWith("(Clone)"))
            name = name.Substring(0, name.Length - "(Clone)".Length);
        obj.name = name;

        return obj;
    }

	protected override void OnReturn(GameObject value)
	{
        base.OnReturn(value);
        // Each returned object is also passed to RuntimeObjectLibrary.Push after the base
        // handling.
        RuntimeObjectLibrary.Push(value);
	}

    protected override void OnDestroy (GameObject value)
	{
		base.OnDestroy(value);

        Debug.Log("Destroying");
	}
}
