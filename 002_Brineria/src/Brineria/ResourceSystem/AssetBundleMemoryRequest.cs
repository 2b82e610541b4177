/*
 * Loads an AssetBundle from a byte array in memory. The bytes are given directly through
 * UseByteArray, or read from the first dependency's AsByteArray when none were set. ExecuteRequest
 * checks the bytes, starts a synchronous or asynchronous load, and drops its byte reference
 * afterwards. Retrieve takes the bundle from the async request when one was started, and reports a
 * parse error if no bundle came out. A static constructor registers its constructor with
 * ResourceFactory.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class AssetBundleMemoryRequest : DependentHandle
	{
		/// <summary>
		/// Remembers which load mode ExecuteRequest used, so Retrieve knows whether to read the
		/// bundle from request.
		/// </summary>
		protected bool isAsync;
		protected byte[] bytes;
		protected AssetBundle resource;
		protected AssetBundleCreateRequest request;

		public readonly IResourceProvider provider;
		public readonly ResourceOptions options;
		public readonly AssetUrl url;

		static AssetBundleMemoryRequest()
		{
			ResourceFactory.SubmitFactory( ( x, y, z ) => ( new AssetBundleMemoryRequest( x, y, z ) ) );
		}

		public AssetBundleMemoryRequest( IResourceProvider provider, ResourceOptions options, AssetUrl url )
		{
			this.url = url;
			this.options = options;
			this.provider = provider;
		}

		public override AssetUri Uri { get { return this.options.uri; } }

		public override AssetUrl Url { get { return this.url; } }

		public override Type ResourceType { get { return this.options.systemType; } }

		public override IResourceProvider Provider { get { return this.provider; } }

		public override object AsObject()
		{
			return resource;
		}

		public void UseByteArrayDependency( IResourceHandle value )
		{
			SubmitDependency( value );
		}

		/// <summary>
		/// Bytes set here take precedence over any dependency, since ExecuteRequest consults the
		/// dependency only when this is null.
		/// </summary>
		public void UseByteArray( byte[] value )
		{
			bytes = value;
		}

		protected override bool CanRetryRequest( bool async )
		{
			return true;
		}

		protected override float GetProgress()
		{
			if( request == null )
				return 0.0f;
			if( request.isDone )
				return 1.0f;

			float v = request.progress;
			return v < 0.99f ? v : 0.99f;
		}

		protected override ResourceAsyncState ExecuteRequest( bool async )
		{
			if( bytes == null )
			{
				var handle = dependencies[0] as IResourceHandle;
				if( handle == null )
				{
					error = "No dependency that provides asset bytes!";
					return ResourceAsyncState.Done;
				}
				bytes = handle.AsByteArray();
			}

			// Dependencies are released once the bytes are in hand, whether or not those bytes
			// turn out to be usable.
			ClearDependencies();
			// A null or zero-length array ends the request with a text error before any call into
			// Unity.
			if( bytes == null || bytes.Length < 1 )
			{
				bytes = null;
				error = "Byte array is empty or does not exist!";
				return ResourceAsyncState.Done;
			}

			isAsync = async;
			try
			{
				if( async )
				{
					request = AssetBundle.LoadFromMemoryAsync( bytes );
					return ResourceAsyncState.Active;
				}

				resource = AssetBundle.LoadFromMemory( bytes );
				return ResourceAsyncState.Done;
			}
			catch( Exception ex )
			{
				// An exception from the Unity load is stored as the error, and the request ends as
				// Done.
				error = ex;
				return ResourceAsyncState.Done;
			}
			finally
			{
				// The finally block runs on every return path, so this reference is dropped
				// whether the load succeeded, is pending, or threw.
				bytes = null;
			}
		}

		protected override ResourceStatus Retrieve()
		{
			if( error != null )
				return ResourceStatus.Error;

			if( isAsync )
			{
				resource = request.assetBundle;
				request = null;
			}

			if( resource == null )
			{
				error = ResourceError.ERR_ASSET_BUNDLE_PARSE;
				return ResourceStatus.Error;
			}

			return ResourceStatus.Success;
		}

		protected override void OnDependencyUpdate( IResourceHandle dependency )
		{
		}

		protected override void Free()
		{
			ResourceUtility.Unload( ref resource );
			request = null;
			bytes = null;
		}
	}
}
