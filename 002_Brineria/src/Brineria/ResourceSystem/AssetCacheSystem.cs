namespace Brineria.ResourceSystem
{
	using System;
	using System.IO;
	using Brineria;
	using BRARIMEX;
	using BRARIMEX.Collections;
	using UnityEngine;
	using TStatus = ResourceStatus;
	using AssetState = ResourceSystem.ResourceAsyncState;
	using RequestStatus = ResourceStatus;

	/// <summary>
	/// Responsible for the all internal cache and resource job operation for the entire asset system.
	/// </summary>
	public static class AssetCacheSystem
	{
		#region Cache Persist API
		/// <summary>
		/// Consider separated <see cref="DirectoryCache"/> for assets and "root"
		/// disk cache, this variable is the root of 2 persist cache.
		/// </summary>
		private static IDirectoryCache<CacheUri> _rootCache;
		/// <summary>
		/// Root disk cache in <see cref="ResourceUtility.DefaultCachePath"/>,
		/// response to data <see cref="CacheUri.Target.Root"/>.
		/// </summary>
		public static IDirectoryCache<CacheUri> RootCache
		{
			get
			{
				// Created on first use without locking; if first used from two threads at once,
				// two instances may be built.
				if (_rootCache == null)
				{
					_rootCache = new DirectoryCache(ResourceUtility.DefaultCachePath);
				}
				return _rootCache;
			}
		}
		/// <summary>
		/// A commonly use <see cref="IDirectoryCache{CacheUri}"/> of <see cref="ResourceUtility.DefaultAssetsCachePath"/>,
		/// response to data <see cref="CacheUri.Target.Assets"/>.
		/// </summary>
		private static IDirectoryCache<CacheUri> _assetsCache;
		/// <summary>
		/// A commonly use <see cref="IDirectoryCache{CacheUri}"/> of <see cref="ResourceUtility.DefaultAssetsCachePath"/>,
		/// response to data <see cref="CacheUri.Target.Assets"/>.
		/// </summary>
		public static IDirectoryCache<CacheUri> AssetsCache
		{
			get
			{
				if (_assetsCache == null)
				{
					_assetsCache = new DirectoryCache(ResourceUtility.DefaultAssetsCachePath);
				}
				return _assetsCache;
			}
		}
		#endregion

		#region Release Cache and Access Resource
		/// <summary>
		/// Factory of the cache directories, emptied by <see cref="ClearCache"/>.
		/// </summary>
		public static readonly CacheFactory CacheFactory = new CacheFactory();

		/// <summary>
		/// Storage all response with <see cref="RequestData"/> emitted by <see cref="AssetSystem"/> and
		/// family.
		/// </summary>
		public static readonly RequestCache Requests = new RequestCache();

		/// <summary>
		/// Default hash cache on URI binding instance of <see cref="IResourceHandle"/> in the resource system.
		/// </summary>
		public static readonly HandleCacheByUrl ByURL = new HandleCacheByUrl();

		/// <summary>
		/// A <see cref="AssetUri"/> binding <see cref="IDynamicResource"/> cache.
		/// It may be hold by <see cref="HandleCacheByUrl"/> via <see cref="IProxyResource.GetHandle"/>
		/// separately.
		/// </summary>
		public static readonly DynamicResourceCache Dynamics = new DynamicResourceCache();

		/// <summary>
		/// A common cache not have any behaviour defined.
		/// </summary>
		public static readonly DynamicArray<ICache> Generics = new DynamicArray<ICache>();

		static AssetCacheSystem()
		{
			// The quit handler is attached when the class is first used, so caches built before
			// that are still disposed at quit.
			Runtime.Main.OnQuit += OnApplicationQuit;
		}

		/// <summary>
		/// Retrieves a successful handle with an active reference count ready for use.
		/// </summary>
		/// <param name="key">Specified URI</param>
		/// <returns>
		/// If an entry in the cache does not exist for the specified key or the
		/// asset request has not been loaded successfully, the return value will
		/// be <c>null</c>. Otherwise an active asset handle will be returned.
		/// </returns>
		/// <remarks>Expect from <see cref="ByURL"/>.</remarks>
		public static T GetSuccessful<T>(AssetUri key) where T : class, IResourceHandle
		{
			return ByURL.GetSuccessful<T>(key);
		}

		/// <summary>Retrieves a handle identified by the specified location identifier.</summary>
		/// <param name="key">The location identifier of the resource associated with the handle.</param>
		/// <returns>Returns a resource handle.</returns>
		public static T Get<T>(AssetUrl key) where T : class, IResourceHandle
		{
			IResourceHandle instance;
			// A cached handle of another type gives null, just as a miss does.
			return ByURL.Get(key, out instance) ? instance as T : null;
		}
		#endregion

		#region Create and Cache Resource
		/// <summary>Create a resource handle in <see cref="ByURL"/>.</summary>
		/// <param name="provider">The instance that is providing the resource handle.</param>
		/// <param name="options">The arguments used to construct the resource handle.</param>
		/// <param name="key">The location identifier of the resource associated with the handle.</param>
		public static T Create<T>(IResourceProvider provider, AssetUrl key, ResourceOptions options)
			where T : class, IResourceHandle
		{
			IRequestFactory factory;
			// The first lookup can fail only because T's static constructor, which may register
			// its factory, has not run yet; forcing it and looking again avoids the reflection
			// fallback.
			if (!ResourceFactory.Factories.TryGetValue(typeof(T), out factory))
			{
				// force class constructor "static" or context-switch shoudld init.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
			}
			if (!ResourceFactory.Factories.TryGetValue(typeof(T), out factory))
			{
				// The reflection fallback is registered so the error is logged only once per type.
				factory = ReflectionRequestFactory<T>.Default;
				ResourceFactory.SubmitFactory(factory);
				UnityEngine.Debug.LogError("Better create your own request factory for type: " + typeof(T));
			}
			// Create instance and assign Key
			var handle = factory.Create(provider, options, key);
			// The new handle is stored under its url before return, so a later GetOrCreate returns
			// it.
			ByURL.Save(key, handle);
			return handle as T;
		}
		/// <summary>
		/// Create a resource handle in <see cref="ByURL"/>, or return a cache
		/// if already exist handle.
		/// </summary>
		public static T GetOrCreate<T>(IResourceProvider provider, AssetUrl key, ResourceOptions options)
            where T : class, IResourceHandle
		{
			IResourceHandle cache;
			if (ByURL.Get(key, out cache))
			{
				// A cached handle of another type is returned as null, and no new handle is
				// created.
				return cache as T;
			}
			return Create<T>(provider, key, options);
		}
		#endregion

		#region Bundle Hierarchy Cache
		/// <summary>
		/// Manifest <see cref="IResourceHandle"/>, if applied, will have a <see cref="INestedResource.Parent"/>
		/// and cannot store in cache as "unknow" <see cref="AssetUri"/> because it was comming from several <see cref="AssetBundleModel"/>.
		/// <para>
		/// This method will set all <see cref="IResourceLocationInfo.Url"/> known as <see cref="AssetUri"/>
		/// into <see cref="ByURL"/> cache for each provider in queue, from root to childs.
		/// </para>
		/// </summary>
		public static void SaveHierarchyToCache(IResourceHandle resource, bool overwrite = false)
		{
			// The loop walks from the given handle up through each parent, storing every level
			// under its own url.
			while(resource != null)
			{
				// By default an existing entry is kept; overwrite=true replaces it.
				ByURL.Save(resource.Url, resource, overwrite);
				var nest = resource as INestedResource;
				resource = nest != null ? nest.Parent : null;
			}
		}
		#endregion

		#region Monitor and Update
		/// <summary>Clears the cache.</summary>
		public static void ClearCache()
		{
			try
			{
				// The folders are deleted with their contents; any
				// exception ends the method and is logged, so later steps are skipped.
				CacheFactory.DeleteAll();
				if (Directory.Exists(ResourceUtility.DefaultAssetsCachePath))
				{
					Directory.Delete(ResourceUtility.DefaultAssetsCachePath, true);
				}
				if (Directory.Exists(ResourceUtility.DefaultPacksCachePath))
				{
					Directory.Delete(ResourceUtility.DefaultPacksCachePath, true);
				}
			}
			catch (Exception ex)
			{
				ResourceLog.Exception(ex);
			}
		}

		/// <summary>
		/// Create all call back list do update on main
		/// <para>Cache Factory by <see cref="DirectoryCache"/></para>
		/// <para>Each known or buffer resource may be associate <see cref="IDirectoryCache{R}"/></para>
		/// </summary>
		internal static ProcessUnion CreateProcessUnion()
		{
			// Only the dynamic and url caches get a maintenance step.
			return new ProcessUnion
			{
				processes = new DynamicArray<IStepwiseProcess>
				{
					Dynamics.CreateMaintenanceProcess(),
					ByURL.CreateMaintenanceProcess(),
				}
			};
		}
		#endregion

		#region Application Quit Life-Circle
		/// <summary>
		/// This event happens right before any MonoBehaviours are destroyed.
		/// Following the event, all objects are destroyed and you can't call any functions.
		/// The order in which MonoBehaviours will be destroyed is arbitrary,
		/// unless you explicitly use script execution order settings.
		/// You can prevent objects from being destroyed by calling DontDestroyOnLoad on them.
		/// </summary>
		/// <seealso cref="Runtime.Main" />
		private static void OnApplicationQuit()
		{
			try
			{
				// _assetsCache may still be null if never used; _rootCache is not disposed here.
				BRARIMEX.Disposer.Dispose(_assetsCache);
				BRARIMEX.Disposer.Dispose(CacheFactory); // IDisposable by clear only since all SystemClear
				BRARIMEX.Disposer.Dispose(ByURL);
				BRARIMEX.Disposer.Dispose(Dynamics);
				BRARIMEX.Disposer.Dispose(Requests);
				BRARIMEX.Disposer.DisposeList(Generics);
			}
			catch (Exception ex)
			{
				ResourceLog.Exception(ex);
			}
		}
		#endregion
	}
}
