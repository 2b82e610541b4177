/*
 * Cache key made of an asset uri, an optional version hash and a crc; the hash and crc default to
 * empty and zero. Parse recovers a numeric version embedded in a file name.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;

namespace Brineria.ResourceSystem
{
	public struct CacheUri : IEquatable<CacheUri>
	{
		public AssetUri uri;
		public UnityHash128 hash;
		public uint crc;

		public CacheUri(AssetUri uri)
		{
			this.uri = uri;
			this.hash = default(UnityHash128);
			this.crc = 0;
		}

		public CacheUri(AssetUri uri, UnityHash128 hash)
		{
			this.uri = uri;
			this.hash = hash;
			this.crc = 0;
		}

		public CacheUri(AssetUri uri, UnityHash128 hash, uint crc)
		{
			this.uri = uri;
			this.hash = hash;
			this.crc = crc;
		}

		public static CacheUri Parse(string path)
		{
			return Parse(new FilePathInfo(path));
		}

		/// <summary>
		/// Tries a numeric suffix after the last '-' in the file name, so "tex-12" gives file "tex"
		/// at version 12. It then tries a numeric prefix before the first '.' of the extension, so
		/// "12.bin" gives extension "bin" at version 12. When neither matches, the result has no
		/// version.
		/// </summary>
		public static CacheUri Parse(FilePathInfo info)
		{
			uint version;
			var startIndex = info.file.LastIndexOf('-');
			// Requires at least one character before the '-'.
			if (startIndex > 0)
			{
				if (uint.TryParse(info.file.Skip(startIndex + 1).ToString(), out version))
				{
					info.file = info.file.Take(startIndex);
					return new CacheUri(new AssetUri(info), new UnityHash128(version));
				}
			}
			startIndex = info.extension.IndexOf('.');
			if (startIndex > 0)
			{
				if (uint.TryParse(info.extension.Take(startIndex).ToString(), out version))
				{
					info.extension = info.extension.Skip(startIndex + 1);
					return new CacheUri(new AssetUri(info), new UnityHash128(version));
				}
			}
			return new CacheUri(new AssetUri(info));
		}

		public bool Equals(CacheUri x)
		{
			// All three fields must match.
			return uri.Equals(x.uri) && hash.Equals(x.hash) && crc == x.crc;
		}

		public override string ToString()
		{
			using (var writer = MemoryWriter.Get())
			{
				writer.Write("uri: ");
				uri.WriteTo(writer);
				// The hash is printed only when valid, as a version number or as hash text; the
				// crc is printed only when nonzero.
				if (hash.IsValid)
				{
					if (hash.IsVersion)
					{
						writer.Write(" ver: ");
						writer.Write(hash.Version);
					}
					else
					{
						writer.Write(" hash: ");
						writer.Write(hash.ToString());
					}
				}
				if (crc != 0)
				{
					writer.Write(" crc: ");
					writer.Write(crc);
				}
				return writer.AsText();
			}
		}
	}
}
