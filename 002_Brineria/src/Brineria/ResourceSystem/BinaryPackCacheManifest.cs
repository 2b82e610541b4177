/*
 * Answers manifest reference queries across cached binary packs. It finds the first pack in the
 * cache whose file table contains the uri and delegates to that pack's own manifest, returning
 * false when no pack holds it. Type lookups use the shared by-name table.
 */
using System.Collections.Generic;
using Brineria.Game.ResourceSystem;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class BinaryPackCacheManifest<TKey> : IManifest
	{
		public IBinaryPackCache<TKey> cache;

		public BinaryPackCacheManifest(IBinaryPackCache<TKey> cache)
		{
			this.cache = cache;
		}

		public IManifestTypes<NameKey32> Types
		{
			get { return ManifestTypesByName.Default; }
		}

		public bool GetDirectReferences(AssetUri uri, ICollection<ManifestResourceInfo> buffer)
		{
			IManifest manifest;
			return GetPackManifestWithFile(uri, out manifest) && manifest.GetDirectReferences(uri, buffer);
		}

		public bool GetRecursiveReferences(AssetUri uri, ICollection<ManifestResourceInfo> buffer)
		{
			IManifest manifest;
			return GetPackManifestWithFile(uri, out manifest) && manifest.GetRecursiveReferences(uri, buffer);
		}

		private bool GetPackManifestWithFile(AssetUri file, out IManifest manifest)
		{
			TKey key;
			BinaryPack pack;
			// Only the pack is needed; the key found with it is discarded.
			if (cache.GetPackWithFile(file, out key, out pack))
			{
				manifest = pack.FetchManifest();
				return true;
			}
			manifest = null;
			return false;
		}
	}
}
