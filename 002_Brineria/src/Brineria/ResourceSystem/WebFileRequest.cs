/*
 * Resource handle that downloads a URL into a file named by a new GUID under the temporary cache's
 * "www" folder, using a pooled WebClientUtility. ExecuteRequest starts the download and reports
 * whether it is already done. Retrieve then reads the utility's error, can move the file into a
 * file cache, and converts the result to the requested type. Free cancels any running download and
 * deletes the temporary file, unless it was moved into the cache.
 */
using System;
using System.IO;
using Object = System.Object;
using String = System.String;
using Action = System.Action;
using Type = System.Type;

namespace Brineria.ResourceSystem
{
	public class WebFileRequest : ResourceHandle
	{
		private const int UNKNOWN_TYPE = 0;
		/// <summary>
		/// GetTypeID returns one of these ids, and GetData switches on that id to choose the
		/// resource object.
		/// </summary>
		private const int FILE_INFO_TYPE = 0;
		private const int BYTE_ARRAY_TYPE = 1;
		private const int TEXT_TYPE = 2;
		private static string _temporaryDirectory;

		public readonly AssetUrl url;
		public readonly ResourceOptions options;
		public readonly IResourceProvider provider;

		protected bool isComplete;
		protected Object resource;
		protected string filePath;
		protected AssetUrl fileUrl;
		protected string temporaryPath;
		protected WebClientUtility utility;

		public WebFileRequest(IResourceProvider provider, ResourceOptions options, AssetUrl url)
		{
			// The shared folder is resolved and created on the first construction and reused by
			// every later instance.
			if (_temporaryDirectory == null)
			{
				_temporaryDirectory = ResourceUtility.TemporaryCachePath + "/www";
				if (!Directory.Exists(_temporaryDirectory))
				{
					Directory.CreateDirectory(_temporaryDirectory);
				}
			}
			this.url = url;
			this.options = options;
			this.provider = provider;
		}

		static WebFileRequest()
		{
			// Registers a factory so that the resource system can build this handle from a
			// provider, options and URL.
			ResourceFactory.SubmitFactory((x,y,z) => new WebFileRequest(x,y,z));
		}

		public string FilePath { get { return filePath; } }

		public AssetUrl FileUrl { get { return fileUrl; } }

		public override AssetUri Uri { get { return options.uri; } }

		public override AssetUrl Url { get { return url; } }

		public override Type ResourceType { get { return options.systemType; } }

		public override IResourceProvider Provider { get { return provider; } }

		public void UpdateOutputInfo()
		{
			// A fresh GUID file name keeps concurrent requests from writing to the same file. Both
			// the temporary path and the working file path start as the same text.
			fileUrl = new AssetUrl(
					"file",
					null,
					_temporaryDirectory,
					Guid.NewGuid().ToString(),
					null,
					null
				);
			temporaryPath = fileUrl.AsText();
			filePath = temporaryPath;
		}

		public override object AsObject()
		{
			return resource;
		}

		public override bool CanRetry(bool async)
		{
			// Retry is allowed only for asynchronous execution.
			return async;
		}

		protected override bool AreDependenciesReady()
		{
			return true;
		}

		protected override float GetProgress()
		{
			if (utility != null)
			{
				return utility.GetProgress();
			}
			return isComplete ? 1.0f : 0;
		}

		protected override ResourceAsyncState ExecuteRequest(bool async)
		{
			// The temporary path is generated only once, so a retry writes to the same file.
			if (temporaryPath == null)
			{
				UpdateOutputInfo();
			}
			var uri = ResourceUtility.CreateWebUri(url);
			utility = WebClientUtility.Get();
			utility.DownloadFile(uri, filePath, async);
			// A blocking download ends before the call returns and yields Done; an async one
			// yields Active.
			if (utility.IsComplete)
			{
				return ResourceAsyncState.Done;
			}
			return ResourceAsyncState.Active;
		}

		protected override ResourceStatus Retrieve()
		{
			isComplete = true;
			error = utility.Error;
			if (error == null)
			{
				if (options.SaveToCache)
				{
					IFileCache<CacheUri> cache = options.cache ?? AssetCacheSystem.AssetsCache;
					CacheUri key = options.GetCacheKey();
					// MoveFile gives back the file's new path through filePath. On success,
					// temporaryPath is cleared so Free will not delete the cached file. On
					// failure, filePath is reset to the temporary file.
					error = cache.MoveFile(key, filePath, true, out filePath).Info;
					if (error == null)
					{
						temporaryPath = null;
						fileUrl = cache.GetUrl(key);
					}
					else
					{
						filePath = temporaryPath;
					}
				}
			}
			// The utility is released here, which for a pooled instance puts it back into the
			// pool.
			utility.TryDispose();
			utility = null;
			if (error == null)
			{
				// GetData can set error itself when reading fails, which is why it runs before the
				// final error check.
				resource = GetData();
			}
			// Records in the request registry whether this URL produced a file.
			AssetCacheSystem.Requests.ModifyExistence(url, error == null);
			if (error != null)
			{
				return ResourceStatus.Error;
			}
			return ResourceStatus.Success;
		}

		protected override void Free()
		{
			if (utility != null)
			{
				// Cancelling before disposing rejects any pending download with ERR_CANCEL rather
				// than ERR_DISPOSE.
				utility.Cancel();
				utility.Dispose();
				utility = null;
			}
			FileUtility.DeleteFile(temporaryPath);
			resource = null;
			filePath = null;
			isComplete = false;
			temporaryPath = null;
		}

		protected virtual int GetTypeID(Type systemType)
		{
			// Unlisted types also map to the file-path id, so only an override returning another
			// id reaches the default branch of GetData.
			if (systemType == typeof(System.IO.File))
			{
				return FILE_INFO_TYPE;
			}
			if (systemType == typeof(byte[]))
			{
				return BYTE_ARRAY_TYPE;
			}
			if (systemType == typeof(String))
			{
				return TEXT_TYPE;
			}
			return FILE_INFO_TYPE;
		}

		protected object GetData()
		{
			try
			{
				switch (GetTypeID(options.systemType))
				{
					case FILE_INFO_TYPE:
						return filePath;
					case BYTE_ARRAY_TYPE:
						return File.ReadAllBytes(filePath);
					case TEXT_TYPE:
						return File.ReadAllText(filePath);
					default:
						error = "Can't retrieve contents from file request by type: " + options.systemType;
						return null;
				}
			}
			catch (Exception te)
			{
				// Read failures, such as a missing file, are stored in error and yield a null
				// resource.
				error = te;
			}
			return null;
		}
	}
}
