/*
 * Loads one asset out of an asset bundle held by a parent resource, either directly or through an
 * async bundle request. ExecuteRequest gets the parent's bundle, picks the entry name with
 * SelectName and stores it in url.fragment, then loads the asset or starts LoadAssetAsync.
 * Retrieve reads the async result, falls back to a symlink entry, and drops the bundle and request
 * references. Free releases the loaded object, and AsObject hands it out through
 * ResourceUtility.Resolve with the options' Symlinks value.
 */
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class AssetOfBundle : NestedResource
    {
        protected AssetUrl url;

        protected Object resource;

        protected AssetBundle bundle;

        protected AssetBundleRequest request;

        public readonly ResourceOptions options;

        public readonly IResourceProvider provider;

        /// <summary>
        /// A null options.systemType is replaced by UnityEngine.Object, so the load calls and
        /// ResourceType always have a type to pass.
        /// </summary>
        public AssetOfBundle(IResourceProvider provider, ResourceOptions options)
        {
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
            // Returns options.systemType, like the other handles.
            get { return options.systemType; }
        }

        public override IResourceProvider Provider
        {
            get { return provider;}
        }

        public override object AsObject()
        {
            return ResourceUtility.Resolve(resource, options.Symlinks);
        }

        protected override bool CanExecuteRequest(bool async)
        {
            return true;
        }

        /// <summary>
        /// Both error exits return Done with error set, so Retrieve sees the error and reports
        /// Error without reading any load result.
        /// </summary>
        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            bundle = parent.AsAssetBundle();
            if (bundle == null) {
                error = ResourceError.ERR_PARENT_VOID;
                return ResourceAsyncState.Done;
            }

            if (!SelectName(bundle, options.uri, out url.fragment)) {
                error = ResourceError.ERR_ASSET_RESOLVE_NAME;
                return ResourceAsyncState.Done;
            }

            // In async mode resource stays null here and Retrieve fills it from request.asset, so
            // Retrieve must run after this call.
            if (async) {
                request = bundle.LoadAssetAsync(url.fragment, options.systemType);
                if (request.isDone) { return ResourceAsyncState.Done;}
                return ResourceAsyncState.Active;
            }

            resource = ResourceUtility.LoadAssetOrSymLink(bundle, url.fragment, options.systemType);
            
            if (resource == null) {
                error = ResourceError.ERR_ASSET_LOAD;
            }
            return ResourceAsyncState.Done;
        }

        /// <summary>
        /// Progress is capped at 0.99 until the request reports isDone, so 1 always means finished;
        /// a request reporting progress 1.0 that is not yet done returns 0.99.
        /// </summary>
        protected override float GetProgress() {
            if (request == null) {
                return 0f;
            }

            if (request.isDone) {
                return 1f;
            }

            float result = request.progress;
            return result < 0.99f ? result : 0.99f;
        }

        /// <summary>
        /// On the sync path request is null and resource already holds the load result, so only the
        /// null check applies.
        /// </summary>
        protected override ResourceStatus Retrieve()
        {
            if (error == null) {
                if (request != null) {
                    if (request != null) {resource = request.asset;}
                    if (resource == null) {
                        resource = ResourceUtility.LoadSymLink(bundle, url.fragment);
                    }
                }
                if (resource == null) {
                    error = ResourceError.ERR_ASSET_LOAD;
                }
            }
            // The bundle and request references are dropped on success and on error alike.
            bundle = null;
            request = null;
            return error != null ? ResourceStatus.Error : ResourceStatus.Success;
        }

        protected override void Free()
        {
            bundle = null;
            request = null;
            ResourceUtility.Unload(ref resource);
        }

        /// <summary>
        /// Tries up to three candidate names and returns the first one the bundle contains: the
        /// AsText(false, true, true) form when the uri has an extension, then the bare filename,
        /// then the AsText(true, true, true) form when it has a directory. On no match, name is
        /// null and the result is false.
        /// </summary>
        static bool SelectName(AssetBundle bundle, AssetUri uri, out string name)
        {
            if (uri.HasExtension()) {
                name = uri.AsText(false, true, true);
                if (bundle.Contains(name)) {
                    return true;
                }
            }

            name = uri.filename;
            if (bundle.Contains(name)) {
                return true;
            }

            if (uri.HasDirectory()) {
                name = uri.AsText(true, true, true);
                if (bundle.Contains(name)) {
                    return true;
                }
            }

            name = null;
            return false;
        }
    }
}
