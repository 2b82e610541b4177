/*
 * Hands out at most one file cache and one pack cache per base url, kept in static dictionaries
 * that every factory instance shares. A pack cache is built on the file cache registered for the
 * same url. CacheUri is the only accepted key type, and the url scheme picks the file cache
 * implementation. DeleteAll and Dispose act on every registered cache.
 */
using System;
using System.Collections.Generic;

namespace Brineria.ResourceSystem
{
	public class CacheFactory : IDisposable
	{
		/// <summary>
		/// Static, so all factories share these maps. The stored value is the cache object itself.
		/// </summary>
		protected static readonly Dictionary<AssetUrl, object> FileCacheLocks = new Dictionary<AssetUrl, object>(AssetUrlEquality.Default);
		protected static readonly Dictionary<AssetUrl, object> PackCacheLocks = new Dictionary<AssetUrl, object>(AssetUrlEquality.Default);

		public IBinaryPackCache<TKey> GetPackCache<TKey>(string basePath)
		{
			var baseUrl = GetUrl(basePath);
			return GetPackCache<TKey>(baseUrl);
		}

		public IBinaryPackCache<TKey> GetPackCache<TKey>(AssetUrl baseUrl)
		{
			object lockObject;
			// A url that is already registered returns the stored cache when its key type matches;
			// any other key type throws.
			if (PackCacheLocks.TryGetValue(baseUrl, out lockObject))
			{

				var inCache = lockObject as IBinaryPackCache<TKey>;
				if (inCache != null)
					return inCache;
				throw new Exception("BinaryPackCache by path: " + baseUrl + " is already taken by " + lockObject);
			}
			// Checked before the casts below, since BinaryPacksCache takes only CacheUri keys.
			if (typeof(TKey) != typeof(CacheUri))
				throw new ArgumentException("Unable to create cache with provided key type: " + typeof(TKey));
			var fileCache = GetFileCache<TKey>(baseUrl);
			var packCache = (IBinaryPackCache<TKey>)new BinaryPacksCache((IFileCache<CacheUri>)fileCache);
			PackCacheLocks[baseUrl] = packCache;
			return packCache;
		}

		public IFileCache<TKey> GetFileCache<TKey>(string basePath)
		{
			var baseUrl = GetUrl(basePath);
			return GetFileCache<TKey>(baseUrl);
		}

		//Alright the fun part, get cache for certain cache type by base path
		public IFileCache<TKey> GetFileCache<TKey>(AssetUrl baseUrl)
		{
			object lockObject;
			if (FileCacheLocks.TryGetValue(baseUrl, out lockObject))
			{
				var inCache = lockObject as IFileCache<TKey>;
				if (inCache != null)
					return inCache;
				throw new Exception("FileCache by path: " + baseUrl + " is already taken by " + lockObject);
			}
			if (typeof(TKey) != typeof(CacheUri))
				throw new ArgumentException("Unable to create cache with provided key type: " + typeof(TKey));

			IFileCache<TKey> fileCache;
			// "res" maps to UnityResourceCache and "file" to DirectoryCache; any other scheme
			// throws. The string overloads default a missing scheme to "file".
			switch (baseUrl.scheme)
			{
				case "res":
					fileCache = (IFileCache<TKey>)new UnityResourceCache(baseUrl);
					break;
				case "file":
					fileCache = (IFileCache<TKey>)new DirectoryCache(baseUrl);
					break;
				default:
					throw new ArgumentOutOfRangeException("baseUrl", baseUrl.scheme, "Can't create cache for provided scheme type!");
			}
			FileCacheLocks[baseUrl] = fileCache;
			return fileCache;
		}

		/// <summary>
		/// Pack caches are cleared before file caches, and entries that are not ICache are skipped.
		/// A forced collection follows.
		/// </summary>
		public void DeleteAll()
		{
			var packCacheLocksEnumerator = PackCacheLocks.GetEnumerator();
			while (packCacheLocksEnumerator.MoveNext())
			{
				var cache = packCacheLocksEnumerator.Current.Value as ICache;
				if (cache != null)
					cache.DeleteAll();
			}
			var fileCacheLocksEnumerator = FileCacheLocks.GetEnumerator();
			while (fileCacheLocksEnumerator.MoveNext())
			{
				var cache = fileCacheLocksEnumerator.Current.Value as ICache;
				if (cache != null)
					cache.DeleteAll();
			}
			GC.Collect();
		}

		//Helper
		protected AssetUrl GetUrl(string path)
		{
			var baseUrl = AssetUrl.Parse(path);
			if (baseUrl.scheme == null)
				baseUrl.scheme = "file";
			return baseUrl;
		}

		public void Dispose()
		{
			BRARIMEX.Disposer.DisposeDictValues(FileCacheLocks);
			BRARIMEX.Disposer.DisposeDictValues(PackCacheLocks);
		}

	}
}
