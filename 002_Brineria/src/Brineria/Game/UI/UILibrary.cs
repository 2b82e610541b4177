/*
 * Keeps prefab-like UI GameObjects by name and hands out pooled clones of them. Library holds the
 * templates, which UILibraryNode fills. Registry creates one pool per key on first request through
 * PoolFactory, and each pool takes its template from Library the first time it creates an object.
 * Pooled objects are switched active when acquired and inactive when returned.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;
using UnityEngine;


namespace Brineria.Game.UI
{
    public class UILibrary
    {
        public static readonly Dictionary<string, GameObject> Library = new Dictionary<string, GameObject>();
        public static readonly PoolDictionary<string, UnityObjectPool<GameObject>, GameObject> Registry = new AnonymousPoolDictionary<string, UnityObjectPool<GameObject>, GameObject>(PoolFactory);

        protected static UnityObjectPool<GameObject> PoolFactory(PoolDictionary<string, UnityObjectPool<GameObject>, GameObject> creator, string key)
        {
            return new ObjectPool()
            {
                ObjectKey = key,
            };
        }

        protected class ObjectPool : UnityObjectPool<GameObject>
        {
            protected string objectKey;

            public ObjectPool() : base(new StackRepository<UnityEngine.GameObject>()) { }
            public ObjectPool(IPoolRepository<GameObject> repository) : base(repository) { }

            public string ObjectKey { get { return objectKey; } set { objectKey = value; } }

            public override GameObject Create()
            {
                GameObject obj;
                // Without a set template or factory, the template is looked up by the pool key. If
                // the key is not in Library, @object stays unset and base.Create decides what
                // follows.
                if (@object == null && factory == null && UILibrary.Library.TryGetValue(objectKey, out obj))
                {
                    @object = obj;
                }

                obj = base.Create();

                if (factory == null)
                {
                    // Clones keep the template's name and are parented to the template's
                    // grandparent. For templates registered by UILibraryNode, that is the node's
                    // own parent, so clones sit beside the library container rather than inside
                    // it.
                    obj.name = (@object as GameObject).name;
                    obj.transform.parent = (@object as GameObject).transform.parent.parent;
                }

                return obj;
            }

            protected override void OnAcquire(GameObject value)
            {
                base.OnAcquire(value);

                value.SetActive(true);
            }

            protected override void OnReturn(GameObject value)
            {
                base.OnReturn(value);

                value.SetActive(false);
            }
        }
    }
}
