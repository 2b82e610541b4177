/*
 * Resolves an asset by file path, with no dependencies and no asynchronous stage. ExecuteRequest
 * calls GetAssetByPath once, and Retrieve turns its object and error into a status. Progress is
 * always reported as complete, retries are allowed only for synchronous requests, and Free unloads
 * whatever object was returned.
 */
using System.IO;
using System.Collections.Generic;
using System;

using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.ResourceSystem
{
    public class EditorResourceRequest : ResourceHandle
    {
        protected Object resource;

        public readonly AssetUrl url;

        public readonly ResourceOptions options;

        public readonly IResourceProvider provider;

        /// <summary>
        /// A null systemType defaults to UnityEngine.Object, so ResourceType is never null.
        /// </summary>
        public EditorResourceRequest(IResourceProvider provider, ResourceOptions options, AssetUrl url)
        {
            this.url = url;
            this.options = options;
            this.provider = provider;

            if (this.options.systemType == null) {
                this.options.systemType = typeof(Object);
            }
        }

        public override AssetUri Uri
        {
            get { return options.uri;}
        }

        public override AssetUrl Url
        {
            get { return url;}
        }

        public override System.Type ResourceType
        {
            get { return options.systemType; }
        }

        public override IResourceProvider Provider
        {
            get { return provider;}
        }

        public override object AsObject()
        {
            return resource;
        }

        public override bool CanRetry(bool async)
        {
            return !async;
        }

        protected override float GetProgress()
        {
            return 1f;
        }

        /// <summary>
        /// Completes in a single call in both modes; error comes straight from GetAssetByPath.
        /// </summary>
        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            resource = GetAssetByPath(url, options.systemType, out error);
            return ResourceAsyncState.Done;
        }

        public override int GatherDependencies(IList<ResourceDependency> buffer)
        {
            return 0;
        }

        protected override bool AreDependenciesReady()
        {
            return true;
        }

        /// <summary>
        /// An error from GetAssetByPath wins; a null object with no error becomes
        /// ERR_FILE_NOT_EXIST, so Success requires a non-null resource.
        /// </summary>
        protected override ResourceStatus Retrieve()
        {
            if (error != null) {
                return ResourceStatus.Error;
            }

            if (resource != null) {
                return ResourceStatus.Success;
            }

            error = ResourceError.ERR_FILE_NOT_EXIST;
            return ResourceStatus.Error;
        }

        protected override void Free()
        {
            ResourceUtility.Unload(ref resource);
        }

        /// <summary>
        /// Returns null in both branches and sets error to a message that depends on whether
        /// url.directory exists on disk. The systemType default is applied before that check.
        /// </summary>
        public static Object GetAssetByPath(AssetUrl url, Type systemType, out object error) {
            if(systemType == null) {
                systemType = typeof(Object);
            }

            if(!Directory.Exists(url.directory)) {
                error =  "Directory not exist!";
                return null;
            }
            error = "You can request resource only in editor!";
            return null;
        }

        /// <summary>
        /// Normalizes a path in place: backslashes become forward slashes, then doubled slashes are
        /// collapsed until none remain. For example, a path with two backslashes between a and b
        /// becomes a//b and then a/b. The loop is needed because a single Replace turns /// into
        /// //.
        /// </summary>
        static void FixAssetPath(ref string assetPath)
        {
            
            var sepIndex = assetPath.IndexOf('\\');
            if(sepIndex >= 0) {
                assetPath = assetPath.Replace('\\', '/');
            }
            
            while(assetPath.IndexOf("//", StringComparison.OrdinalIgnoreCase) >= 0) {
                assetPath = assetPath.Replace("//", "/");
            }
        }
    }
}
