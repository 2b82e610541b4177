/*
 * Loads an object through Unity's Resources API from a path built once from the url. Synchronous
 * runs call Resources.Load directly; async runs start Resources.LoadAsync and leave Retrieve to
 * collect request.asset. If no object of the requested type is found, both paths try the same path
 * again as an ISymLink. Retrieve then records in AssetCacheSystem.Requests whether the url
 * resolved.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.ResourceSystem
{
    public class UnityResourceRequest : ResourceHandle
    {
        protected string path;

        protected ResourceRequest request;

        protected Object resource;

        public readonly AssetUrl url;

        public readonly ResourceOptions options;

        public readonly IResourceProvider provider;

        static UnityResourceRequest() {
            ResourceFactory.SubmitFactory<UnityResourceRequest>((x, y, z) => new UnityResourceRequest(x, y, z));
        }

        /// <summary>
        /// A null systemType defaults to UnityEngine.Object, so the Resources calls always get a
        /// type.
        /// </summary>
        public UnityResourceRequest(IResourceProvider provider, ResourceOptions options, AssetUrl url) {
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

        /// <summary>
        /// Computes the path text on first access and reuses it for the symlink fallback in
        /// Retrieve.
        /// </summary>
        protected string LazyPath {
            get {
                if (path != null) {return path;}
                path = url.AsText(false, false, true, true, false, true);
                return path;
            }
        }

        public override bool CanRetry(bool async)
        {
            return true;
        }

        public override object AsObject()
        {
            return ResourceUtility.Resolve(resource, options.Symlinks);
        }

        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            if (async) {
                request = Resources.LoadAsync(LazyPath, options.systemType);
                if (request.isDone) { return ResourceAsyncState.Done;}
                return ResourceAsyncState.Active;
            }

            resource = GetResourceOrSymLink(LazyPath, options.systemType);
            return ResourceAsyncState.Done;
        }

        protected override bool AreDependenciesReady()
        {
            return true;
        }

        /// <summary>
        /// Unlike the bundle handles, progress is not capped; request.progress is returned as is
        /// while the load runs.
        /// </summary>
        protected override float GetProgress() {
            return request == null ? 0f : (request.isDone ? 1f : request.progress);
        }

        /// <summary>
        /// Clears request after reading it, so a second Retrieve keeps the existing resource. The
        /// existence flag is written on success and on failure alike.
        /// </summary>
        protected override ResourceStatus Retrieve()
        {
            if (request != null) {
                resource = request.asset;
                if (resource == null) {
                    resource = LoadSymLink(LazyPath);
                }
                request = null;
            }

            if (resource == null) {
                error = ResourceError.ERR_FILE_NOT_EXIST;
            }

            AssetCacheSystem.Requests.ModifyExistence(url, error == null);

            return error != null ? ResourceStatus.Error : ResourceStatus.Success;
        }

        protected override void Free()
        {
            ResourceUtility.Unload(ref resource);
            request = null;
        }

        protected static Object LoadSymLink(string path) {
            return Resources.Load(path, typeof(ISymLink));
        }

        /// <summary>
        /// Tries the requested type first, then the same path as ISymLink, and returns null if
        /// neither loads.
        /// </summary>
        protected static Object GetResourceOrSymLink(string path, System.Type systemType) {
            var result = Resources.Load(path, systemType);
            if (result == null) {
                result = Resources.Load(path, typeof(ISymLink));
            }
            return result;
        }
    }
}
