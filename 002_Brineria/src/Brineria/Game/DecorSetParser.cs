/*
 * Resolves decor sets by name, loading each set object asynchronously at most once at a time. A
 * set already in game data is returned at once. Otherwise a shared per-name request queues
 * callbacks, and only the first caller starts the load. The loaded object is copied, its children
 * become view names cached under "set.child" keys, and the new set is saved into game data so
 * later calls are answered directly.
 */
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using System;

using Promises;

namespace Brineria.Game
{
    public static class DecorSetParser
    {

        /// <summary>
        /// Shared across all callers and keyed by set name; entries are kept after loading.
        /// </summary>
        public static Dictionary<string, AsyncLoadingRequest<BuildingDecorSet, string>> decorRequests = new Dictionary<string, AsyncLoadingRequest<BuildingDecorSet, string>>();
        private static string _decorsPrefix = "decors/";

        public static void GetByName(string name, Action<BuildingDecorSet> callback)
        {
            var set = GameData.BuildingDecorSets.GetByName(name);
            if (set == null)
            {
                AsyncLoadingRequest<BuildingDecorSet, string> mRequest;
                if (!decorRequests.ContainsKey(name))
                {
                    mRequest = new AsyncLoadingRequest<BuildingDecorSet, string>();
                    mRequest.key = name;
                    decorRequests.Add(name, mRequest);
                }
                else
                {
                    mRequest = decorRequests[name];
                }

                // Requests already marked loaded answer at once with their stored resource.
                if (mRequest.loaded)
                {
                    callback(mRequest.resource);
                }
                else
                {
                    mRequest.callbacks += callback;
                    // Only one load per name is started; later callers only add callbacks while it
                    // runs.
                    if (!mRequest.loading)
                    {
                        mRequest.loading = true;
                        ObjectLoader.LoadComplexObject(_decorsPrefix + name, typeof(GameObject), o =>
                        {
                            // Marked loaded even when nothing was found, and callbacks then
                            // receive null.
                            mRequest.loaded = true;
                            mRequest.loading = false;
                            if (o != null)
                            {
                                // The loaded asset is instantiated and named after the set, so
                                // cache keys and the set name use the requested name.
                                o = UnityEngine.Object.Instantiate(o);
                                o.name = name;
                                RuntimeObjectLibrary.Push(o as GameObject);
                            }
                            var data = OnDecorObjectLoaded(o, name);
                            mRequest.callbacks.Execute(data);
                            mRequest.callbacks.TryClear();
                        });
                    }
                }
            }
            else
            {
                callback(set);
            }
        }

        private static BuildingDecorSet OnDecorObjectLoaded(UnityEngine.Object o, string name)
        {
            if (o == null)
            {
                Debug.LogError("Decor set " + name + " in null");
                return null;
            }
            var go = o as GameObject;

            if (go == null)
            {
                Debug.Log("ERROR: Resource that was loaded as decor, could not be casted to GameObject");
                return null;
            }
            // Each child of the set object is one view. A child named "table" in set "kitchen" is
            // cached under "kitchen.table" and listed as "table".
            List<string> decorNames = new List<string>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                var transform = go.transform.GetChild(i);
                bool valid = IsValidDecor(transform);
                string viewName = transform.name;
                var key = StringBuilderPool.Lazy.Get();
                key.Append(o.name);
                key.Append(".");
                key.Append(viewName);
                if (valid)
                {
                    decorNames.Add(viewName);
                    LoadedObjectCache.CacheObject(key.ToString(), transform.gameObject);
                }
                StringBuilderPool.Lazy.Return(key);
            }


            var packData = new BuildingDecorSet
            {
                decorNames = decorNames,
                name = o.name
            };

            // Saving into game data lets the first branch of GetByName answer later requests for
            // this name.
            GameData.BuildingDecorSets.Save(packData);
            if (decorNames.Count == 0)
            {
                Debug.LogError("No decors in pack " + o.name);
            }
            return packData;
        }

        /// <summary>
        /// Returns true for every transform, so every child is accepted as a decor view.
        /// </summary>
        public static bool IsValidDecor(Transform transform)
        {
            return true;
        }
    }
}
