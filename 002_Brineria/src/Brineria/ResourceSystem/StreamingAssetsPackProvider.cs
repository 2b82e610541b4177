/*
 * Serves files from one binary pack stored under streaming assets. Initialize reads the whole pack
 * once, after which IsReady turns true. Get then slices files out by uri and returns an
 * AssetOfBundle or SceneOfBundle over an in-memory bundle load, or a constant handle of the raw
 * bytes. An AssetOfBundle that already succeeded for the same uri is returned first.
 */
using System.IO;
using BRARIMEX;
using Brineria.Game.ResourceSystem;

namespace Brineria.ResourceSystem
{
	public class StreamingAssetsPackProvider : IResourceProvider
	{
		protected string binaryPackPath;
		protected BinaryPack binaryPack;
		protected bool isBinaryPackReady;
		protected IFuture binaryPackRequest;

		public StreamingAssetsPackProvider( string binaryPackPath )
		{
			this.binaryPackPath = binaryPackPath;
		}

		public string BinaryPackPath { get { return binaryPackPath; } }

		public bool IsReady
		{
			get { return isBinaryPackReady; }
			private set { isBinaryPackReady = value; }
		}

		/// <summary>
		/// Null until the pack has been read.
		/// </summary>
		public IManifest Manifest { get { return binaryPack != null ? binaryPack.FetchManifest() : null; } }

		public IFuture Initialize()
		{
			return InitializeBinaryPackByPath( GetBinaryPackPath() );
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			var handle = AssetCacheSystem.GetSuccessful<AssetOfBundle>( options.uri );
			if( handle != null )
				return handle;

			// binaryPack is read directly here, so Initialize must have completed before Get is
			// called.
			byte[] bytes = binaryPack.GetFile( options.uri );
			// After initialization, binaryPackPath holds the full path that was read. The url
			// therefore names the pack file, with the uri as its fragment.
			var url = AssetUrl.Parse( (TextPiece) BinaryPackPath );
			url.fragment = options.uri.AsText( true, true, true );

			options.SaveToCache = false;
			if( options.IsAssetBundle )
			{
				var request = AssetCacheSystem.Get<AssetBundleMemoryRequest>( url );
				if( request == null )
				{
					// The bytes read above are attached only to a newly created request; a reused
					// request keeps its own.
					request = AssetCacheSystem.Create<AssetBundleMemoryRequest>( this, url, options.WithType( typeof( UnityEngine.AssetBundle ) ) );
					request.UseByteArray( bytes );
				}

				if( options.IsScene )
					return new SceneOfBundle( this, options ) { Parent = request };
				return new AssetOfBundle( this, options ) { Parent = request };
			}
			else
			{
				return ResourceFactory.Constant( options.uri, url, bytes );
			}
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			if( binaryPack != null && binaryPack.HasFile( options.uri ) )
				return ResourceExistence.Yes;
			return ResourceExistence.No;
		}

		private string GetBinaryPackPath()
		{
			return FileUtility.PathCombine( ResourceUtility.StreamingAssetsPath, binaryPackPath );
		}

		private IFuture InitializeBinaryPackByPath( string path )
		{
			// A ready or pending read returns the existing future instead of reading the pack
			// again.
			if( isBinaryPackReady )
				return binaryPackRequest;

			if( Promise.IsPending( binaryPackRequest ) )
				return binaryPackRequest;

			isBinaryPackReady = false;
			binaryPackRequest = ResourceUtility.ReadAllBytes( path, -1 ).Tap( bytes => InitializePack( path, bytes ) );
			return binaryPackRequest;
		}

		private void InitializePack( string path, byte[] bytes )
		{
			binaryPack = new BinaryPack( bytes );
			// binaryPackPath is replaced by the full path that was read, and BinaryPackPath
			// reports that from then on.
			binaryPackPath = path;
			isBinaryPackReady = true;
		}
	}
}
