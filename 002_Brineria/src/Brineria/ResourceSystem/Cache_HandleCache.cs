/*
 * Caches resource handles by asset identifier on top of the reference-counted cache.
 * DynamicResourceCache stores IDynamicResource wrappers, created on demand, and reads or sets the
 * handle inside them; HandleCacheByUrl keys handles by AssetUrl and keeps an index from each url's
 * AssetUri to all values saved under it, updated from the base cache's save, overwrite and delete
 * hooks.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	public class DynamicResourceCache : ReferencableCache<AssetUri, IDynamicResource>
	{
		public DynamicResourceCache() : this(AssetUriEquality.Default) { }
		public DynamicResourceCache(IEqualityComparer<AssetUri> keyEquality) : base(keyEquality) { }

		/// <summary>
		/// Returns any cached wrapper, whatever type it was made for; otherwise creates and stores
		/// a DynamicResource for systemType.
		/// </summary>
		public IDynamicResource Require(AssetUri uri, Type systemType)
		{
			IDynamicResource resource;

			if (Get(uri, out resource))
				return resource;

			resource = CreateNew(uri, systemType);
			Save(uri, resource, true);
			return resource;
		}

		/// <summary>
		/// False both when the uri is not cached and when its wrapper holds no handle yet.
		/// </summary>
		public bool Get(AssetUri key, out IResourceHandle value)
		{
			IDynamicResource resource;

			if (Get(key, out resource))
			{
				var proxy = (IProxyResource)resource;
				value = proxy.GetHandle();
			}
			else
				value = null;

			return value != null;
		}

		/// <summary>
		/// Fails only when overwrite is false and the existing wrapper already has a handle; a
		/// missing wrapper is created from the handle's ResourceType and stored before the handle
		/// is set.
		/// </summary>
		public bool Save(AssetUri key, IResourceHandle value, bool overwrite)
		{
			IDynamicResource resource;

			if (Get(key, out resource))
			{
				if (!overwrite && resource.GetHandle() != null)
					return false;

				resource.SetHandle(value, false);
				return true;
			}

			resource = CreateNew(key, value.ResourceType);
			Save(key, resource);

			resource.SetHandle(value, false);
			return true;
		}

		public IDynamicResource CreateNew(AssetUri key, Type systemType)
		{
			return new DynamicResource(key, systemType);
		}
	}

	/// <summary>Cache that use AssetUri as key.</summary>
	public class HandleCache : ReferencableCache<AssetUri, IResourceHandle>
	{
		public HandleCache() : this(AssetUriEquality.Default) { }
		public HandleCache(IEqualityComparer<AssetUri> keyEquality) : base(keyEquality) { }
	}

	/// <summary>Cache that use AssetUrl as key and AssetUri as key indexing.</summary>
	public class HandleCacheByUrl : ReferencableCache<AssetUrl, IResourceHandle>
	{
		/// <summary>
		/// Each AssetUri mapped to every value stored under a url with that uri.
		/// </summary>
		protected readonly Dictionary<AssetUri, ObjectOrArray<object>> byUri;

		public HandleCacheByUrl() : this(AssetUrlEquality.Default) { }
		public HandleCacheByUrl(IEqualityComparer<AssetUrl> keyEquality) : base(keyEquality)
		{
			byUri = new Dictionary<AssetUri, ObjectOrArray<object>>(AssetUriEquality.Default);
		}

		/// <summary>
		/// For example, with a failed and a successful handle under one uri, the successful one is
		/// returned.
		/// </summary>
		public T GetSuccessful<T>(AssetUri uri) where T : class, IResourceHandle
		{
			ObjectOrArray<object> list;

			if (!byUri.TryGetValue(uri, out list))
				return null;

			list.Reset();

			while (list.MoveNext())
			{
				var res = list.now as T;

				if (res == null)
					continue;

				if (res.Status == ResourceStatus.Success)
					return res;
			}

			return null;
		}

		/// <summary>
		/// Base clearing calls no delete hook, so the index is emptied here.
		/// </summary>
		public override void DeleteAll()
		{
			base.DeleteAll();
			byUri.Clear();
		}

		protected override void OnNewEntry(Entry entry, int index)
		{
			ObjectOrArray<object> list;
			AssetUri uri = entry.key.AsUri();

			if (byUri.TryGetValue(uri, out list))
			{
				if (list.SubmitUnique(entry.value))
					byUri[uri] = list;
				else
					ResourceLog.Assert(false, "New cache entry; but has existing item in it. Data broken.");
			}
			else
			{
				list.Submit(entry.value);
				byUri[uri] = list;
			}
		}

		/// <summary>
		/// The slot at index still holds the old value, which is swapped out of the list for the
		/// new one.
		/// </summary>
		protected override void OnModifyEntry(Entry entry, int index)
		{
			AssetUri uri = entry.key.AsUri();
			var list = byUri[uri];

			if (!list.Remove(objects.array[index].value))
				ResourceLog.Assert(false, "Key not exist; never added. Data broken.");

			if (list.SubmitUnique(entry.value))
				byUri[uri] = list;
			else
				ResourceLog.Assert(false, "Modify cache entry; but the new value resides in cache.");
		}

		protected override void OnDeleteEntry(Entry entry, int index)
		{
			AssetUri uri = entry.key.AsUri();
			var list = byUri[uri];

			if (list.Remove(entry.value))
			{
				if (list.HasAny)
					byUri[uri] = list; // already modified; but for clarity still write back
				else
					byUri.Remove(uri); // no items; entry will be zero and this line just free memory right aways
			}
			else
				ResourceLog.Assert(false, "Key not exist; never added to list. Data broken.");
		}
	}
}
