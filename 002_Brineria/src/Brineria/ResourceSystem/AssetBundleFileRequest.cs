/*
 * Loads an AssetBundle from a file on disk, taking the path either from its own url or from a
 * WebFileRequest dependency. ExecuteRequest finds the path and may move the file into the asset
 * cache. It then starts a synchronous or asynchronous load. Retrieve collects the bundle and turns
 * a null result into a parse error, and Free unloads it. The static constructor registers a
 * creation delegate with ResourceFactory.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	public class AssetBundleFileRequest : DependentHandle
	{
		protected string actualPath;
		protected AssetBundle resource;
		protected AssetBundleCreateRequest request;

		public readonly IResourceProvider provider;
		public readonly ResourceOptions options;
		public readonly AssetUrl url;

		/// <summary>
		/// Registration happens when the type is first used, since C# runs a static constructor at
		/// that point.
		/// </summary>
		static AssetBundleFileRequest()
		{
			ResourceFactory.SubmitFactory( ( x, y, z ) => ( new AssetBundleFileRequest( x, y, z ) ) );
		}

		public AssetBundleFileRequest( IResourceProvider provider, ResourceOptions options, AssetUrl url )
		{
			this.url = url;
			this.options = options;
			this.provider = provider;
		}

		public override AssetUri Uri { get { return this.options.uri; } }

		public override AssetUrl Url { get { return this.url; } }

		public override Type ResourceType { get { return this.options.systemType; } }

		public override IResourceProvider Provider { get { return this.provider; } }

		/// <summary>
		/// Makes the given download the source of the bundle path: ExecuteRequest reads its text in
		/// place of url and then detaches it.
		/// </summary>
		public void UseFileDependency( WebFileRequest file )
		{
			SubmitDependency( file );
		}

		protected override bool CanRetryRequest( bool async )
		{
			return true;
		}

		public override object AsObject()
		{
			return resource;
		}

		protected override ResourceAsyncState ExecuteRequest( bool async )
		{
			// File:///var/mobile/Containers/Data/Application/45E09CDB-9A88-452C-8900-90A3616C2456/Library/Caches/baa.cache/993227F7801363BDFC3F26342E9665E4/kits/main-711060.unity3d
			var file = dependencies[0] as IResourceHandle;
			// If the first dependency slot holds no usable handle, the path comes from url itself.
			// Otherwise the dependency's text is the path, and the dependency is removed so it is
			// no longer tracked.
			if( file == null )
			{
				actualPath = url.AsText( true, true, true, true, true, true );
			}
			else
			{
				RemoveDependency( file );
				actualPath = file.AsText();
			}

			if( !System.IO.File.Exists( actualPath ) )
			{
				error = ResourceError.ERR_FILE_NOT_EXIST;
				return ResourceAsyncState.Done;
			}

			// When caching is on, the file is moved under the cache key and actualPath becomes the
			// path the cache hands back. A non-null Info then stops the load below.
			if( options.SaveToCache )
			{
				var cache = options.cache ?? AssetCacheSystem.AssetsCache;
				var result = cache.MoveFile( options.GetCacheKey(), actualPath, false, out actualPath );
				error = result.Info;
			}

			if( error != null )
				return ResourceAsyncState.Done;

			if( async )
			{
				request = AssetBundle.LoadFromFileAsync( actualPath );
				return ResourceAsyncState.Active;
			}

			resource = AssetBundle.LoadFromFile( actualPath );
			return ResourceAsyncState.Done;
		}

		protected override float GetProgress()
		{
			if( request == null )
				return 0.0f;
			if( request.isDone )
				return 1.0f;

			float v = request.progress;
			// Progress is capped at 0.99 until isDone, so 1.0 is reported only once the load
			// finishes; a raw 0.995 reads as 0.99.
			return v < 0.99f ? v : 0.99f;
		}

		protected override ResourceStatus Retrieve()
		{
			if( error != null )
				return ResourceStatus.Error;

			// After an async load, the bundle is taken from the pending request, which is then
			// cleared.
			if( request != null )
			{
				resource = request.assetBundle;
				request = null;
			}

			if( resource == null )
			{
				error = ResourceError.ERR_ASSET_BUNDLE_PARSE;
				return ResourceStatus.Error;
			}

			if( error != null )
				return ResourceStatus.Error;

			return ResourceStatus.Success;
		}

		protected override void OnDependencyUpdate( IResourceHandle dependency )
		{
		}

		protected override void Free()
		{
			request = null;
			ResourceUtility.Unload( ref resource );
		}
	}
}
