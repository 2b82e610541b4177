/*
 * Wraps a file cache and keeps one BinaryPack per key. Initialize scans the cache for *.bin files
 * and submits each of them. Packs open lazily from a read stream in InitialziePack, and file
 * lookups scan every pack. The file cache's modifying and delete-all events free the affected
 * packs before their files change, and Deinitialize or Dispose disposes all packs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	public class BinaryPacksCache<TKey> : FileCacheProxy<TKey>, IBinaryPackCache<TKey>
	{
		protected string name;
		protected bool initialized;

		protected readonly BinaryPackCacheManifest<TKey> manifestProxy;
		/// <summary>
		/// Uses the comparer passed to the constructor. Entries stay even when a pack failed to
		/// open, so SubmitPack reports them as existing.
		/// </summary>
		protected readonly Dictionary<TKey, Game.ResourceSystem.BinaryPack> packs;

		public BinaryPacksCache(IFileCache<TKey> fileCache, IEqualityComparer<TKey> comparer)
			: base(fileCache)
		{
			name = GetType().Name;
			manifestProxy = new BinaryPackCacheManifest<TKey>(this);
			packs = new Dictionary<TKey, Game.ResourceSystem.BinaryPack>(comparer);

			// These handlers are detached in Dispose(true).
			fileCache.FileModifying += OnFileModifying;
			fileCache.DeletingAll += OnDeletingAll;
		}

		public Dictionary<TKey, Game.ResourceSystem.BinaryPack> Packs { get { return packs; } }

		public int PackCount
		{
			get { return packs.Count; }
		}

		#region Initialization

		/// <summary>
		/// Runs the scan once. Deinitialize clears the flag so that a later call scans again.
		/// </summary>
		public void Initialize()
		{
			if (initialized)
				return;
			OnInitialize();
			initialized = true;
		}

		/// <summary>
		/// Disposes every pack and empties the map. Exceptions are logged and not rethrown.
		/// </summary>
		public void Deinitialize()
		{
			try
			{
				var e = packs.GetEnumerator();
				while (e.MoveNext())
					e.Current.Value.Dispose();
				packs.Clear();
				initialized = false;
			}
			catch (Exception e)
			{
				ResourceLog.Exception(e);
			}
		}

		#endregion

		#region Getters & Setters

		/// <summary>
		/// MoveFile raises the modifying event, so the old pack is freed before its file is
		/// replaced. The map entry is then removed so that SubmitPack opens a fresh pack from the
		/// moved file.
		/// </summary>
		public Fact MovePack(TKey key, string filePath, bool overwrite, out string cachePath)
		{
			Game.ResourceSystem.BinaryPack pack;
			var fact = fileCache.MoveFile(key, filePath, overwrite, out cachePath);
			if (fact.Faulty)
				return fact;
			packs.Remove(key);
			return SubmitPack(key, out pack);
		}

		public bool HasPack(TKey key)
		{
			return packs.ContainsKey(key);
		}

		/// <summary>
		/// A known key is reopened when needed; an unknown key gets a new pack opened from the file
		/// cache.
		/// </summary>
		public Fact GetPack(TKey key, out Game.ResourceSystem.BinaryPack pack)
		{
			if (packs.TryGetValue(key, out pack))
				return InitialziePack(key, pack);
			return SubmitPack(key, out pack);
		}

		/// <summary>
		/// A linear scan in dictionary order. It opens packs as it goes, skips any that fail, and
		/// returns the first one whose files contain the uri.
		/// </summary>
		public bool GetPackWithFile(AssetUri uri, out TKey key, out Game.ResourceSystem.BinaryPack pack)
		{
			var e = packs.GetEnumerator();
			while (e.MoveNext())
			{
				var kvp = e.Current;
				pack = kvp.Value;
				var fact = InitialziePack(kvp.Key, pack);
				if (!fact)
					continue;
				if (!pack.files.ContainsKey(uri))
					continue;
				key = kvp.Key;
				return true;
			}
			key = default(TKey);
			pack = null;
			return false;
		}

		#endregion

		#region Clean & Delete

		public override void DeleteAll()
		{
			Deinitialize();
			base.DeleteAll();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the checksum error for a broken pack and OK when a stream is already attached.
		/// Otherwise it opens a read stream and initializes from it, checking the checksum again.
		/// Exceptions are logged and returned as the Fact.
		/// </summary>
		protected Fact InitialziePack(TKey key, Game.ResourceSystem.BinaryPack pack)
		{
			try
			{
				if (pack.Broken)
					return ResourceError.ERR_PACK_INVALID_CHECKSUM;
				if (pack.HasStream)
					return Fact.OK;
				Stream stream;
				var fact = fileCache.GetReadStream(key, out stream);
				if (!fact)
					return fact;
				pack.Initialize(stream);
				if (pack.Broken)
					return ResourceError.ERR_PACK_INVALID_CHECKSUM;
				return Fact.OK;
			}
			catch (Exception e)
			{
				ResourceLog.Exception(e);
				return e;
			}
		}

		/// <summary>
		/// An existing key yields the duplicate error with the existing pack in value. A new pack
		/// is stored even when its initialization failed, and the failure is returned.
		/// </summary>
		protected Fact SubmitPack(TKey key, out Game.ResourceSystem.BinaryPack value)
		{
			if (packs.TryGetValue(key, out value))
				return ResourceError.ERR_PACK_ALREADY_EXISTS;
			value = new Game.ResourceSystem.BinaryPack();
			var fact = InitialziePack(key, value);
			packs[key] = value;
			return fact;
		}

		#endregion

		#region Events

		protected virtual void OnInitialize()
		{
			using (var keys = DynamicArray<TKey>.Get())
			{
				using (var files = DynamicArray<string>.Get())
				{
					// keys and files are filled in parallel, so index i of each refers to the same
					// file.
					fileCache.GetPaths(keys, files, "*.bin");
					for (int i = 0, len = files.size; i < len; i++)
					{
						var file = files.array[i];
						var key = keys.array[i];
						try
						{
							Game.ResourceSystem.BinaryPack pack;
							var fact = SubmitPack(key, out pack);
							if (fact.Faulty)
								HandleError(key, file, fact);
						}
						catch (Exception e)
						{
							ResourceLog.Exception(e);
						}
					}
				}
			}
		}

		private static void HandleError(TKey key, string path, Fact fact)
		{
			// Only a checksum failure deletes the file; other errors leave it on disk.
			if (fact.Is(ResourceError.ERR_PACK_INVALID_CHECKSUM))
				FileUtility.DeleteFile(path);
		}

		#endregion

		#region Destruction

		/// <summary>
		/// Packs are released for both values of disposing; the event handlers are detached only
		/// when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Deinitialize();
			if (disposing)
			{
				fileCache.FileModifying -= OnFileModifying;
				fileCache.DeletingAll -= OnDeletingAll;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Frees the pack before its file is written or deleted. The entry stays in packs.
		/// </summary>
		private void OnFileModifying(TKey key, string path)
		{
			Game.ResourceSystem.BinaryPack pack;
			if (packs.TryGetValue(key, out pack))
				pack.Free();
		}

		/// <summary>
		/// Frees every pack and empties the map before the file cache deletes its contents.
		/// </summary>
		private void OnDeletingAll()
		{
			var e = packs.GetEnumerator();
			while (e.MoveNext())
			{
				var pack = e.Current.Value;
				if (pack != null)
					pack.Free();
			}
			packs.Clear();
		}

		#endregion
	}

	public class BinaryPacksCache : BinaryPacksCache<CacheUri>
	{
		public BinaryPacksCache(IFileCache<CacheUri> fileCache)
			: base(fileCache, CacheUriEquality.Default)
		{
		}
	}
}
