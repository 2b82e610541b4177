/*
 * Serves resources stored in a directory cache. It looks up a url by cache key and opens it with a
 * request type chosen by platform and resource kind. An AssetOfBundle that already succeeded for
 * the same uri is reused. Otherwise asset bundles are wrapped in a new AssetOfBundle whose parent
 * is the file request.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class FileOfCacheProvider : IResourceProvider
	{
		private IDirectoryCache<CacheUri> _cache;

		public FileOfCacheProvider()
		{
		}

		public FileOfCacheProvider( IDirectoryCache<CacheUri> cache )
		{
			_cache = cache;
		}

		public IDirectoryCache<CacheUri> Cache
		{
			// Falls back to the shared AssetsCache when the constructor was given no cache, and
			// keeps that choice from then on.
			get { return _cache ?? ( _cache = AssetCacheSystem.AssetsCache ); }
		}

		public bool IsReady { get { return true; } }

		public IManifest Manifest { get { return Cache.Manifest; } }

		public IFuture Initialize()
		{
			return Promise.Resolve();
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			var handle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
			if( handle != null )
				return handle;

			// SaveToCache is cleared before the request is created, because the file is already in
			// the cache.
			options.SaveToCache = false;
			var key = options.GetCacheKey();
			var url = Cache.GetUrl( key );
			var request = CreateFileRequest( url, options );

			if( options.IsAssetBundle )
				return new AssetOfBundle( this, options ) { Parent = request };

			return request;
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			var key = options.GetCacheKey();
			if( Cache.Exist( key ) )
				return ResourceExistence.Yes;
			return ResourceExistence.No;
		}

		protected IResourceHandle CreateFileRequest( AssetUrl url, ResourceOptions options )
		{
			// On web platforms every kind goes through WWWRequest. Elsewhere, bundles use
			// AssetBundleFileRequest typed as AssetBundle, and everything else uses
			// SystemFileRequest.
			if( ResourceUtility.IsWebPlatform )
				return AssetCacheSystem.GetOrCreate<WWWRequest>( this, url, options );

			if( options.IsAssetBundle )
				return AssetCacheSystem.GetOrCreate<AssetBundleFileRequest>( this, url, options.WithType( typeof( UnityEngine.AssetBundle ) ) );

			return AssetCacheSystem.GetOrCreate<SystemFileRequest>( this, url, options );
		}
	}
}
