/*
 * Keeps one pool per requested module path and turns a building module's prefab into
 * RuntimeBuildingModule instances. Get finds or creates the pool through the static dictionary and
 * writes the module and building onto it. It then answers at once, queues the callback while a
 * load runs, or starts a load from LoadedObjectCache or ObjectLoader; OnResourceLoaded then serves
 * the queue. Create instantiates the prefab under a fresh parent and derives its height,
 * colliders, decor and pet points, animation players and spawn points. GetColliders prefers
 * clickarea meshes turned into box colliders and falls back to ordinary renderers only when no
 * clickarea yields a collider.
 */
using Behave.Runtime;
using Brineria;
using Brineria.Game;
using Brineria.Game.Components;
using Brineria.Game.Config;
using Brineria.Game.Events;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using MonobehaviorExtensions;

namespace Brineria.Game
{
    /// <summary>
    /// Get and return RuntimeBuildingModules
    /// </summary>
    public class RuntimeBuildingModulePool : RuntimeObjectPool<RuntimeBuildingModule>
    {
        /// <summary>
        /// Static map from request path to pool, with PoolFactory building missing entries; Get
        /// calls TryGetPool with true and uses the result without a null check.
        /// </summary>
        public static BRARIMEX.Collections.PoolDictionary<string, RuntimeBuildingModulePool, RuntimeBuildingModule> objectPools =
           new BRARIMEX.Collections.AnonymousPoolDictionary<string, RuntimeBuildingModulePool, RuntimeBuildingModule>(
               PoolFactory);

        /// <summary>
        /// Overwritten by every Get for this path and read later by Create, so instances are built
        /// from whichever building asked last.
        /// </summary>
        public BuildingModule module;
        public BuildingEntity buildingEntity;
        /// <summary>
        /// Set once by PoolFactory to the dictionary key the pool was created for.
        /// </summary>
        public string modulePath;

        public RuntimeBuildingModulePool()
        {
        }

        /// <summary>
        /// Fallback colliders in GetColliders need a renderer top at least this far above the
        /// root's y, e.g. root at y 0 means a top of 2 or more.
        /// </summary>
        public static float MinClickableHeight = 2f;

        public static float LowDecorMinHeight = 0.01f;

        /// <summary>
        /// Results arrive through the callback because the prefab may still be loading; the
        /// callback can run before Get returns or later, and receives null when the module is
        /// missing or an earlier load of this path failed.
        /// </summary>
        public static void Get(string path, BuildingModule module, BuildingEntity buildingEntity, Action<RuntimeBuildingModule> callback)
        {
            // The log message reads buildingEntity.Name, so a building is still required when the
            // module is null.
            if (module == null)
            {
                Debug.LogError($"Error: Building {buildingEntity.Name} does not have module {path}");
                callback(null);
                return;
            }
            
            //store the module by the path it was requested as.
            RuntimeBuildingModulePool pool = objectPools.TryGetPool(path, true);
            // These are shared pool state, so a later Get for the same path with another building
            // changes what queued and future Create calls use.
            pool.buildingEntity = buildingEntity;
            pool.module = module;
            

            //pool already has an object to work with, just get it.
            if (pool.IsReady)
            {
                // IsReady with a null ResourceObject is the state OnResourceLoaded leaves after a
                // failed load, so every later request gets null straight away and no new load is
                // tried.
                callback(pool.ResourceObject == null ? null : pool.Get());
                return;
            }

            //already loading, so just queue the request.
            if (pool.GettingReady)
            {
                // OnResourceLoaded will invoke this callback together with the one that started
                // the load.
                pool.RequestQueue += callback;
                return;
            }

            //first time, so do all set up.
            pool.RequestQueue += callback;
            // Set before any loading so that further Get calls for this path, made during the
            // load, take the queue branch instead of starting a second load.
            pool.GettingReady = true;

            // The cache key is the module's adjusted name for this building, not the request path,
            // so different paths can share one cached prefab while still having separate pools.
            UnityEngine.Object resourceObject = LoadedObjectCache.GetObject(module.AdjustedName(buildingEntity), false);
            if (resourceObject != null)
            {
                // Flags are set before the queued callbacks run, so a callback that calls Get
                // again for this path takes the IsReady branch.
                pool.IsReady = true;
                pool.GettingReady = false;
                pool.ResourceObject = resourceObject;
                // Each queued callback gets its own instance from pool.Get.
                foreach (Action<RuntimeBuildingModule> action in pool.RequestQueue)
                {
                    action(pool.Get());
                }

                pool.RequestQueue.TryClear();
            }
            else
            {
                // The lambda carries path, module, building and pool so OnResourceLoaded can
                // finish this pool once the loader completes.
                ObjectLoader.LoadComplexObject(module.AdjustedName(buildingEntity), typeof(GameObject), delegate(UnityEngine.Object resource) { OnResourceLoaded(path, module, buildingEntity, pool, resource); });
            }
        }


        /// <summary>
        /// Marks the pool ready whether or not the load worked. On success it caches the prefab
        /// under the adjusted name, so later pools can skip the loader, and gives each queued
        /// callback a new instance. On failure every queued callback receives null through Execute.
        /// </summary>
        private static void OnResourceLoaded(string path, BuildingModule module, BuildingEntity buildingEntity, RuntimeBuildingModulePool mPool, UnityEngine.Object resource)
        {
            mPool.IsReady = true;
            mPool.GettingReady = false;
            if (resource != null)
            {
                LoadedObjectCache.CacheObject(module.AdjustedName(buildingEntity), resource);
                mPool.ResourceObject = resource;

                foreach (Action<RuntimeBuildingModule> action in mPool.RequestQueue)
                {
                    action(mPool.Get());
                }

                mPool.RequestQueue.TryClear();
            }
            else
            {
                Debug.Log("UNABLE TO LOAD RESROURCE FOR BUILDING PART " + module.AdjustedName(buildingEntity) +
                          " that was requested as " + path);
                mPool.RequestQueue.Execute(null);
            }
        }

        /// <summary>
        /// Only the key is recorded; module and buildingEntity stay unset until Get assigns them.
        /// </summary>
        private static RuntimeBuildingModulePool PoolFactory(
        BRARIMEX.Collections.PoolDictionary<string, RuntimeBuildingModulePool, RuntimeBuildingModule> creator, string key)
        {
            return new RuntimeBuildingModulePool {modulePath = key};
        }

        //create a game object of the building part and compute its data.
        public override RuntimeBuildingModule Create()
        {
            //GATHER DATA: prepare the pieces for other system
            GameObject gb = ResourceObject != null ? UnityEngine.Object.Instantiate(ResourceObject) as GameObject : null;
            // The copy is wrapped in a new parent named after it, and ChildTo places it with the
            // module's offset and rotation, so the parent acts as the module's pivot. The copy is
            // renamed "child" and gb then refers to the parent; with no prefab, gb stays null and
            // the initialization below is skipped.
            if (gb != null)
            {
                var parent = new GameObject(gb.name);
                gb.transform.ChildTo(parent.transform, module.offset, module.eulerRotation);
                gb.name = "child";
                var mr = gb.GetComponent<MeshRenderer>();
                if (mr)
                {
                    //disable fully empty Renderers (like RTF for villas)
                    if (mr.bounds.size.sqrMagnitude < 0.01f)
                    { 
                        // A squared size under 0.01 means a bounds diagonal under 0.1 units.
                        mr.Destroy();
                        gb.GetComponent<MeshFilter>().Destroy();
                    }
                }
                gb = parent;
            }

            // Height is derived only for roofs or non-Storey buildings whose stored height is
            // about zero (below 0.01). It is the top y of the union of enabled clickarea
            // renderers, e.g. a clickarea reaching y 6.2 gives 6.2. This must run before
            // CreateColliders, which calls Destroy on clickarea mesh renderers. The Bounds starts
            // at the origin with zero size, so the result is never below 0, and with no clickarea
            // it stays 0 and is computed again on the next Create.
            if (module.type == BuildingModuleType.Roof || buildingEntity.buildingConstructionType != ComplexConstructionType.Storey)
            {
                if (Math.Abs(module.height) < 0.01 && gb != null)
                {
                    //calculate building height
                    Bounds bounds = new Bounds();
                    Renderer[] rs = gb.GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in rs)
                    {
                        if (!r.enabled)
                        {
                            continue;
                        }

                        if (r.name.StartsWith("clickarea"))
                        {
                            bounds.Encapsulate(r.bounds);
                        }
                    }

                    // Written to the shared module, so the height is computed once and reused by
                    // later instances.
                    module.height = bounds.max.y;
                }
            }
            
            RuntimeBuildingModule runtimeBuildingModule = new RuntimeBuildingModule {buildingEntity = buildingEntity, module = module, GameObject = gb};
            
            //assumes module was created manually in either the inspector, or continuum
            if (module.entity == null)
            {
                module.entity = GenerateModuleEntity(runtimeBuildingModule);
            }

            
            //INITIALIZE
            if (runtimeBuildingModule.GameObject != null)
            {

                // Keep the skinned mesh updated also while it is off screen.
                SkinnedMeshRenderer smr = runtimeBuildingModule.GameObject.GetComponent<SkinnedMeshRenderer>();
                if(smr != null)
                {
                    smr.updateWhenOffscreen = true;
                }
                
                // CreateColliders runs first in the initialization, before the decor holder scan.
                CreateColliders(runtimeBuildingModule);
                // In artists mode, decor and pet point data are rebuilt from the model's named
                // child transforms.
                if (ConfigService.MiscConfig.artistsMode)
                {
                    CreateDecorHolders(runtimeBuildingModule);
                }
                else
                {
                    CreateDecorHoldersFromModel(runtimeBuildingModule);
                }
                
                List<BuildingAnimationPlayer> buildingAnimationPlayers = new List<BuildingAnimationPlayer>();
                // Despite its name, this pooled list collects Animator and Animation components.
                var renderers = ListPool<Component>.Lazy.Get();
                runtimeBuildingModule.GameObject.transform.GetComponentsInChildren(typeof(Animator), false, renderers);
                runtimeBuildingModule.GameObject.transform.GetComponentsInChildren(typeof(Animation), false, renderers);

                for (int i = 0; i < renderers.Count; i++)
                {
                    var renderer = renderers[i];

                    // Objects on the PeopleSensor layer get no BuildingAnimationPlayer.
                    if (renderer.gameObject.layer == (int)GameLayers.PeopleSensor)
                    {
                        continue;
                    }

                    // RequireComponent is given a callback, and the callback adds each player it
                    // hands back to the list kept on the module.
                    renderer.gameObject.RequireComponent<BuildingAnimationPlayer>(it => buildingAnimationPlayers.Add(it));
                }

                runtimeBuildingModule.buildingAnimationPlayers = buildingAnimationPlayers;

                //release list containing the renderers to the pool
                ListPool<Component>.Lazy.Return(renderers);

                //enable all children before pet spawning
                runtimeBuildingModule.ResetChildren();
                
                //run this before pet spawn points so any animations can be set right.
                runtimeBuildingModule.StopBuildingAnimation();
                
                // Spawn points are rebuilt for every instance from the module's shared point data.
                runtimeBuildingModule.spawnPoints = new List<ISpawnPoint>();

                //find spawn points
                for (int i = 0; i < module.entity.Points.Count; i++)
                {
                    ModulePointEntity pointEntity = module.entity.Points[i];
                    // Only pet points become spawn points; a point whose holder comes back null is
                    // skipped. The point's ID and refId become the spawn entity's ID and petID.
                    if (pointEntity.IsPet)
                    {
                        
                        GameObject petHolder = runtimeBuildingModule.GetOrCreatePointHolder(pointEntity);
                        if (petHolder != null)
                        {
                            BuildingSpawnPoint spawnPoint = new BuildingSpawnPoint(petHolder,
                                new SpawnPointEntity {ID = pointEntity.ID, petID = pointEntity.refId});
                            runtimeBuildingModule.spawnPoints.Add(spawnPoint);
                        }
                    }
                }
            }

            return runtimeBuildingModule;
        }

        //generate basic data for the module if it doesn't have one already
        private static BuildingModuleEntity GenerateModuleEntity(RuntimeBuildingModule runtimeBuildingModule)
        {
            BuildingModule module = runtimeBuildingModule.module;
            BuildingModuleEntity entity = new BuildingModuleEntity
            {
                FullPath = module.name,
                height = module.height,
                type = module.type
            };

            // Position and euler angles come from the wrapper's world transform; without an
            // instance they keep their default values.
            if (runtimeBuildingModule.GameObject != null)
            {
                entity.position = runtimeBuildingModule.GameObject.transform.position;
                entity.rotation = runtimeBuildingModule.GameObject.transform.eulerAngles;
            }

            return entity;
        }

        /// <summary>
        /// Walks the module's transform tree level by level, six levels deep. Names that parse as
        /// decor point text become decor points, and names starting with "pet" become pet points.
        /// Points missing from module.entity are created and added, so the shared entity changes
        /// for every later instance. Each point then takes its holder's local position and
        /// rotation.
        /// </summary>
        public void CreateDecorHolders(RuntimeBuildingModule runtimeModule)
        {
            Transform transform = runtimeModule.GameObject.transform;
            TransformLevelByLevel enumerator = new TransformLevelByLevel(transform, TraverseDepth.Depth6);
            HashSet<ModulePointEntity> found = HashSetPool<ModulePointEntity>.Lazy.Get();
            while (enumerator.MoveNext())
            {
                Transform child = enumerator.Current;
                string childName = child.name;

                DecorPointTextInfo p;
                if (DecorPointTextInfo.TryParse((TextPiece)childName, out p))
                {
                    //remove decorative renderers from decor holders
                    MeshRenderer mr = child.GetComponent<MeshRenderer>();
                    if (mr)
                    {
                        // Same 0.1-unit diagonal threshold as in Create; a tiny holder mesh loses
                        // its renderer and, if present, its filter.
                        if (mr.bounds.size.sqrMagnitude < 0.01f)
                        { 
                            mr.Destroy();
                            MeshFilter mf = child.GetComponent<MeshFilter>();
                            if(mf != null)
                            {
                               mf.Destroy();
                            }
                        }
                    }

                    string pack = (string)p.pack;
                    ModulePointEntity point = module.entity.GetPoint(childName);
                    if (point == null)
                    {
                        // Builds the decor lookup path, e.g. pack "chairs" with index 2 and raw
                        // index "02" gives "chairs.02", while index 0 gives plain "chairs".
                        string path = p.index > 0 ? $"{pack}.{(string)p.indexRaw}" : pack;
                        int group = 0;
                        // The group is read only from names with exactly two "--" separators, e.g.
                        // "lamp--3--a" gives 3; other names, or a non-numeric middle part, leave
                        // 0.
                        var suffixed = Regex.Split(childName, "--");
                        if (suffixed.Length == 3)
                        {
                            var numberPost = suffixed[1];
                            int.TryParse(numberPost, out group);
                        }
                        Debug.LogError($"no point {childName} in module {module.name}. Re export all modules");
                        
                        // Looks up the indexed path first, then the bare pack. If neither exists,
                        // a new decor entity is saved under the pack name.
                        var decorEntity = GameData.GetDecorEntity(path) ?? GameData.GetDecorEntity(pack);
                        if (decorEntity == null)
                        {
                            Debug.LogError($"no decor entity {pack}. Re export all decors");
                            decorEntity = CreateDecorEntity(pack);
                        }

                        point = new ModulePointEntity(module.entity)
                        {
                            name = childName,
                            DecorEntity = decorEntity,
                            type = ModulePointType.Decor,
                            group = @group
                        };
                        module.entity.Points.Add(point);
                    }

                    // An existing point also has its position and rotation refreshed from the
                    // model.
                    point.position = child.transform.localPosition;
                    point.rotation = child.transform.localEulerAngles;
                    found.Add(point);
                }
                else if (childName.StartsWith("pet"))
                {
                    ModulePointEntity point = module.entity.GetPoint(childName);
                    if (point == null)
                    {
                        point = new ModulePointEntity(module.entity)
                        {
                            name = childName,
                            type = ModulePointType.Pet
                        };
                        module.entity.Points.Add(point);
                    }

                    point.position = child.transform.localPosition;
                    point.rotation = child.transform.localEulerAngles;
                    found.Add(point);
                }
            }
            
            
            List<ModulePointEntity> list = module.entity.Points;
            
            // The first child is the model Create placed under its wrapper, so names are matched
            // inside the model.
            Transform root = transform.GetChild(0);
            if (root == null)
            {
                return;
            }

            // A second pass over every point in the entity, including points loaded from data that
            // the scan did not match. Each is found by name under the model; a point with no
            // matching transform logs a warning and keeps its stored position and rotation.
            for (int i = 0, l = list.Count; i < l; i++)
            {
                ModulePointEntity entity = list[i];

                Transform decorPointTransform = null;
                decorPointTransform = root.GetByName(entity.name);
                
                if (decorPointTransform == null)
                {
                    Debug.LogWarningFormat("Can't find decor holder {0} ({1}) trnsform in module {2} ({3})",
                        entity.name, entity.ID, runtimeModule.module.name, runtimeModule.module.entity.ID);
                    continue;
                }
                
                entity.position = decorPointTransform.localPosition;
                entity.rotation = decorPointTransform.localEulerAngles;
            }
            
            // Clean up unused decor holders
            bool cleanup = false;
            if (cleanup)
            {
                for (int i = module.entity.Points.Count - 1; i >= 0; i--)
                {
                    ModulePointEntity entity = module.entity.Points[i];
                    if (!entity.IsDecor)
                    {
                        continue;
                    }
                    
                    if (found.Contains(entity))
                    {
                        continue;
                    }

                    Debug.LogError("Remove unused point " + entity);
                    module.entity.Points.RemoveAt(i);
                }
            }
        }

        public void CreateDecorHoldersFromModel(RuntimeBuildingModule runtimeModule)
        {
        }

        /// <summary>
        /// The set is the text before the first dot, e.g. "chairs.02" gives "chairs", and a path
        /// with no dot gives the whole path. Saving to GameData.Decors lets later GetDecorEntity
        /// lookups find it.
        /// </summary>
        protected DecorEntity CreateDecorEntity(string path)
        {
            var entity = new DecorEntity()
            {
                path = path,
                set = path.Split('.').First()
            };
            GameData.Decors.Save(entity);
            return entity;
        }

        /// <summary>
        /// GetColliders returns a list or null, and InitializeColliders assigns layers and appends
        /// the colliders to the module's list.
        /// </summary>
        public void CreateColliders(RuntimeBuildingModule module)
        {
            List<Collider> modelColliders = GetColliders(module.GameObject);
            InitializeColliders(module, modelColliders);
        }

        protected void InitializeColliders(RuntimeBuildingModule runtimeModule, List<Collider> modelColliders)
        {
            if (modelColliders == null)
            {
                return;
            }

            int viewBlockerLayer = LayerMask.NameToLayer("ViewBlocker");
            int uiLayer = LayerMask.NameToLayer("3D-UI");

            modelColliders.ForEach(item =>
            {
                GameObject colliderGameObject = item.gameObject;
                string itemName = colliderGameObject.name;
                // This check is a case-sensitive prefix match, while GetColliders matches
                // "clickarea" anywhere and ignores case. So "Door_ClickArea" gets a collider there
                // but goes on the ViewBlocker layer here.
                colliderGameObject.layer = (itemName.StartsWith("clickarea") ? uiLayer : viewBlockerLayer);
                runtimeModule.colliders.Add(item);
            });
        }

        protected List<Collider> GetColliders(GameObject parent)
        {
            if (parent == null)
            {
                Debug.Log("ERROR: Building module is null");
                return null;
            }

            // Heights are measured from the y of the topmost ancestor of the given object.
            Vector3 pos = parent.transform.root.transform.position;

            float groundY = pos.y;
            float minClickableY = groundY + MinClickableHeight;
            List<Collider> validCollList = new List<Collider>();

            // Look for clickarea meshes to become box colliders
            Transform[] childTransforms = parent.GetComponentsInChildren<Transform>();
            foreach (Transform child in childTransforms)
            {
                // Case-insensitive substring match, so "Door_ClickArea" also counts.
                bool isClickarea = child.name.IndexOf("clickarea", StringComparison.OrdinalIgnoreCase) >= 0;
                if (isClickarea)
                {
                    MeshFilter meshFilter = child.GetComponent<MeshFilter>();
                    var sharedMesh = meshFilter ? meshFilter.sharedMesh : null;
                    // A clickarea without a mesh contributes whatever Collider components it
                    // already has, unchanged.
                    if (sharedMesh == null)
                    {
                        var n = ListPool<Collider>.Lazy.Get();
                        child.GetComponents(n);
                        if (!n.IsNullOrEmpty())
                        {
                            validCollList.AddRange(n);
                        }

                        ListPool<Collider>.Lazy.Return(ref n);
                        continue;
                    }

                    // The box takes the mesh's local bounds size with a default centre. The
                    // clickarea's renderer and filter then have Destroy called on them, so it is
                    // clickable but not drawn.
                    Vector3 size = sharedMesh.bounds.size;
                    var gameObject = meshFilter.gameObject;
                    var areaCollider = gameObject.AddComponent<BoxCollider>();
                    areaCollider.size = size;
                    validCollList.Add(areaCollider);
                    var meshRenderer = meshFilter.GetComponent<Renderer>();
                    meshRenderer.Destroy();
                    meshFilter.Destroy();
                }
            }
            
            
            // Once any clickarea gave a collider, the renderer fallback is skipped entirely.
            if (validCollList.Count>0)
            {
                return validCollList;
            }

            //There are no clickareas, so use main renderer
            foreach (Transform child in childTransforms)
            {
                bool isClickarea = child.name.IndexOf("clickarea", StringComparison.OrdinalIgnoreCase) >= 0;
                if (!isClickarea)
                {
                    Renderer modelRenderer = child.GetComponent<Renderer>();

                    //No renderer/mesh for this bone
                    if (modelRenderer == null) continue;

                    Bounds bounds = modelRenderer.bounds;

                    //The renderer is not set to render
                    if (!modelRenderer.enabled) continue;
                    
                    // Particle renderers never get colliders.
                    if (modelRenderer is ParticleSystemRenderer || modelRenderer is ParticleRenderer)
                    {
                        continue;
                    }

                    SkinnedMeshRenderer skin = modelRenderer as SkinnedMeshRenderer;
                    if (skin && !skin.updateWhenOffscreen)
                    {
                        // Use cached bounds
                        bounds = BoundsOperations.GetRendererBounds(skin);
                    }

                    Vector3 extents = bounds.extents;
                    //Invalid bounds, destroy the renderer and provide no collider
                    MeshFilter mf = child.GetComponent<MeshFilter>();

                    // A non-skinned renderer with no MeshFilter, or with squared extents under
                    // 0.01, is removed and gets no collider; skinned renderers skip this test.
                    if(skin == null)
                    {
                        if(mf == null || extents.sqrMagnitude < 0.01f)
                        { 
                            modelRenderer.Destroy(false);
                            mf.Destroy(false);
                            continue;
                        }
                    }

                    Vector3 center = bounds.center;
                    // Centre plus half-height is the top of the bounds. With the root at y 0, a
                    // centre of 0.8 and a half-height of 0.5 give 1.3, below 2, so it is skipped;
                    // a centre of 1.8 gives 2.3, which is kept.
                    var bottomY = center.y + extents.y;
                    if (bottomY < minClickableY)
                    {
                        continue;
                    }

                    // Unity sizes a BoxCollider added to an object with a mesh to that mesh's
                    // bounds.
                    validCollList.Add(child.gameObject.AddComponent<BoxCollider>());
                }
            }

            
            
            // Null means nothing qualified, and InitializeColliders then adds nothing.
            return validCollList.Count > 0 ? validCollList : null;
        }
    }
}
