/*
 * RuntimeDecor wraps one instantiated decor object and resets its scale when released, while
 * RuntimeDecorPool keeps one pool per full path. The first Get for a path takes the prefab from
 * LoadedObjectCache only, with no loading, and returns null if it is absent. It then prepares the
 * prefab itself once through InitChildren, which turns clickarea meshes into box colliders, wraps
 * one box around the remaining visible meshes and initializes LOD. Every instance Create copies
 * therefore inherits those colliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Config;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game
{
    [Serializable]
    public class RuntimeDecor : RuntimeObject
    {
        public string fullPath;
        /// <summary>
        /// Starts as the empty array from Arrays&lt;Collider&gt;.Empty; Create replaces it with
        /// every collider under the instance, inactive ones included.
        /// </summary>
        public Collider[] colliders = Arrays<Collider>.Empty;
        /// <summary>
        /// Captured in Create and written back as localScale by RestoreGameObjectState.
        /// </summary>
        public Vector3 defaultScale;
        public RuntimeDecor()
        {
            
        }

        /// <summary>
        /// Marked obsolete as an error, so any call compiles only as an error. It walks six levels.
        /// An object that already has colliders contributes them and gets no generated box;
        /// otherwise each of its renderers with nonzero size gets a BoxCollider and puts the object
        /// on the ViewBlocker layer.
        /// </summary>
        [Obsolete(null, true)]
        public void GetColliders(GameObject gameObject, List<Collider> result)
        {
            if (gameObject == null)
            {
                return;
            }
            List<Component> components = ListPool<Component>.Lazy.Get();
            int viewBlockerLayer = (int)GameLayers.ViewBlocker;
            TransformLevelByLevel transformEnumerator = new TransformLevelByLevel(gameObject.transform,
                TraverseDepth.Depth6);
            
            while (transformEnumerator.MoveNext())
            {
                Transform child = transformEnumerator.Current;
                GameObject childGameObject = child.gameObject;
                childGameObject.GetComponents(typeof(Collider), components);
                if (components.Count > 0)
                {
                    result.EnsureCapacity(result.Count + components.Count);
                    for (int i = 0, l = components.Count; i < l; i++)
                    {
                        result.Add(components[i] as Collider);
                    }
                    components.Clear();
                    //there is a collider. No need to add one to one of the children
                    continue;
                }
                
                childGameObject.GetComponents(typeof(Renderer), components);
                if (components.Count > 0)
                {
                    result.EnsureCapacity(result.Count + components.Count);
                    for (int i = 0, l = components.Count; i < l; i++)
                    {
                        Component component = components[i];
                        if (component is ParticleRenderer)
                        {
                            continue;
                        }

                        Renderer renderer = component as Renderer;
                        if (renderer == null)
                        {
                            continue;
                        }
                        var size = renderer.bounds.size;
                        if (size.sqrMagnitude <= 0)
                        {
                            continue;
                        }

                        childGameObject.layer = viewBlockerLayer;
                        result.Add(childGameObject.AddComponent<BoxCollider>());
                    }
                    components.Clear();
                }
            }
            ListPool<Component>.Lazy.Return(components);
        }
        [Obsolete(null, true)]
        public void AssignColliders()
        {
            var colliders = ListPool<Collider>.Lazy.Get();
            GetColliders(GameObject, colliders);
            // An empty result becomes the empty array rather than a zero-length copy.
            this.colliders = colliders.Count > 0 ? colliders.ToArray() : Arrays<Collider>.Empty;
            ListPool<Collider>.Lazy.Return(colliders);
        }

        /// <summary>
        /// Scale is restored before base.Release, so the object goes back to its pool at its
        /// creation scale.
        /// </summary>
        public override void Release()
        {
            RestoreGameObjectState();
            base.Release();
        }

        public void RestoreGameObjectState()
        {
            if (GameObject != null)
            {
                GameObject.transform.localScale = defaultScale;
            }
        }
    }

    public class RuntimeDecorPool : RuntimeObjectPool<RuntimeDecor>
    {
        /// <summary>
        /// Each missing key gets a pool whose constructor stores that key as fullPath.
        /// </summary>
        private static readonly PoolDictionary<string, RuntimeDecorPool, RuntimeDecor> objectPools = 
            new AnonymousPoolDictionary<string, RuntimeDecorPool, RuntimeDecor>((x, key) => new RuntimeDecorPool(key));
        
        

        protected string fullPath;

        protected RuntimeDecorPool(string path)
        {
            this.fullPath = path;
        }

        /// <summary>
        /// Synchronous; the full path is both the pool key and the LoadedObjectCache key.
        /// </summary>
        public static RuntimeDecor Get(string fullPath)
        {
            RuntimeDecorPool pool = objectPools.TryGetPool(fullPath, true);

            if (pool.ResourceObject != null)
            {
                 return pool.Get();
            }

            UnityEngine.Object resourceObject = LoadedObjectCache.GetObject(fullPath, false);
            // The pool is left without a resource, so the next Get for this path checks the cache
            // again.
            if (resourceObject == null)
            {
                return null; 
            }
            pool.ResourceObject = resourceObject;
            // Runs once per pool because later Gets take the branch above, and it modifies the
            // prefab, not an instance.
            pool.Initialize();
            return pool.Get();
        }

        /// <summary>
        /// A fresh instance has no parent, so its lossyScale equals its localScale and can later be
        /// written back as localScale.
        /// </summary>
        public override RuntimeDecor Create()
        {
            GameObject gameObject = Object.Instantiate(ResourceObject as GameObject);
            RuntimeDecor runtimeDecor = new RuntimeDecor
            {
                fullPath = fullPath,
                GameObject = gameObject,
                defaultScale = gameObject.transform.lossyScale,
                colliders = gameObject.GetComponentsInChildren<Collider>(true)
            };
            return runtimeDecor;
        }

        private void Initialize()
        {
            GameObject gameObject = ResourceObject as GameObject;
            InitChildren(gameObject);
        }

        /// <summary>
        /// The first pass turns each clickarea (a case-insensitive name prefix) that has a mesh
        /// into a UI-layer BoxCollider sized to the mesh bounds and calls Destroy on its renderer
        /// and filter. The second pass unions the world bounds of all other renderers, converted to
        /// root space, into one box collider on the root.
        /// </summary>
        private static void InitChildren(GameObject root)
        {
            if (root == null)
            {
                return;
            }
            
            Transform rootTransform = root.transform;

            //Search for clickareas
            TransformLevelByLevel clickAreaEnumerator = new TransformLevelByLevel(rootTransform, TraverseDepth.Depth7);
            while (clickAreaEnumerator.MoveNext())
            {
                Transform child = clickAreaEnumerator.Current;
                string childName = child.name;
                
                //search and convert clickareas to clickarea colliders
                if (childName.StartsWith("clickarea", StringComparison.InvariantCultureIgnoreCase))
                {
                    MeshFilter mf = child.TryComponent<MeshFilter>();
                    if (mf == null || mf.sharedMesh == null)
                    {
                        continue;
                    }

                    child.gameObject.layer = (int)Layers.UI;
                    Vector3 size = mf.sharedMesh.bounds.size;
                    BoxCollider bc = mf.RequireComponent<BoxCollider>();
                    bc.size = size;

                    Renderer r = mf.TryComponent<Renderer>();
                    r.Destroy();

                    mf.Destroy();
                    continue;
                }
            }

            //search all other meshes and wrap bounding box collider around them

            Bounds bounds = new Bounds();
           
            // Marks that a first real bounds was taken; starting the union from a default Bounds
            // would always pull in the root origin.
            bool needsInit = false;

            clickAreaEnumerator = new TransformLevelByLevel(rootTransform, TraverseDepth.Depth7);
            while (clickAreaEnumerator.MoveNext())
            {
                Transform child = clickAreaEnumerator.Current;
                string childName = child.name;
                bool skipChild = false;
                // Children whose names contain an excluded substring, ignoring case, are skipped,
                // and the enumerator's Leave is called for them.
                for (int i = 0, l = objectsToExclude.Length; i < l; i++)
                {
                    if (childName.IndexOf(objectsToExclude[i], 0, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        clickAreaEnumerator.Leave();
                        skipChild = true;
                        break;
                    }
                }

                if (skipChild)
                {
                    continue;
                }

                Renderer r = child.TryComponent<Renderer>();
                if (r == null)
                {
                    continue;
                }

                if (r is ParticleRenderer)
                {
                    continue;
                }
                if(r is ParticleSystemRenderer)
                {
                    continue;
                }

                Bounds childBounds = r.bounds;
                
                
                var childBoundsExtents = childBounds.extents;
                if (childBoundsExtents.sqrMagnitude <= 0)
                {
                    continue;
                }
                // Converts the world box into root space: the centre as a point, each world extent
                // axis as a vector, then summing absolute components per axis. For example, a root
                // rotated 90° about Y turns world extents (2,1,1) into (1,1,2), and a root scaled
                // 2 turns (1,1,1) into (0.5,0.5,0.5).
                childBounds.center = rootTransform.InverseTransformPoint(childBounds.center);
                Vector3 extentX = rootTransform.InverseTransformVector(childBoundsExtents.x, 0f, 0f);
                Vector3 extentY = rootTransform.InverseTransformVector(0f, childBoundsExtents.y, 0f);
                Vector3 extentZ = rootTransform.InverseTransformVector(0f, 0f, childBoundsExtents.z);
                childBoundsExtents = new Vector3(
                    Mathf.Abs(extentX.x) + Mathf.Abs(extentY.x) + Mathf.Abs(extentZ.x),
                    Mathf.Abs(extentX.y) + Mathf.Abs(extentY.y) + Mathf.Abs(extentZ.y),
                    Mathf.Abs(extentX.z) + Mathf.Abs(extentY.z) + Mathf.Abs(extentZ.z));
                childBounds.extents = childBoundsExtents;
                if (needsInit)
                {
                    bounds.Encapsulate(childBounds);
                }
                else
                {
                    needsInit = true;
                    bounds = childBounds;
                }
            }

            if (needsInit)
            {
                if (bounds.extents.sqrMagnitude > 0)
                {
                    // The centre and size are in root space, which matches BoxCollider's local
                    // centre and size.
                    BoxCollider generatedCollider = root.RequireComponent<BoxCollider>();
                    generatedCollider.size = bounds.size;
                    generatedCollider.center = bounds.center;
                    root.layer = (int)GameLayers.ViewBlocker;
                }
            }

            // LOD setup runs on the prefab after its colliders are in place.
            LODService.InitializeLOD(root);
        }

        /// <summary>
        /// Substrings, matched ignoring case; matching objects get no share of the generated
        /// bounding box.
        /// </summary>
        private static readonly string[] objectsToExclude = {"night_light", "water"};
    }
}
