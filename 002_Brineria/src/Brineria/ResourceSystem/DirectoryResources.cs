/*
 * Abstract base for providers that rely on a manifest. It reads a manifest file once, parses it
 * with ManifestXml, and exposes readiness through IsReady. Subclasses decide where the manifest
 * lives and how Get and Exists work.
 */
using System;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public abstract class DirectoryResources : IResourceProvider
	{
		protected bool isManifestReady;
		protected string activeManifestPath;
		protected Manifest manifest;
		protected IFuture manifestRequest;

		public bool IsReady { get { return isManifestReady; } }

		public virtual IManifest Manifest { get { return manifest; } }

		public abstract IFuture Initialize();

		public abstract IResourceHandle Get( ResourceOptions options );

		public abstract ResourceExistence Exists( ResourceOptions options );

		/// <summary>
		/// Repeated calls return the same future once the manifest is ready or while a read is
		/// pending. Only otherwise is state reset and a new read started, whose Tap callback parses
		/// the bytes.
		/// </summary>
		protected IFuture InitializeManifestByPath( string manifestPath )
		{
			if( isManifestReady )
				return manifestRequest;

			if( Promise.IsPending( manifestRequest ) )
				return manifestRequest;

			manifest = null;
			isManifestReady = false;
			activeManifestPath = null;
			manifestRequest = ResourceUtility.ReadAllBytes( manifestPath, -1 ).Tap( bytes => InitializeManifest( manifestPath, bytes ) );
			return manifestRequest;
		}

		protected void InitializeManifest( Manifest value )
		{
			manifest = value;
			isManifestReady = true;
		}

		private void InitializeManifest( string path, byte[] bytes )
		{
			var value = new Manifest();
			int r = ManifestXml.Default.DeserializeFromBytes( value, bytes );
			// A negative result from deserialization is thrown as an exception, so
			// InitializeManifest is never reached and isManifestReady stays false.
			if( r < 0 )
				throw new Exception( "Manifest deserialization error: " + r );

			InitializeManifest( value );
		}
	}
}
