/*
 * Forwards every provider call to a replaceable inner provider, so the target can be set or
 * swapped after the proxy is handed out. With no inner provider, it reports not ready, a null
 * manifest, a rejected Initialize, a null handle and non-existence.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public class ProxyProvider : IResourceProvider
	{
		public string name;
		public IResourceProvider provider;

		public ProxyProvider()
		{
		}

		public bool IsReady { get { return provider != null && provider.IsReady; } }

		public IManifest Manifest
		{
			get
			{
				if( provider != null )
				{
					return provider.Manifest;
				}

				return null;
			}
		}

		public IFuture Initialize()
		{
			if( provider != null )
			{
				return provider.Initialize();
			}

			return Promise.Reject();
		}

		public IResourceHandle Get( ResourceOptions options )
		{
			if( provider != null )
			{
				return provider.Get( options );
			}

			return null;
		}

		public ResourceExistence Exists( ResourceOptions options )
		{
			return provider != null ? provider.Exists( options ) : ResourceExistence.No;
		}
	}
}
