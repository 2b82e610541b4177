namespace Brineria.ResourceSystem
{
	using System;
	using System.IO;
	using Brineria;
	using UnityEngine;
	using BRARIMEX;
	using BRARIMEX.IO;
	using BRARIMEX.Collections;

	/// <summary>Platform-independent central service.</summary>
	/// <remarks>
	/// Handles service of URI with platform-supported schemes such as "File", "Http", "Https",
	/// etc and schemes(such as "ftp") added by user by <see cref="DefaultProcessWorker.SubmitProcess(IStepwiseProcess, int)"/>.
	/// </remarks>
	public static class AssetSystem
	{
		/// <summary>
		/// Worker, JobService and the caches must exist before the static constructor submits
		/// processes.
		/// </summary>
		public static readonly ProcessWorker Worker = new DefaultProcessWorker();

		public static readonly ResourceJobService JobService = new ResourceJobService();

		private static IResourceProviderSequence _packProviders;
		private static IResourceProviderSequence _resourceProviders;

		private static readonly ResourceProviderSequence defaultResourceProviders;

		/// <summary>
		/// The default providers that are used to download/load bundle files.
		/// <para>Manage the whole life circle of/by <see cref="AssetSystem"/>, they will be called on <see cref="JobService"/>
		/// static main process.</para>
		/// </summary>
		public static IResourceProviderSequence PackProviders
		{
			get { return _packProviders; }
			set { _packProviders = value; }
		}

		/// <summary>
		/// The default providers that are used to ordinary assets loader.
		/// <para>Manage the whole life circle of/by <see cref="AssetSystem"/>, they will be called on <see cref="JobService"/>
		/// static main process.</para>
		/// </summary>
		public static IResourceProviderSequence ResourceProviders
		{
			// When no providers are assigned, the default sequence holding UnityResourceProvider
			// is used.
			get { return _resourceProviders ?? defaultResourceProviders; }
			set { _resourceProviders = value; }
		}

		static AssetSystem()
		{
			// order by dependency
			// AssetSystem dependency: protocol, abstract cache
			// ProtocolSystem dependency: thread, windows
			// AbstractCache dependency: AssetSystem -> retry -> JobService
			//                           retry -> protocol, cache
			//                           cache -> AssetSystem, Moana Network
			// <AssetSequenceManager dependency: AssetSystem> has adapter
			Worker.SubmitProcess(AssetCacheSystem.CreateProcessUnion(), 2000);
			Worker.SubmitProcess(JobService.CreateProcessUnion(), 1000);
			// AssetPackCache dependency: AssetSystem> has adapter

			// Sequence
			defaultResourceProviders = new ResourceProviderSequence();

			// init full pipeline, AFTER Unity init 1st scene done
			// Device-independent uri scheme protocol for Unity, why not move out?
			defaultResourceProviders.queue.Add(UnityResourceProvider.Default);

			// http://answers.unity3d.com/questions/114167/application-singletons-garbage-collection.html
			// After the 1st scene load done, all singleton item not marked as DontDestroyOnLoad will be
			// Unload by SceneControlMonoBehaviour.ApplicationQuit !!!
			Runtime.Main.OnQuit += () => JobService.Free();
		}

		/// <summary>
		/// If resource is not success to fetch. When a asset job done
		/// the return value should also be an <see cref="IResourceHandle"/> and try to match
		/// resource job it holding. When fail to load, a new request will be do.
		/// </summary>
		/// <remarks>
		/// The retry will load by <b>current</b> <see cref="ResourceProviders" />,
		/// in default is <see cref="UnityResourceProvider.Default"/>, or you may assign it
		/// as a hole to an prior/override provider chain, if you have.
		/// </remarks>
		public static IResourceHandle Retry(this IResourceHandle instance, JobRetryType retryType)
		{
			if (instance == null)
			{
				return null;
			}
			// Success and Dispose handles are returned without a new job.
			switch (instance.Status)
			{
				case ResourceStatus.Success:
				case ResourceStatus.Dispose:
					return instance;
				default:
					var handleAsync = instance.AsyncState;
					// A handle that is still loading is not retried, so no second load is started.
					if (handleAsync == ResourceAsyncState.Active)
					{
						// if application call resource next tick
						// may be case "null"
						return instance;
					}
					// One queued job per handle; without this check a repeated Retry queues the
					// same handle twice.
					if(JobService.Exist(instance))
					{
						// the same job scheduled already....
						return instance;
					}
					JobService.Retry(instance, retryType);
					return instance;
			}
		}

		/// <summary>
		/// If resource is not success now, create and submit to <see cref="JobService"/> as a retry operation.
		/// </summary>
		public static IDynamicResource RetryDynamic(ResourceOptions options, JobRetryType retryType = default(JobRetryType))
		{
            return RetryDynamic(options, ResourceProviders, retryType);
        }

        /// <summary>
        /// If resource is not success now, create and submit to <see cref="JobService"/> as a retry operation.
        /// </summary>
        public static IDynamicResource RetryDynamic(ResourceOptions options, IResourceProviderSequence providers, JobRetryType retryType)
        {
			var GET = AssetCacheSystem.Dynamics.Require(options.uri, options.systemType);
            RetryDynamic(GET, options, providers, retryType);
			return GET;
        }

        /// <summary>
        /// If resource is not success now, create and submit to <see cref="JobService"/> as a retry operation,
        /// by <see cref="ResourceProviders"/> global callback.
        /// </summary>
        public static void RetryDynamic(this IDynamicResource receiver, ResourceOptions options, JobRetryType retryType)
        {
            RetryDynamic(receiver, options, ResourceProviders, retryType);
        }

        /// <summary>
        /// If resource is not success now, create and submit to <see cref="JobService"/> as a retry operation.
        /// </summary>
        public static void RetryDynamic(this IDynamicResource receiver, ResourceOptions options, IResourceProviderSequence providers, JobRetryType retryType)
        {
			// The receiver must be an IProxyResource or the cast throws; a null handle counts as
			// not loaded.
			var instance = ((IProxyResource)receiver).GetHandle();
			if(instance != null && instance.Status == ResourceStatus.Success)
			{
				return;
			}
			var scheduled = JobService.RetryDynamic(options, receiver, providers, retryType);
        }

		/// <summary>
		/// Releases the ownership of the manually managed AssetBundle <see cref="IResourceHandle" />.
		/// </summary>
		[Obsolete("AssetCacheSystem automatically release unused resources.")]
		public static void ScheduleReleaseUnused(this IResourceHandle handle)
		{
			if (handle == null)
			{
				return;
			}
			// A handle still referenced is never released here.
			if (handle.Refs > 0)
			{
				return;
			}
			JobService.ScheduleRelease(handle);
		}

		/// <summary>
		/// 部分机型用 PlayerPromote 存储时, LocalCache文件可能会丢失最后几个文件的内容为 0.
		/// 因此这里额外读取 PlayerPromote 的值.
		/// 当这个值为 1, 删除 LocalCache 的文件。
		/// </summary>
		public static void CheckClearCacheSetting()
		{
			// The flag is cleared before deleting, so a crash during the delete does not repeat
			// the deletion on every launch.
			var val = PlayerPrefs.GetInt("SettingsNextLaunchClearCache", 0);

			if (val != 1)
			{
				return;
			}

			PlayerPrefs.SetInt("SettingsNextLaunchClearCache", 0);
			AssetCacheSystem.RootCache.DeleteAll();
		}

		/// <summary>
		/// 因为 AssetSystem 是最先初始化的, 理论上说这里做统计不会漏掉任何数据.
		/// </summary>
		public static void UpdateAssetStatistic()
		{
			// These values are written without PlayerPrefs.Save, so they reach disk only on a
			// later save or a normal quit.
			PlayerPrefs.SetString("SettingsCacheManifestURL", AssetCacheSystem.RootCache.BaseUrl.AsText());
			PlayerPrefs.SetString("SettingsCacheSize", AssetCacheSystem.RootCache.TotalCacheSize().ToString());
			PlayerPrefs.SetString("SettingsCacheFilesNumber", AssetCacheSystem.RootCache.Count.ToString());

			PlayerPrefs.SetString("SettingsCacheUnsingLoadFromCache", "unknown");
			PlayerPrefs.SetString("SettingsCacheUnsingLoadFromNetwork", "unknown");
			PlayerPrefs.SetString("SettingsCacheUnsingNumberOfUpdatedFiles", "unknown");
			PlayerPrefs.SetString("SettingsCacheUnsingNumberOfNewFiles", "unknown");
			PlayerPrefs.SetString("SettingsCacheUnsingNumberOfUpdatedFiles", "unknown");
		}
	} // class
} // namespace
