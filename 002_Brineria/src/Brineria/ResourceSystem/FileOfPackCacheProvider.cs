/*
 * Serves files packed inside binary packs held by a pack cache. The cache is wrapped in a
 * BinaryPackCacheManifest, which also serves as this provider's manifest. Get finds the pack
 * holding the uri and builds a url of the pack location with the uri as fragment. It returns
 * either a bundle wrapper over an in-memory load, or a constant handle of the raw bytes.
 */
using BRARIMEX;
using Brineria.Game.ResourceSystem;

namespace Brineria.ResourceSystem
{
	public class FileOfPackCacheProvider : IResourceProvider
	{
		private BinaryPackCacheManifest<CacheUri> _manifest;

		public FileOfPackCacheProvider( IBinaryPackCache<CacheUri> cache = null )
		{
			_manifest = new BinaryPackCacheManifest<CacheUri>( cache );
		}

		public IBinaryPackCache<CacheUri> Cache { get { return _manifest.cache; } }

		public bool IsReady { get { return true; } }

		public IManifest Manifest { get { return _manifest; } }

		/// <summary>
		/// Swaps the cache inside the manifest object, so Cache and Manifest both see the new one.
		/// </summary>
		public void SetPackCache( IBinaryPackCache<CacheUri> cache )
		{
			_manifest.cache = cache;
		}

		public IFuture Initialize()
		{
			return Promise.Resolve();
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			CacheUri packKey;
			BinaryPack pack;
			if( Cache.GetPackWithFile( options.uri, out packKey, out pack ) )
				return ResourceExistence.Yes;
			return ResourceExistence.No;
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			var handle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
			if( handle != null )
				return handle;

			CacheUri packKey;
			BinaryPack pack;
			var cache = Cache;
			// Returns null, not an error handle, when no pack holds the uri.
			if( !cache.GetPackWithFile( options.uri, out packKey, out pack ) )
				return null;

			var url = cache.GetUrl( packKey );
			// The fragment lets the url lookup below tell apart different files held in the same
			// pack.
			url.fragment = options.uri.AsText( true, true, true );

			options.SaveToCache = false;
			if( options.IsAssetBundle )
			{
				// An existing memory request for this url is reused. The file's bytes are read
				// from the pack only when a new request must be created.
				var request = AssetCacheSystem.Get<AssetBundleMemoryRequest>( url );
				if( request == null )
				{
					byte[] bytes = pack.GetFile( options.uri );
					request = AssetCacheSystem.Create<AssetBundleMemoryRequest>( this, url, options.WithType( typeof( UnityEngine.AssetBundle ) ) );
					request.UseByteArray( bytes );
				}

				// Scenes get a SceneOfBundle wrapper and other bundle assets an AssetOfBundle,
				// both over the same parent request.
				if( options.IsScene )
					return new SceneOfBundle( this, options ) { Parent = request };
				return new AssetOfBundle( this, options ) { Parent = request };
			}
			else
			{
				byte[] bytes = pack.GetFile( options.uri );
				return ResourceFactory.Constant( options.uri, url, bytes );
			}
		}
	}
}
