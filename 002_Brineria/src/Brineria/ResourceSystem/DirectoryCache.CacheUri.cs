/*
 * Maps CacheUri keys to file urls under the base directory, with the key's hash or version in the
 * file name, and parses file paths back into keys.
 */
using System;

namespace Brineria.ResourceSystem
{
	public class DirectoryCache : DirectoryCache<CacheUri>
	{
		public DirectoryCache(string path) : base(path) { }

		public DirectoryCache(AssetUrl baseUrl) : base(baseUrl) { }

		/// <summary>
		/// A valid hash appends a dash, then the version or else the hash text, to the filename; an
		/// invalid hash leaves the filename as is.
		/// </summary>
		public override AssetUrl GetUrl(CacheUri key)
		{
			var uri = key.uri;
			var url = new AssetUrl();
			url.scheme = baseUrl.scheme;
			url.directory = FileUtility.PathCombine(baseUrl.directory, uri.directory);

			var hash = key.hash;
			
			if (hash.IsValid)
			{
				using (var writer = BRARIMEX.IO.MemoryWriter.Get())
				{
					writer.Write(uri.filename);
					writer.Write('-');

					if (hash.IsVersion)
						writer.Write(hash.Version);
					else
						writer.Write(hash.ToString());

					url.filename = writer.ToString();
				}
			}
			else
			{
				url.filename = uri.filename;
			}

			url.extension = uri.extension;
			return url;
		}

		protected override CacheUri GetKey(BRARIMEX.TextPiece path)
		{
			var info = new BRARIMEX.FilePathInfo(path);
			return CacheUri.Parse(info);
		}
	}
}
