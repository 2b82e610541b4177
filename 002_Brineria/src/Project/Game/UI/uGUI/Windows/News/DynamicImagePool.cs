/*
 * Loads images from URIs at runtime and assigns them to Unity UI images, keeping at most one
 * running download and one cached result per pair of target object and property name. Next checks
 * the cache first, then any running loader, and otherwise starts a LoaderStub. That loader's
 * promise stores the downloaded WWW and applies it through the handler it was given. NextAsset is
 * the entry point for an Image: it uses the shared Default pool, turns the download into a centred
 * sprite and then calls the caller's callback.
 */
using Brineria;
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.News
{
    public static class DynamicImageExtensions
    {
        /// <summary>
        /// Builds a sprite that covers the whole texture, with its pivot in the middle and 100
        /// pixels per unit, and sets it as the target Image's sprite; for example, a 256 by 128
        /// texture gives the rect 0,0,256,128.
        /// </summary>
        public static readonly DynamicImagePool.LoadCompleteHandler ModifyImageOverrideSprite =
            (System.Object target, WWW data) =>
            {
                Texture2D loadedTexture = data.texture;
                Rect rect = new Rect(0, 0, loadedTexture.width, loadedTexture.height);
                Sprite loadedSprite = Sprite.Create(loadedTexture, rect, new Vector2(0.5f, 0.5f), 100f);
                (target as UnityEngine.UI.Image).sprite = loadedSprite;
            };

        /// <summary>
        /// The callback runs only after the sprite is set, whether that happens at once from the
        /// cache or later when the download finishes.
        /// </summary>
        public static void NextAsset(this Image image, string uri, Action callback)
        {
            DynamicImagePool.Default.Next(
                    image,
                    "overrideSprite",
                    uri,
                    (System.Object t, WWW d) =>
                    {
                        ModifyImageOverrideSprite(t, d);
                        callback();
                    }
                );
        }
    }


    public class DynamicImagePool
    {
        public delegate void LoadCompleteHandler(System.Object target, WWW asset);
        /// <summary>
        /// Shared instance used by NextAsset, so every Image loaded that way shares its cache and
        /// loader tables.
        /// </summary>
        public static DynamicImagePool Default = new DynamicImagePool();

        /// <summary>
        /// cache holds finished downloads, loaders holds running ones and cachedUris holds the URI
        /// each cached download came from; all three are keyed by target object and property name.
        /// </summary>
        protected readonly Dictionary<Brineria.ResourceSystem.AutoUnityRefrences.Key, WWW> cache = new Dictionary<AutoUnityRefrences.Key, WWW>();
        protected readonly Dictionary<AutoUnityRefrences.Key, LoaderStub> loaders = new Dictionary<AutoUnityRefrences.Key, LoaderStub>();
        private readonly Dictionary<AutoUnityRefrences.Key, string> cachedUris = new Dictionary<AutoUnityRefrences.Key, string>();

        /// <summary>
        /// Returns true only when a cached download for the same URI was applied at once; false
        /// means a load was started, a load was already running, or the URI was empty.
        /// </summary>
        public bool Next(
                UnityEngine.Object instance,
                string property,
                string uri,
                LoadCompleteHandler modifyImageOverrideSprite
            )
        {
            var key = new AutoUnityRefrences.Key(instance, property);

            if (string.IsNullOrEmpty(uri))
            {
                // An empty or null URI cancels a running load for this key and reports whether one
                // was running; the cache is left as it is.
                return RemoveByKey(key);
            }

            // A cache hit for the same URI is applied at once and returns true; a different URI
            // drops the cached download and loads again.
            if (cache.ContainsKey(key))
            {
                string cachedUri;
                if (cachedUris.TryGetValue(key, out cachedUri) && cachedUri == uri)
                {
                    var asset = cache[key];
                    modifyImageOverrideSprite(instance, asset);
                    return true;
                }
                cache.Remove(key);
                cachedUris.Remove(key);
            }

            LoaderStub stub;
            if (loaders.TryGetValue(key, out stub))
            {
                if (stub.Uri == uri)
                {
                    // A load for the same URI is already running, so no second download starts and
                    // this call's handler is not used.
                    return false;
                }

                // A running load for a different URI is disposed before the new one starts.
                RemoveByKey(key);
            }

            RequireAsset(instance, key, modifyImageOverrideSprite, uri);

            return false;
        }

        private void RequireAsset(
                UnityEngine.Object instance,
                AutoUnityRefrences.Key key,
                LoadCompleteHandler modifyImageOverrideSprite,
                string uri
            )
        {
            var stub = new LoaderStub();
            // Added before the load starts, so a second Next call for the same key finds the
            // running load.
            loaders.Add(key, stub);
            stub
                .Load(uri)
                .Tap(www =>
                {
                    // On success the download is cached together with its URI, so a later Next
                    // with the same URI applies it at once.
                    cache.Add(key, www);
                    cachedUris[key] = uri;
                    modifyImageOverrideSprite(instance, www);
                }).Always(() =>
                {
                    // The loader entry is removed after either success or failure, leaving only
                    // the cache entry behind.
                    RemoveByKey(key);
                });
        }

        private bool RemoveByKey(AutoUnityRefrences.Key key)
        {
            LoaderStub stub;
            if (!loaders.TryGetValue(key, out stub))
            {
                return false;
            }
            loaders.Remove(key);
            stub.Dispose();
            return true;
        }

    }
}
