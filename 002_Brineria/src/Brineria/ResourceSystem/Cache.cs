using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.ResourceSystem
{
	/// <summary>Defines cache behaviour.</summary>
	public interface ICache
	{
		/// <summary>Whether the cache is writable.</summary>
		bool CanWrite { get; }

		/// <summary>Name of the cache.</summary>
		string Name { get; }

		/// <summary>Number of entries in the cache. (same as count in Map)</summary>
		/// <value>A non-negative integer or -1 if not available.</value>
		int Count { get; }

		/// <summary>Clean the cache (remove null entries, etc).</summary>
		void Clean();

		void DeleteAll();
	}

	/// <summary>Defines common behaviour of a cache handling a particular
	/// type of keys.</summary>
	/// <remarks>It is recommended to implement IDisposable. If there is some
	/// unmanaged resources inside the cache, then it must implement IDisposable.</remarks>
	public interface ICache<TKey> : ICache
	{
		/// <summary>Find out whether a key exist in the cache.</summary>
		/// <remarks>The cache contains a key-value pair.</remarks>
		/// <returns>True if key exist, false otherwise.</returns>
		bool Exist(TKey key);

		/// <summary>Delete a key value pair from the cache.</summary>
		/// <returns>True if the key value pair if found and deleted, false otherwise.</returns>
		bool Delete(TKey key);

		/// <summary>Delete everything in the cache.</summary>
		void DeleteAll();
	}

	/// <summary>Defines a interface to access cache content.</summary>
	public interface ICacheRead<TKey, TValue> where TValue : class
	{
		/// <summary>Get the value for the key. Returns null if nonexist or not cached.</summary>
		TValue Get(TKey key);

		/// <summary>Get the value and return result. Value is null if error.</summary>
		Fact Get(TKey key, out TValue value);
	}

	/// <summary>Defines a interface to write cache.</summary>
	public interface ICacheWrite<TKey, TValue> where TValue : class
	{
		/// <summary>Save a value for the key to cache; overwrite existing content.</summary>
		/// <remarks>Setting an existing key to null will erase the existing entry.</remarks>
		/// <returns>True is saved, false otherwise (or deleted with null).</returns>
		bool Save(TKey key, TValue value);

		/// <summary>Save a value for the key to cache.</summary>
		/// <returns>Result file path if file is successfully saved, possibly different
		/// to the input file path.</returns>
		Fact Save(TKey key, TValue value, bool overwrite);
	}

	/// <summary>Interface designed to worked with IFileEventCache.</summary>
	public delegate void FileCacheEvent<TKey>(TKey key, string path);

	/// <summary>Defines cache behaviour that provide read/write-access to files.</summary>
	public interface IFileCache<TKey> : ICache<TKey>
	{
		/// <summary>Being notified before file are modified.</summary>
		/// <remarks>
		/// <para>Trigger when a file is about to be modified in the cache (new, replace, or deleted).</para>
		/// <para>Not all triggered. (e.g. deleting nonexistent key, delete-all if cache is empty).</para>
		/// </remarks>
		event FileCacheEvent<TKey> FileModifying;

		/// <summary>Being notified after file are modified.</summary>
		event FileCacheEvent<TKey> FileModified;

		/// <summary>Beging notified when DeleteAll start.</summary>
		event Action DeletingAll;

		/// <summary>Base url of this cache.</summary>
		/// <remarks>It is used to map each cache file to a url on the internet.</remarks>
		AssetUrl BaseUrl { get; }

		/// <summary>Get url of a key. (By combining BaseURL and CacheURL)</summary>
		AssetUrl GetUrl(TKey key);

		/// <summary>Get all file paths in the cache. Return count of the amount of result.</summary>
		/// <param name="pattern">By default collect all; supports "*" patterns now, use ";" to split multiple patterns.</param>
		int GetPaths(IList<TKey> keys, IList<string> paths, string pattern = "*");

		/// <summary>Get the path to the file stored in cache with the key.</summary>
		string GetPath(TKey key);

		/// <summary>Get the content of the file for key. (Save to value)</summary>
		Fact GetFile(TKey key, out string value);

		/// <summary>Get the stream from a cache entry for reading.</summary>
		Fact GetReadStream(TKey key, out Stream value);

		/// <summary>Move filePath into cache without loading it.</summary>
		/// <remarks>For that reason we can trust the actually hash generation does not happend twice.</remarks>
		Fact MoveFile(TKey key, string filePath, bool overwrite, out string cachePath);

		/// <summary>Save or delete a file (if null is provided).</summary>
		Fact SaveFile(TKey key, string value, bool overwrite);

		/// <summary>Save or delete a file (if null is provided).</summary>
		Fact SaveFile(TKey key, byte[] value, bool overwrite);
	}

	/// <summary>Wrapping file cache and also providing a place to attach events.</summary>
	public class FileCacheEvents<TKey> : TinyDisposableObject
	{
		protected readonly DynamicArray<Action> deleteingAllEvents;
		protected readonly DynamicArray<FileCacheEvent<TKey>> fileModifyingEvents;
		protected readonly DynamicArray<FileCacheEvent<TKey>> fileModifiedEvents;

		/// <summary>
		/// Subclasses raise the events through NotifyEvents with these lists; add and remove only
		/// change the lists.
		/// </summary>
		protected FileCacheEvents()
		{
			deleteingAllEvents = new DynamicArray<Action>();
			fileModifiedEvents = new DynamicArray<FileCacheEvent<TKey>>();
			fileModifyingEvents = new DynamicArray<FileCacheEvent<TKey>>();
		}

		public event FileCacheEvent<TKey> FileModifying
		{
			add { fileModifyingEvents.Add(value); }
			remove { fileModifyingEvents.Remove(value); }
		}

		public event FileCacheEvent<TKey> FileModified
		{
			add { fileModifiedEvents.Add(value); }
			remove { fileModifiedEvents.Remove(value); }
		}

		public event Action DeletingAll
		{
			add { deleteingAllEvents.Add(value); }
			remove { deleteingAllEvents.Remove(value); }
		}

		/// <summary>
		/// Copies the handlers into a pooled buffer before calling them, so a handler that adds or
		/// removes handlers does not disturb this loop.
		/// </summary>
		protected static void NotifyEvents(IList<Action> events)
		{
			int count = events?.Count ?? 0;

			if (count < 1)
				return;

			using (var temp = DynamicArray<Action>.Get())
			{
				temp.AddRange(events);

				for (int i = 0; i < temp.size; i++)
				{
					// Each handler runs in its own try block; one throwing handler is logged and
					// the rest still run.
					try
					{
						temp.array[i]();
					}
					catch (Exception e)
					{
						ResourceLog.Exception(e);
					}
				}
			}
		}

		protected static void NotifyEvents<T>(IList<Action<T>> events, T value)
		{
			int count = events?.Count ?? 0;

			if (count < 1)
				return;

			using (var temp = DynamicArray<Action<T>>.Get())
			{
				temp.AddRange(events);

				for (int i = 0; i < temp.size; i++)
				{
					try
					{
						temp.array[i](value);
					}
					catch (Exception e)
					{
						ResourceLog.Exception(e);
					}
				}
			}
		}

		protected static void NotifyEvents(IList<FileCacheEvent<TKey>> events, TKey key, string path)
		{
			int count = events?.Count ?? 0;

			if (count < 1)
				return;

			using (var temp = DynamicArray<FileCacheEvent<TKey>>.Get())
			{
				temp.AddRange(events);

				for (int i = 0; i < temp.size; i++)
				{
					try
					{
						temp.array[i](key, path);
					}
					catch (Exception e)
					{
						ResourceLog.Exception(e);
					}
				}
			}
		}
	}

	/// <summary>Implementation that let everything to be pass-through.</summary>
	public class FileCacheProxy<TKey> : TinyDisposableObject, IFileCache<TKey>
	{
		/// <summary>
		/// Every member forwards to this cache, so event handlers are attached to the wrapped cache
		/// itself. Only Clean and DeleteAll are virtual for subclasses to extend.
		/// </summary>
		protected IFileCache<TKey> fileCache;

		public FileCacheProxy(IFileCache<TKey> fileCache)
		{
			this.fileCache = fileCache;
		}

		#region IFileCache

		public event FileCacheEvent<TKey> FileModifying
		{
			add { fileCache.FileModifying += value; }
			remove { fileCache.FileModifying -= value; }
		}

		public event FileCacheEvent<TKey> FileModified
		{
			add { fileCache.FileModified += value; }
			remove { fileCache.FileModified -= value; }
		}

		public event Action DeletingAll
		{
			add { fileCache.DeletingAll += value; }
			remove { fileCache.DeletingAll -= value; }
		}

		public bool CanWrite { get { return fileCache.CanWrite; } }
		public string Name { get { return fileCache.Name; } }

		public int Count { get { return fileCache.Count; } }
		public bool Exist(TKey key) { return fileCache.Exist(key); }
		public bool Delete(TKey key) { return fileCache.Delete(key); }

		public AssetUrl BaseUrl { get { return fileCache.BaseUrl; } }
		public AssetUrl GetUrl(TKey key) { return fileCache.GetUrl(key); }
		public string GetPath(TKey key) { return fileCache.GetPath(key); }
		public Fact GetFile(TKey key, out string value) { return fileCache.GetFile(key, out value); }
		public Fact GetReadStream(TKey key, out Stream value) { return fileCache.GetReadStream(key, out value); }
		public Fact MoveFile(TKey key, string filePath, bool overwrite, out string cachePath) { return fileCache.MoveFile(key, filePath, overwrite, out cachePath); }
		public Fact SaveFile(TKey key, string value, bool overwrite) { return fileCache.SaveFile(key, value, overwrite); }
		public Fact SaveFile(TKey key, byte[] value, bool overwrite) { return fileCache.SaveFile(key, value, overwrite); }

		public int GetPaths(IList<TKey> keys, IList<string> paths, string pattern = "*") { return fileCache.GetPaths(keys, paths, pattern); }
		public virtual void Clean() { fileCache.Clean(); }
		public virtual void DeleteAll() { fileCache.DeleteAll(); }

		#endregion
	}

	/// <summary>MemoryCache that implements IEnumerable. Use ForEach for faster access.</summary>
	/// <remarks>Do not derive from ICacheRead and ICacheWrite; use generic class for that.</remarks>
	public class MemoryCache<TKey> : TinyDisposableObject, IEnumerable, ICache<TKey>
	{
		public struct Entry
		{
			public readonly TKey key;
			public readonly object value;

			public Entry(TKey key, object value)
			{
				this.value = value;
				this.key = key;
			}
		}

		/// <summary>
		/// Walks the slots in storage order, holes included, so Current is null for a slot freed by
		/// Delete or maintenance that Clean has not compacted yet.
		/// </summary>
		public struct Enumerator : IEnumerator
		{
			private int _index;
			private readonly MemoryCache<TKey> _cache;

			public Enumerator(MemoryCache<TKey> cache)
			{
				_index = -1;
				_cache = cache;
			}

			public object Current { get { return _cache.objects.array[_index].value; } }

			public bool MoveNext()
			{
				if (_index + 1 >= _cache.objects.size)
					return false;

				_index += 1;
				return true;
			}

			public void Reset()
			{
				_index = -1;
			}
		}

		protected readonly DynamicArray<Entry> objects = new DynamicArray<Entry>();
		/// <summary>
		/// Maps each key to its slot in objects. Clean rewrites these indexes when it moves
		/// entries, so they stay valid only through Clean.
		/// </summary>
		protected readonly Dictionary<TKey, int> indexByKey;

		public MemoryCache(IEqualityComparer<TKey> keyEquality)
		{
			this.indexByKey = new Dictionary<TKey, int>(keyEquality);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		#region ICache implementation

		public bool CanWrite { get { return true; } }
		public string Name { get; set; }

		public int Count { get { return objects.size; } }

		public bool Exist(TKey key)
		{
			return indexByKey.ContainsKey(key);
		}

		public bool Delete(TKey key)
		{
			int index;

			if (!indexByKey.TryGetValue(key, out index))
				return false;

			// The slot is cleared, not removed, so the indexes of other keys stay valid; Count
			// still includes the hole until Clean runs.
			Entry oldEntry = objects.array[index];
			objects.array[index] = default(Entry);
			indexByKey.Remove(key);
			// assume index is still in objects for clean up
			OnDeleteEntry(oldEntry, index);
			return true;
		}

		/// <summary>Basic defragment and shifting resources.</summary>
		public void Clean()
		{
			// Finds the first hole. If there is none, nothing moves and the method returns.
			int i = 0;
			var buffer = objects.array;
			int count = objects.size;

			for (; i < count && buffer[i].value != null; i++) { }

			if (i >= count)
				return; // no holes, no gass

			// Compacts in place: i is the next free slot, j scans for the next live entry, and
			// each moved entry gets its new index in indexByKey. For example, with live slots [A,
			// null, B, null, C], B moves to 1 and C to 2, and size becomes 3.
			for (int j = i + 1; j < count; )
			{
				for (; j < count && buffer[j].value == null; j++) { }

				if (j >= count)
					break; // in the holes

				indexByKey[buffer[j].key] = i;
				buffer[i++] = buffer[j++];
			}

			// Clears the tail so the moved entries are not also kept alive by their old slots.
			Array.Clear(buffer, i, count - i);
			objects.size = i;
		}

		public virtual void DeleteAll()
		{
			objects.Clear();
			indexByKey.Clear();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Disposes every live value before the lists are cleared; holes give null and are
			// skipped.
			for (int i = objects.size - 1; i >= 0; i--)
			{
				var disposable = objects[i].value as IDisposable;

				if (disposable != null)
					disposable.Dispose();
			}

			DeleteAll();
		}

		/// <summary>Remove a cache enter that is already located by index.</summary>
		protected void RemoveByIndex(int index)
		{
			Entry oldEntry = objects.array[index];
			objects.array[index] = default(Entry);
			indexByKey.Remove(oldEntry.key);
			OnDeleteEntry(oldEntry, index);
		}

		protected virtual void OnNewEntry(Entry entry, int index) { }
		protected virtual void OnModifyEntry(Entry entry, int index) { }
		protected virtual void OnDeleteEntry(Entry entry, int index) { }

		public Enumerator GetEnumerator() { return new Enumerator(this); }
	}

	/// <summary>MemoryCache that implements ICacheRead and ICacheWrite.</summary>
	public class MemoryCache<TKey, TValue> : MemoryCache<TKey>, ICacheRead<TKey, TValue>, ICacheWrite<TKey, TValue>
		where TValue : class
	{
		public MemoryCache(IEqualityComparer<TKey> keyEquality) : base(keyEquality) { }

		#region ICacheRead implementation

		public TValue Get(TKey key)
		{
			int index;

			if (indexByKey.TryGetValue(key, out index))
			{
				return objects.array[index].value as TValue;
			}

			return null;
		}

		public Fact Get(TKey key, out TValue value)
		{
			int index;

			if (indexByKey.TryGetValue(key, out index))
			{
				value = objects.array[index].value as TValue;
				return Fact.OK;
			}

			value = null;
			return ResourceError.ERR_KEY_NOT_FOUND;
		}

		#endregion

		#region ICacheWrite implementation

		/// <summary>Save a value for the key to cache; overwrite existing content.</summary>
		public bool Save(TKey key, TValue value) { return (bool)Save(key, value, true); }

		/// <summary>Save a value for the key to cache; when overwrite is true.</summary>
		/// <remarks>Setting an existing key to null will erase the existing entry.</remarks>
		public Fact Save(TKey key, TValue value, bool overwrite)
		{
			// A null value only deletes when overwrite is true; otherwise nothing changes and the
			// result is false.
			if (value == null)
				return (Fact)(overwrite ? Delete(key) : false);

			int index;

			if (indexByKey.TryGetValue(key, out index))
			{
				if (!overwrite)
					return ResourceError.ERR_FILE_ALREADY_EXISTS;

				var entry = new Entry(key, value);
				// The slot still holds the old entry while OnModifyEntry runs.
				OnModifyEntry(entry, index);
				objects.array[index] = entry;
				return (Fact)true;
			}
			else
			{
				var entry = new Entry(key, value);
				// New entries always go at the end, so the new index equals the size before Add.
				index = objects.size;
				objects.Add(entry);
				indexByKey.Add(key, index);
				OnNewEntry(entry, index);
				return Fact.OK;
			}
		}

		#endregion
	}

	/// <summary>MemorryCache that classes uses ReferenceCounter and IDisposable.</summary>
	public class ReferencableCache<TKey, TValue> : MemoryCache<TKey, TValue>
		where TValue : class, IReferable, IDisposable
	{
		public ReferencableCache(IEqualityComparer<TKey> keyEquality) : base(keyEquality) { }

		public IStepwiseProcess CreateMaintenanceProcess()
		{
			return new MaintenanceProcess(this);
		}

		protected class MaintenanceProcess : IStepwiseProcess
		{
			protected int step = 0;
			protected int steps = 0;
			/// <summary>
			/// Kept across runs so each pass goes on round the buffer from where the last one
			/// stopped, not from slot 0.
			/// </summary>
			protected int index = 0;
			protected bool isDirty = false;
			protected DynamicArray<Entry> buffer;

			protected readonly ReferencableCache<TKey, TValue> cache;
			public float capacityPerFrame = 0.05f;

			public MaintenanceProcess(ReferencableCache<TKey, TValue> cache)
			{
				this.cache = cache;
			}

			/// <summary>
			/// Call this before each run of Step. The budget is 5% of the slots, rounded up; for
			/// example, 30 slots give Math.Ceiling(1.5) = 2 steps, and 0 slots give 0 steps, so
			/// Step returns false at once.
			/// </summary>
			public void Warmup()
			{
				step = 0;
				isDirty = false;
				buffer = cache.objects;
				steps = (int)Math.Ceiling(cache.objects.size * capacityPerFrame);
			}

			public bool Step()
			{
				if (step >= steps)
					return false;

				while (step < steps)
				{
					step++;
					// Advances first, so the first run starts at slot 1 and reaches slot 0 at the
					// wrap.
					index = (index + 1) % buffer.size;
					var value = buffer.array[index].value;

					if (value == null)
					{
						isDirty = true;
						continue;
					}

					bool callDispose = true;
					var info = value as IResourceHandle;

					// A handle already in Dispose status is only removed, not disposed a second
					// time.
					if (info != null)
					{
						if (info.Status == ResourceStatus.Dispose)
							callDispose = false;
						else if (info.Refs > 0)
							return true; // stop if used
					}
					else
					{
						var referable = value as IReferable;

						if (referable.Refs > 0)
							return true;
					}

					isDirty = true;
					// Removes the entry without calling OnDeleteEntry and leaves a hole; Exit runs
					// Clean to compact the slots.
					cache.indexByKey.Remove(buffer.array[index].key);
					buffer.array[index] = default(Entry);

					if (callDispose)
						(value as IDisposable).Dispose();

					return true;
				}

				return false;
			}

			public void Exit()
			{
				if (isDirty)
					cache.Clean();
			}
		}
	}

	/// <summary>Cache that caches errors and exist information.</summary>
	public class RequestCache : TinyDisposableObject
	{
		/// <summary>
		/// Keyed only by the hash of the url, so two urls with the same hash share one answer.
		/// </summary>
		protected readonly Dictionary<int, bool> cache;

		public RequestCache()
		{
			cache = new Dictionary<int, bool>(Int32Comparer.Default);
		}

		public ResourceExistence GetExistence(AssetUrl url)
		{
			// equality comparer does just hash; so why not directly get hash
			bool value;
			int hash = AssetUrlEquality.Default.GetHashCode(url);

			if (!cache.TryGetValue(hash, out value))
				return ResourceExistence.Uncertain;

			return value ? ResourceExistence.Yes : ResourceExistence.No;
		}

		public void ModifyExistence(AssetUrl url, bool exist)
		{
			int hash = AssetUrlEquality.Default.GetHashCode(url);
			cache[hash] = exist;
		}

		public bool Remove(AssetUrl url)
		{
			int hash = AssetUrlEquality.Default.GetHashCode(url);
			return cache.Remove(hash);
		}

		public void Clear()
		{
			cache.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Clear();
		}
	}

	/// <summary>Cache for all resources.</summary>
	public abstract class ResourceCache<T> : ReferencableCache<AssetUri, T>
		where T : class, IReferable, IDisposable
	{
		protected ResourceCache() : this(AssetUriEquality.Default) { }
		protected ResourceCache(IEqualityComparer<AssetUri> keyEquality) : base(keyEquality) { }

		public T Require(AssetUri uri)
		{
			T result;

			// A miss creates the value and saves it with overwrite set, which replaces any entry
			// stored as null.
			if (Get(uri, out result))
				return result;

			result = CreateNew(uri);
			Save(uri, result, true);
			return result;
		}

		public abstract T CreateNew(AssetUri uri);
	}

	/// <summary>Resource cache for unity builtin resources.</summary>
	public class UnityResourceCache : IFileCache<CacheUri>, IFileCache<AssetUri>
	{
		protected string name;
		protected AssetUrl baseUrl;
		protected readonly Dictionary<AssetUri, string> cachePaths;

		public UnityResourceCache(AssetUrl baseUrl)
		{
			this.baseUrl = baseUrl;
			// This text form of the base url is also used as Name.
			this.name = this.baseUrl.AsText(true, true, true, true, true, true);
			cachePaths = new Dictionary<AssetUri, string>(AssetUriAsPathEquality.Default);
		}

		#region IFileCache

		public event Action DeletingAll
		{
			add { }
			remove { }
		}

		event FileCacheEvent<CacheUri> IFileCache<CacheUri>.FileModifying
		{
			add { }
			remove { }
		}

		event FileCacheEvent<CacheUri> IFileCache<CacheUri>.FileModified
		{
			add { }
			remove { }
		}

		event FileCacheEvent<AssetUri> IFileCache<AssetUri>.FileModifying
		{
			add { }
			remove { }
		}

		event FileCacheEvent<AssetUri> IFileCache<AssetUri>.FileModified
		{
			add { }
			remove { }
		}

		public AssetUrl BaseUrl { get { return baseUrl; } }
		public bool CanWrite { get { return false; } }
		public string Name { get { return name; } }
		/// <summary>
		/// -1 means no count is available; lookups are cached only as they happen.
		/// </summary>
		public int Count { get { return -1; } }

		public bool Exist(CacheUri key) { return Exist(key.uri); }
		public bool Exist(AssetUri key)
		{
			string path;
			// A key stored with a null path is a lookup that failed before, so the asset is known
			// not to exist.
			return cachePaths.TryGetValue(key, out path) && path != null;
		}

		public AssetUrl GetUrl(CacheUri key) { return baseUrl + key.uri; }
		public string GetPath(CacheUri key) { return GetPath(key.uri, false); }
		public string GetPath(AssetUri key) { return GetPath(key, false); }
		public AssetUrl GetUrl(AssetUri key) { return baseUrl + key; }

		public Fact GetFile(CacheUri key, out string value) { return GetFile(key.uri, out value); }
		public Fact GetFile(AssetUri key, out string value)
		{
			value = null;
			UnityEngine.TextAsset textAsset;
			var fact = GetTextAsset(key, out textAsset);

			if (fact.Faulty)
				return fact;

			value = textAsset.text;
			return Fact.OK;
		}

		public Fact GetReadStream(CacheUri key, out Stream value) { return GetReadStream(key.uri, out value); }
		public Fact GetReadStream(AssetUri key, out Stream value)
		{
			value = null;
			UnityEngine.TextAsset textAsset;
			var fact = GetTextAsset(key, out textAsset);

			if (fact.Faulty)
				return fact;

			value = new MemoryStream(textAsset.bytes);
			return Fact.OK;
		}

		public int GetPaths(IList<AssetUri> keys, IList<string> paths, string pattern = "*")
		{
			int count = 0;

			foreach (var entry in cachePaths)
			{
				string path = entry.Value;

				if (!IsPathMatch(path, pattern))
					continue;

				keys.Add(entry.Key);
				paths.Add(path);
				count += 1;
			}

			return count;
		}

		public int GetPaths(IList<CacheUri> keys, IList<string> paths, string pattern = "*")
		{
			int count = 0;

			foreach (var entry in cachePaths)
			{
				string path = entry.Value;

				if (!IsPathMatch(path, pattern))
					continue;

				keys.Add(new CacheUri(entry.Key));
				paths.Add(path);
				count += 1;
			}

			return count;
		}

		public Fact MoveFile(CacheUri key, string filePath, bool overwrite, out string cachePath)
		{
			throw new InvalidOperationException("Resource are read-only!");
		}

		public Fact MoveFile(AssetUri key, string filePath, bool overwrite, out string cachePath)
		{
			throw new InvalidOperationException("Resource are read-only!");
		}

		public Fact SaveFile(CacheUri key, string value, bool overwrite) { throw new InvalidOperationException("Resource are read-only!"); }
		public Fact SaveFile(CacheUri key, byte[] value, bool overwrite) { throw new InvalidOperationException("Resource are read-only!"); }
		public Fact SaveFile(AssetUri key, string value, bool overwrite) { throw new InvalidOperationException("Resource are read-only!"); }
		public Fact SaveFile(AssetUri key, byte[] value, bool overwrite) { throw new InvalidOperationException("Resource are read-only!"); }

		public bool Delete(CacheUri key) { return false; }
		public bool Delete(AssetUri key) { return false; }

		public void DeleteAll() { }

		public void Clean() { }

		#endregion

		protected Fact GetTextAsset(AssetUri key, out UnityEngine.TextAsset textAsset)
		{
			textAsset = null;

			if (!key.HasFilename())
				return ResourceError.ERR_FILE_PATH_EMPTY;

			string path = GetPath(key, true);

			if (string.IsNullOrEmpty(path))
				return ResourceError.ERR_FILE_NOT_EXIST;

			var asset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset));

			if (asset == null)
			{
				// Stores null so that later Exist calls and GetPaths treat this key as not
				// present.
				cachePaths[key] = null;
				return ResourceError.ERR_FILE_NOT_EXIST;
			}

			textAsset = asset as UnityEngine.TextAsset;
			return Fact.OK;
		}

		protected string GetPath(AssetUri key, bool cache)
		{
			string value;

			if (cachePaths.TryGetValue(key, out value))
				return value;

			// Without the cache flag the computed path is returned but not remembered, so Exist
			// stays false until a load succeeds.
			value = GetUrl(key).AsUri().AsText(true, true, false);

			if (cache)
				cachePaths[key] = value;

			return value;
		}

		protected bool IsPathMatch(string path, string pattern)
		{
			if (string.IsNullOrEmpty(path)) // nonexistent
				return false;

			switch (pattern)
			{
				case "*":
					return true;
			}

			// Only "*" is supported; any other pattern throws once a path is present.
			throw new NotSupportedException("Pattern match is not yet supported for resources.");
		}
	}
}
