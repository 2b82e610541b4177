/*
 * Maps resource requests onto a base url and picks a request type by scheme. res goes to Unity
 * resources; file goes to bundle, WWW or system file requests; http and https go to web downloads
 * that may feed a bundle loader. Options without a scheme first inherit the base url's scheme.
 * Paths are built from the base directory, an optional platform folder and the uri's own
 * directory. Bundle requests reuse an AssetOfBundle that already succeeded for the same uri.
 */
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class RemoteResourceProvider : IResourceProvider
	{
		public static readonly IResourceProvider Empty = new RemoteResourceProvider( default( AssetUrl ) );

		protected AssetUrl baseUrl;

		//! If null, depending on the useRplatfom of each ResourceOptions.
		public bool? usePlatform;

		public RemoteResourceProvider( AssetUrl baseUrl )
		{
			this.baseUrl = baseUrl;
		}

		public bool IsReady { get { return true; } }

		public IManifest Manifest { get { return null; } }

		public AssetUrl BaseUrl
		{
			get { return baseUrl; }
			set { baseUrl = value; }
		}

		public IFuture Initialize()
		{
			return Promise.Resolve();
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			CombineOptions( ref options );

			// Schemes outside res, file, http and https yield a null handle rather than an error.
			switch( options.scheme )
			{
			case "res":
				return CreateResourceRequest( options );

			case "file":
				return CreateFileRequest( options );

			case "http":
			case "https":
				return CreateWebRequest( options );

			default:
				return null;
			}
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			CombineOptions( ref options );

			switch( options.scheme )
			{
			case "res":
				var uri = GetUri( ref options );
				return ResourceUtility.ResourceExists( uri, options.systemType );

			case "file":
				return ResourceUtility.FileExists( GetUrl( options ) );
			}

			// Any scheme other than res or file, including http and https, is checked through
			// ResourceUtility.Exists on the full url.
			var url = GetUrl( options );
			return ResourceUtility.Exists( url, options.systemType );
		}

		/// <summary>
		/// Only fills in a missing scheme; a scheme set in options always wins over the base url's.
		/// </summary>
		protected void CombineOptions( ref ResourceOptions options )
		{
			if( options.scheme == null )
				options.scheme = baseUrl.scheme;
		}

		protected IResourceHandle CreateResourceRequest( ResourceOptions options )
		{
			var url = new AssetUrl( "res", null, (string) GetUri( ref options ) );
			return AssetCacheSystem.GetOrCreate<UnityResourceRequest>( this, url, options );
		}

		protected IResourceHandle CreateFileRequest( ResourceOptions options )
		{
			if( options.IsAssetBundle )
			{
				// A bundle already loaded for this uri is returned as it is. Otherwise a file
				// request typed as AssetBundle becomes the parent of a new AssetOfBundle.
				var bundle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
				if( bundle != null )
					return bundle;

				var request = AssetCacheSystem.GetOrCreate<AssetBundleFileRequest>( this, GetUrl( options ), options.WithType( typeof( UnityEngine.AssetBundle ) ) );
				return new AssetOfBundle( this, options ) { Parent = request };
			}

			// WWW for files requires: the "file://" scheme and the file includes an extension. otherwise,
			// res://Kitters/kit_1110_total/kit_1110_total_gray_ID002
			// file://Kitters/kit_1110_total/kit_1110_total_gray_ID002_ima
			// Otherwise, requests exception: Couldn't parse the URL.
			if( ResourceUtility.IsUnityType( options.systemType ) )
				return AssetCacheSystem.GetOrCreate<WWWRequest>( this, GetUrl( options ), options );

			// Types that are not Unity types are read as plain files by SystemFileRequest.
			return AssetCacheSystem.GetOrCreate<SystemFileRequest>( this, GetUrl( options ), options );
		}

		protected IResourceHandle CreateWebRequest( ResourceOptions options )
		{
			var isBundle = options.IsAssetBundle;
			AssetUrl url;

			var fileOptions = options;
			if( isBundle )
			{
				var bundle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
				if( bundle != null )
					return bundle;

				// For bundles the download itself is typed as a plain file, so only the later
				// AssetBundleFileRequest parses the bytes as a bundle.
				fileOptions.systemType = typeof( System.IO.File );
			}
			else if( ResourceUtility.IsUnityType( options.systemType ) )
			{
				return AssetCacheSystem.GetOrCreate<WWWRequest>( this, GetUrl( options ), options );
			}

			var file = AssetCacheSystem.GetOrCreate<WebFileRequest>( this, GetUrl( options ), fileOptions );
			// If the download will be cached, the bundle loader's path is the cache url for the
			// key. Otherwise it is the download's own output file url, refreshed first by
			// UpdateOutputInfo.
			if( options.SaveToCache )
			{
				var cache = options.cache ?? AssetCacheSystem.AssetsCache;
				var key = options.GetCacheKey();
				url = cache.GetUrl( key );
			}
			else
			{
				file.UpdateOutputInfo();
				url = file.FileUrl;
			}

			if( !isBundle )
				return file;

			var bundleOptions = options.WithType( typeof( UnityEngine.AssetBundle ) );

			// When the download is saved to cache, caching is turned off for the bundle loader so
			// it does not also move the file into the cache.
			if( fileOptions.SaveToCache )
				bundleOptions.SaveToCache = false;

			var bundleRequest = AssetCacheSystem.GetOrCreate<AssetBundleFileRequest>( this, url, bundleOptions );
			// A request reused from AssetCacheSystem may already hold its file dependency, so one
			// is added only when it has none.
			if( bundleRequest.DependencyCount < 1 )
				bundleRequest.UseFileDependency( file );
			return new AssetOfBundle( this, options ) { Parent = bundleRequest };
		}

		protected AssetUri GetUri( ref ResourceOptions options )
		{
			var uri = options.uri;
			// Starts from the base url's directory with the requested filename and extension; the
			// uri's own directory is appended last.
			var newUri = new AssetUri( baseUrl.directory, uri.filename, uri.extension );

			// res scheme will got platform index when scanning the manifest of assets,
			// so This is an exception to the rule that the platform dependent assets
			// are put folder named by platform.
			switch( options.scheme )
			{
			case "res":
				break;

			default:
				var usePlatform = this.usePlatform;
				// The provider's own usePlatform overrides the per-options flag when it is set.
				// The platform comes from options.extra first, then the current platform; a null
				// platform adds no folder. Directories end up ordered as base, platform name, uri
				// directory.
				if( usePlatform.HasValue ? usePlatform.Value : options.UsePlatform )
				{
					var platform = options.extra.GetPlatform() ?? ResourcePlatform.GetPlatform();
					if( platform != null )
						newUri.directory = FileUtility.PathCombine( newUri.directory, platform.name );
				}

				break;
			}

			newUri.directory = FileUtility.PathCombine( newUri.directory, uri.directory );
			return newUri;
		}

		protected AssetUrl GetUrl( ResourceOptions options )
		{
			var uri = GetUri( ref options );
			// The uri is joined to the base url through AssetUrl's + operator. An explicit scheme
			// in options then replaces the result's scheme.
			var url = baseUrl + uri;
			if( options.scheme != null )
				url.scheme = options.scheme;
			return url;
		}
	}
}
