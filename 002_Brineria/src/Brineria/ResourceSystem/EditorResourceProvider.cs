/*
 * Serves assets from a directory by building res-scheme urls under directoryPath and passing them
 * to EditorResourceRequest. It has no manifest: Initialize marks it ready with a null manifest and
 * resolves at once.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class EditorResourceProvider : DirectoryResources
	{
		public static readonly EditorResourceProvider Default = new EditorResourceProvider();

		public string directoryPath;

		private EditorResourceProvider()
		{
		}

		public EditorResourceProvider( string directory )
		{
			directoryPath = directory;
		}

		/// <summary>
		/// A null or empty directory returns the shared Default instance, whose directoryPath is
		/// unset; any other value gets a new provider.
		/// </summary>
		public static EditorResourceProvider Create( string directory = null )
		{
			if( string.IsNullOrEmpty( directory ) )
				return Default;
			return new EditorResourceProvider( directory );
		}

		public override IFuture Initialize()
		{
			InitializeManifest( (Manifest) null );
			return Promise.Resolve();
		}

		public override IResourceHandle Get( ResourceOptions options )
		{
			return new EditorResourceRequest( this, options, CreateUrl( ref options ) );
		}

		public override ResourceExistence Exists( ResourceOptions options )
		{
			object obj;
			var url = CreateUrl( ref options );
			var asset = EditorResourceRequest.GetAssetByPath( url, options.systemType, out obj );
			return asset != null ? ResourceExistence.Yes : ResourceExistence.No;
		}

		/// <summary>
		/// Puts directoryPath in front of the uri's directory through FileUtility.PathCombine, then
		/// uses the uri's text as the path of a res url.
		/// </summary>
		protected AssetUrl CreateUrl( ref ResourceOptions options )
		{
			var uri = options.uri;
			uri.directory = FileUtility.PathCombine( directoryPath, uri.directory );
			return new AssetUrl( "res", null, (string) uri );
		}
	}
}
