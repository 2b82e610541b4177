/*
 * Static entry point that loads game assets through one shared cache and binds sprites to UI and
 * renderer components. The static constructor registers the cache with the asset cache system and
 * submits its maintenance process. Load hands out Unity objects and subscribes a dummy reference
 * to each asset once per instance ID, recording its uri so UnloadAsset can unsubscribe it later.
 * The Require methods get or create the cached asset and start its primary load.
 */
using UnityEngine;
using Brineria.Game;
using Brineria.ResourceSystem;
using System;
using UnityEngine.UI;
using BRARIMEX;
using System.Collections.Generic;

namespace Brineria.ResourceSystem
{
	public static class GameResources
	{
		/// <summary>
		/// Dummy holder subscribed to each asset returned by Load, keeping it referenced until
		/// UnloadAsset.
		/// </summary>
		private static readonly IReference unityResourceRef;

		/// <summary>
		/// Maps the Unity instance ID of each object handed out by Load to its asset uri.
		/// </summary>
		private static readonly Dictionary<int, AssetUri> resources;

		public static readonly GameAssetCache AssetsCache;

		static GameResources()
		{
			unityResourceRef = Reference.CreateDummy("Resource");
			resources = new Dictionary<int, AssetUri>(Int32Comparer.Default);
			AssetsCache = new GameAssetCache
			{
				Name = "Game Assets"
			};
			AssetCacheSystem.Generics.Add(AssetsCache);
			AssetSystem.Worker.SubmitProcess(AssetsCache.CreateMaintenanceProcess(), 3000);
		}

		public static bool NextSprite(this Image image, AssetUri uri)
		{
			return AutoUnityRefrences.Default.Next(image, "sprite", uri, typeof(Sprite), modifyImageSprite);
		}

		public static bool NextOverrideSprite(this Image image, AssetUri uri)
		{
			return AutoUnityRefrences.Default.Next(image, "overrideSprite", uri, typeof(Sprite), modifyImageOverrideSprite);
		}

		public static IFuture NextOverrideSpritePromise(this Image image, AssetUri uri)
		{
			return AutoUnityRefrences.Default.NextPromise(image, "overrideSprite", uri, typeof(Sprite), modifyImageOverrideSprite);
		}

		public static bool NextSprite(this SpriteRenderer spriteRenderer, AssetUri uri)
		{
			return AutoUnityRefrences.Default.Next(spriteRenderer, "sprite", uri, typeof(Sprite), modifySpriteRendererSprire);
		}

		/// <summary>
		/// An object already tracked is returned without a second subscription, so one UnloadAsset
		/// releases it. A failed cast or a missing object returns null and subscribes nothing.
		/// </summary>
		public static T Load<T>(string path) where T : UnityEngine.Object
		{
			AssetUri uri = AssetUri.Parse(path);
			GameAsset gameAsset = RequireByUri(uri, typeof(T), JobRetryType.Instantly);
			T val = gameAsset.AsObject() as T;
			if (val == null)
			{
				return null;
			}
			int instanceID = val.GetInstanceID();
			if (resources.ContainsKey(instanceID))
			{
				return val;
			}
			gameAsset.Subscribe(unityResourceRef);
			resources[instanceID] = uri;
			return val;
		}

		public static UnityEngine.Object Load(string path, Type type = null)
		{
			AssetUri uri = AssetUri.Parse(path);
			GameAsset gameAsset = RequireByUri(uri, type, JobRetryType.Instantly);
			UnityEngine.Object unityObject = gameAsset.AsUnityObject();
			if (unityObject == null)
			{
				return null;
			}
			int instanceID = unityObject.GetInstanceID();
			if (resources.ContainsKey(instanceID))
			{
				return unityObject;
			}
			gameAsset.Subscribe(unityResourceRef);
			resources[instanceID] = uri;
			return unityObject;
		}

		/// <summary>
		/// Goes straight to Unity Resources and bypasses the cache; these objects are not tracked,
		/// so UnloadAsset ignores them.
		/// </summary>
		public static UnityEngine.Object[] LoadAll(string path, Type type = null)
		{
			if (type != null)
			{
				return Resources.LoadAll(path, type);
			}
			return Resources.LoadAll(path);
		}

		/// <summary>
		/// Null or untracked objects are ignored. Get is used rather than Require, so unloading
		/// never creates a cache entry.
		/// </summary>
		public static void UnloadAsset(UnityEngine.Object instance)
		{
			if (!(instance == null))
			{
				AssetUri value;
				int instanceID = instance.GetInstanceID();
				if (!resources.TryGetValue(instanceID, out value))
				{
					return;
				}
				resources.Remove(instanceID);
				GameAsset gameAsset = AssetsCache.Get(value);
				if (gameAsset != null)
				{
					gameAsset.Unsubscribe(unityResourceRef);
				}
			}
		}

		public static void UnloadUnusedAssets()
		{
			Resources.UnloadUnusedAssets();
		}

		public static bool Exists(string path, Type systemType = null)
		{
			AssetUri uri = AssetUri.Parse(path);
			ResourceOptions options = new ResourceOptions(uri, systemType);
			return AssetSystem.ResourceProviders.Exists(options);
		}

		public static bool Exists(AssetUri uri, Type systemType = null)
		{
			ResourceOptions options = new ResourceOptions(uri, systemType);
			return AssetSystem.ResourceProviders.Exists(options);
		}

		public static GameAsset RequireByPath(string path)
		{
			AssetUri uri = AssetUri.Parse(path);
			ResourceOptions options = new ResourceOptions(uri);
			return RequireAsset(options);
		}

		public static GameAsset RequireByPath(string path, Type systemType)
		{
			AssetUri uri = AssetUri.Parse(path);
			ResourceOptions options = new ResourceOptions(uri, systemType);
			return RequireAsset(options);
		}

		public static GameAsset RequireByUri(AssetUri uri)
		{
			ResourceOptions options = new ResourceOptions(uri);
			return RequireAsset(options);
		}

		public static GameAsset RequireByUri(AssetUri uri, Type systemType)
		{
			ResourceOptions options = new ResourceOptions(uri, systemType);
			return RequireAsset(options);
		}

		public static GameAsset RequireByUri(AssetUri uri, Type systemType, JobRetryType retryType)
		{
			ResourceOptions options = new ResourceOptions(uri, systemType);
			GameAsset gameAsset = RequireAsset(options);
			gameAsset.retryType = retryType;
			gameAsset.RunPrimary(options, null);
			return gameAsset;
		}

		/// <summary>
		/// Gets or creates the cached asset for the uri and starts its primary load with these
		/// options.
		/// </summary>
		public static GameAsset RequireAsset(ResourceOptions options)
		{
			GameAsset gameAsset = AssetsCache.Require(options.uri);
			gameAsset.RunPrimary(options, null);
			return gameAsset;
		}

		public static GameAsset RequireAsset(ResourceOptions options, JobRetryType retryType)
		{
			GameAsset gameAsset = AssetsCache.Require(options.uri);
			gameAsset.retryType = retryType;
			gameAsset.RunPrimary(options, null);
			return gameAsset;
		}

		/// <summary>
		/// Returns false and changes nothing when the active asset already has this uri. A uri
		/// without a filename clears the reference. A default retryType makes GameAsset.RetryType
		/// fall back to Main.LoadingType.
		/// </summary>
		public static bool NextAsset(this Reference reference, AssetUri uri, Type systemType, JobRetryType retryType = default(JobRetryType))
		{
			IResourceInfo active = reference.Active;
			if (active != null)
			{
				if (active.Uri.Equals(uri))
				{
					return false;
				}
			}
			if (!uri.HasFilename())
			{
				return reference.SetActive(null);
			}
			return reference.SetActive(RequireByUri(uri, systemType, retryType));
		}

		public static bool NextAsset(this Reference reference, ResourceOptions options)
		{
			IResourceInfo active = reference.Active;
			if (active != null)
			{
				if (active.Uri.Equals(options.uri))
				{
					return false;
				}
			}
			if (!options.uri.HasFilename())
			{
				return reference.SetActive(null);
			}
			return reference.SetActive(RequireAsset(options));
		}

		public static bool NextSprite(this Reference reference, AssetUri uri)
		{
			return reference.NextAsset(uri, typeof(Sprite));
		}

		/// <summary>
		/// A null icon becomes the default uri, as in ClearSprite.
		/// </summary>
		public static bool NextSprite(this Image image, Brineria.Game.IHaveIcon icon)
		{
			AssetUri uri = icon != null ? icon.GetIconPath() : default(AssetUri);
			return image.NextSprite(uri);
		}

		public static bool NextOverrideSprite(this Image image, Brineria.Game.IHaveIcon icon)
		{
			AssetUri uri = icon != null ? icon.GetIconPath() : default(AssetUri);
			return image.NextOverrideSprite(uri);
		}

		/// <summary>
		/// Only the override sprite is given the default uri, and the base sprite is left as it is;
		/// a null image is ignored.
		/// </summary>
		public static void ClearSprite(this Image image)
		{
			if (!(image == null))
			{
				image.NextOverrideSprite(default(AssetUri));
			}
		}

		public static bool NextSprite(this Reference reference, Brineria.Game.IHaveIcon icon)
		{
			AssetUri uri = icon != null ? icon.GetIconPath() : default(AssetUri);
			return reference.NextAsset(uri, typeof(Sprite));
		}

		/// <summary>
		/// Setters that AutoUnityRefrences applies to the target; each one casts with as, so the
		/// target must be the matching component type.
		/// </summary>
		private static readonly Action<UnityEngine.Object, IResourceInfo> modifyImageSprite = delegate(UnityEngine.Object o, IResourceInfo x)
		{
			(o as Image).sprite = x.AsSprite();
		};

		private static readonly Action<UnityEngine.Object, IResourceInfo> modifyImageOverrideSprite = delegate(UnityEngine.Object o, IResourceInfo x)
		{
			(o as Image).overrideSprite = x.AsSprite();
		};

		private static readonly Action<UnityEngine.Object, IResourceInfo> modifySpriteRendererSprire = delegate(UnityEngine.Object o, IResourceInfo x)
		{
			(o as SpriteRenderer).sprite = x.AsSprite();
		};

		/// <summary>
		/// Requests the entity's resource by the name from GetResourceName(true), with no system
		/// type.
		/// </summary>
		public static GameAsset RequireConstruction(Brineria.Game.BuildingEntity entity)
		{
			string resourceName = entity.GetResourceName(true);
			AssetUri uri = AssetUri.Parse(resourceName);
			ResourceOptions options = new ResourceOptions(uri);
			return RequireAsset(options);
		}
	}
}
