/*
 * Nested handle for a scene held in a parent asset bundle. ExecuteRequest only checks that the
 * parent yields a bundle, failing with ERR_PARENT_VOID otherwise, and it always finishes in one
 * step. AsObject always returns null, and Free clears the request and passes the stored bundle
 * reference to ResourceUtility.Unload.
 */
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class SceneOfBundle : NestedResource
    {
        protected AssetUrl url;
        
        protected AssetBundle bundle;
        
        protected AssetBundleRequest request;
        
        public readonly ResourceOptions options;
        
        public readonly IResourceProvider provider;

        /// <summary>
        /// A null systemType defaults to UnityEngine.Object, as in the asset handle.
        /// </summary>
        public SceneOfBundle(IResourceProvider provider, ResourceOptions options)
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
            get { return options.systemType; }
        }

        public override IResourceProvider Provider
        {
            get { return provider;}
        }

        public override object AsObject()
        {
            return null;
        }

        protected override bool CanExecuteRequest(bool async)
        {
            return true;
        }

        /// <summary>
        /// Completes in one step in both modes. The bundle is kept in the field so that Free can
        /// hand it to ResourceUtility.Unload.
        /// </summary>
        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            bundle = parent.AsAssetBundle();
            if (bundle == null) {
                error = ResourceError.ERR_PARENT_VOID;
                return ResourceAsyncState.Done;
            }

            return ResourceAsyncState.Done;
        }

        /// <summary>
        /// Reports 0 with no request, and caps progress at 0.99 until the request is done.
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
        /// Success here only means the parent bundle was found.
        /// </summary>
        protected override ResourceStatus Retrieve()
        {
            return error != null ? ResourceStatus.Error : ResourceStatus.Success;
        }

        protected override void Free()
        {
            request = null;
            ResourceUtility.Unload(ref bundle);
        }
    }
}
