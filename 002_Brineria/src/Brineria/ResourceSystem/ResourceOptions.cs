/*
 * Value type describing one resource request: the uri, the requested system type, and a hash that
 * forms the cache key together with the uri, plus a scheme, a cache, extra data and three flags.
 * Because it is a struct, copies are independent, and WithType returns a changed copy.
 */
using Brineria.ResourceSystem;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.ResourceSystem
{
	public struct ResourceOptions
	{
		/// <summary>
		/// Extra data held in a LazyPack around the given pack. The platform sits under the
		/// Platform key, and GetPlatform yields null when that value is not a ResourcePlatform.
		/// </summary>
		public struct Extra
		{
			public static readonly PackKey PlatformKey = (PackKey)"Platform";

			private LazyPack _pack;

			public IPackObject Pack
			{
				get
				{
					return _pack;
				}
			}

			public PackValue this[PackKey key]
			{
				get
				{
					return _pack[key];
				}
				set
				{
					_pack[key] = value;
				}
			}

			public Extra(IPackObject pack)
			{
				_pack = new LazyPack(pack);
			}

			public bool Get(PackKey key, out PackValue value)
			{
				return _pack.Get(key, out value);
			}

			public ResourcePlatform GetPlatform()
			{
				return this[PlatformKey].AsObject() as ResourcePlatform;
			}

			public void SetPlatform(ResourcePlatform value)
			{
				this[PlatformKey] = new PackValue(value);
			}
		}

		/// <summary>
		/// Flags are stored inverted, so a clear bit reads as true: a fresh value has SaveToCache,
		/// UsePlatform and Symlinks all on. Bit 0 is SaveToCache, bit 1 UsePlatform and bit 2
		/// Symlinks.
		/// </summary>
		private Bit8 _bits;

		public AssetUri uri;

		public Type systemType;

		public UnityHash128 hash;

		public string scheme;

		public IFileCache<CacheUri> cache;

		public Extra extra;

		public bool SaveToCache
		{
			get
			{
				return !_bits.GetUnsafe(0);
			}
			set
			{
				_bits[0] = !value;
			}
		}

		public bool UsePlatform
		{
			get
			{
				return !_bits.GetUnsafe(1);
			}
			set
			{
				_bits[1] = !value;
			}
		}

		public bool Symlinks
		{
			get
			{
				return !_bits.GetUnsafe(2);
			}
			set
			{
				_bits[2] = !value;
			}
		}

		/// <summary>
		/// A uri with no extension is treated as an asset bundle.
		/// </summary>
		public bool IsAssetBundle
		{
			get
			{
				return !uri.HasExtension();
			}
		}

		public bool IsScene
		{
			get
			{
				return systemType == typeof(SceneAsset);
			}
		}

		/// <summary>
		/// Every struct field is assigned here. The flag bits start clear, so all three flags read
		/// true.
		/// </summary>
		public ResourceOptions(AssetUri uri)
		{
			_bits = default(Bit8);
			this.uri = uri;
			systemType = null;
			hash = default(UnityHash128);
			scheme = null;
			cache = null;
			extra = default(Extra);
		}

		public ResourceOptions(AssetUri uri, Type systemType)
		{
			_bits = default(Bit8);
			this.uri = uri;
			this.systemType = systemType;
			hash = default(UnityHash128);
			scheme = null;
			cache = null;
			extra = default(Extra);
		}

		public ResourceOptions(AssetUri uri, Type systemType, UnityHash128 hash)
		{
			_bits = default(Bit8);
			this.uri = uri;
			this.systemType = systemType;
			this.hash = hash;
			scheme = null;
			cache = null;
			extra = default(Extra);
		}

		public override string ToString()
		{
			TextArrayWriter textArrayWriter = BRARIMEX.IO.TextArrayWriter.Create();
			textArrayWriter.Write("URI: ");
			textArrayWriter.Write((string)uri);
			textArrayWriter.Write(" Type: ");
			textArrayWriter.Write(systemType);
			return textArrayWriter.AsText(true);
		}

		public bool IsValid()
		{
			return !uri.IsEmpty;
		}

		public CacheUri GetCacheKey()
		{
			return new CacheUri(uri, hash);
		}

		public ResourceOptions WithType(Type value)
		{
			ResourceOptions result = this;
			result.systemType = value;
			return result;
		}
	}
}
