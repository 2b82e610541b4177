/*
 * Exposes Unity's built-in resources as a provider that is always ready and has no manifest. Get
 * builds a res-scheme url from the uri and gets or creates a cached UnityResourceRequest, and
 * Exists asks ResourceUtility about the uri and type.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class UnityResourceProvider : IResourceProvider
	{
		public static UnityResourceProvider Default = new UnityResourceProvider();

		private UnityResourceProvider()
		{
		}

		public bool IsReady { get { return true; } }

		public IManifest Manifest { get { return null; } }

		public IFuture Initialize()
		{
			return Promise.Resolve();
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			var url = new AssetUrl( "res", null, (string) options.uri );
			return AssetCacheSystem.GetOrCreate<UnityResourceRequest>( this, url, options );
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			return ResourceUtility.ResourceExists( options.uri, options.systemType );
		}
	}
}
