/*
 * Serves loose files from a folder under streaming assets, loading a manifest.xml from that folder
 * through the DirectoryResources base. On mobile platforms, requests go through WWWRequest and
 * existence is reported as uncertain. Elsewhere files are read directly: bundles through
 * AssetBundleFileRequest and other files through SystemFileRequest. Bundle requests are wrapped in
 * an AssetOfBundle unless one for the uri already succeeded.
 */
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class StreamingAssetsProvider : DirectoryResources
	{
		public static readonly StreamingAssetsProvider Root = new StreamingAssetsProvider();

		protected string directoryPath;

		private StreamingAssetsProvider()
		{
		}

		public StreamingAssetsProvider( string directoryPath )
		{
			this.directoryPath = directoryPath;
		}

		public string DirectoryPath { get { return directoryPath; } }

		public override IFuture Initialize()
		{
			return InitializeManifestByPath( GetManifestPath() );
		}

		public override IResourceHandle Get( ResourceOptions options )
		{
			// Files here are read in place, so caching is switched off and the hash is reset to
			// its default before any request is built.
			options.SaveToCache = false;
			options.hash = default( UnityHash128 );
			if( UnityEngine.Application.isMobilePlatform )
				return CreateWebRequest( options );
			return CreateFileRequest( options );
		}

		public override ResourceExistence Exists( ResourceOptions options )
		{
			// Mobile platforms get no direct file check, so the answer there is Uncertain.
			if( UnityEngine.Application.isMobilePlatform )
				return ResourceExistence.Uncertain;

			var url = GetUrl( options );
			var path = url.AsText( false, true, true, true, true, true );
			if( File.Exists( path ) )
				return ResourceExistence.Yes;

			return ResourceExistence.No;
		}

		protected IResourceHandle CreateFileRequest( ResourceOptions options )
		{
			if( options.IsAssetBundle )
			{
				var bundle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
				if( bundle != null )
					return bundle;

				var request = AssetCacheSystem.GetOrCreate<AssetBundleFileRequest>( this, GetUrl( options ), options.WithType( typeof( UnityEngine.AssetBundle ) ) );
				return new AssetOfBundle( this, options ) { Parent = request };
			}

			return AssetCacheSystem.GetOrCreate<SystemFileRequest>( this, GetUrl( options ), options );
		}

		protected IResourceHandle CreateWebRequest( ResourceOptions options )
		{
			if( options.IsAssetBundle )
			{
				var bundle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
				if( bundle != null )
					return bundle;

				// On mobile, even bundles are fetched through WWWRequest, typed as AssetBundle.
				var request = AssetCacheSystem.GetOrCreate<WWWRequest>( this, GetUrl( options ), options.WithType( typeof( UnityEngine.AssetBundle ) ) );
				return new AssetOfBundle( this, options ) { Parent = request };
			}

			return AssetCacheSystem.GetOrCreate<WWWRequest>( this, GetUrl( options ), options );
		}

		protected AssetUri GetUri( ResourceOptions options )
		{
			var uri = options.uri;
			// Don't add the platform level folder within streaming assets for directory
			// provider because the streaming assets is special.
			var folder = FileUtility.PathCombine( ResourceUtility.StreamingAssetsPath, directoryPath );
			// For example, directoryPath "packs" and uri directory "ui" give the order streaming
			// assets, then packs, then ui.
			uri.directory = FileUtility.PathCombine( folder, uri.directory );
			return uri;
		}

		protected AssetUrl GetUrl( ResourceOptions options )
		{
			var uri = GetUri( options );
			// Urls always use the file scheme over the combined path.
			return new AssetUrl( "file", null, (string) uri );
		}

		protected string GetManifestPath()
		{
			return FileUtility.PathCombine( ResourceUtility.StreamingAssetsPath, directoryPath, "manifest.xml" );
		}
	}
}
