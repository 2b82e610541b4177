using System;

using UnityEngine;
using BRARIMEX;
using BRARIMEX.IO;

namespace Brineria.ResourceSystem
{
    public class WWWRequest : ResourceHandle
    {
        /// <summary>
        /// Type codes from GetTypeID; zero means the requested type has no conversion in
        /// GetResourceOfWWW.
        /// </summary>
        const int UNKNOWN_TYPE = 0;
        const int BYTE_ARRAY_TYPE = 1;
        const int TEXT_TYPE = 2;
        const int ASSETBUNDLE_TYPE = 3;
        const int TEXTURE2D_TYPE = 4;

        protected WWW www;

        protected object resource;
        
        public readonly AssetUrl url;
        
        public readonly ResourceOptions options;
        
        public readonly IResourceProvider provider;

        static WWWRequest() {
            ResourceFactory.SubmitFactory<WWWRequest>((x, y, z) => new WWWRequest(x, y, z));
        }

        public WWWRequest(IResourceProvider provider, ResourceOptions options, AssetUrl url) {
            this.url = url;
            this.options = options;

            this.provider = provider;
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
        /// Retries are allowed only for async requests, the reverse of the file and editor handles.
        /// </summary>
        public override bool CanRetry(bool async)
        {
            return async;
        }

        public override object AsObject()
        {
            return resource;
        }

        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            var url = CreateWebUrl(this.url);
            www = WebUtility.CreateWWW(url);
            return ResourceAsyncState.Active;
        }

        protected override bool AreDependenciesReady()
        {
            return true;
        }

        protected override float GetProgress() {
            if (www.isDone) {
                return 1f;
            }

            error = www.error;
            float result = www.progress;
            return result < 0.99f ? result : 0.99f;
        }

        protected override ResourceStatus Retrieve()
        {
            resource = GetResourceOfWWW(www, options.systemType, out error);
            if (error == null) {
                if (options.SaveToCache) {
                    var cache = AssetCacheSystem.AssetsCache;
                    var key = options.GetCacheKey();
                    cache.SaveFile(key, www.bytes, false);
                }
            }
            www.Dispose();
            www = null;
            return error != null ? ResourceStatus.Error : ResourceStatus.Success;
        }

        /// <summary>
        /// Disposes the WWW if Free runs before Retrieve has released it.
        /// </summary>
        protected override void Free()
        {
            if (www != null) {
                www.Dispose();
            }

            ResourceUtility.Unload(ref resource);
            www = null;
            resource = null;
        }

        /// <summary>
        /// Writes the url into a MemoryWriter from MemoryWriter.Get with every flag set, escapes
        /// its data and size through WebUtility.Escape, and returns the text; the using block
        /// disposes the writer.
        /// </summary>
        protected string CreateWebUrl(AssetUrl value) {
            using(var memory = MemoryWriter.Get()) {
                value.WriteTo(memory, true, true, true, true, true, true);
                WebUtility.Escape(ref memory.data, ref memory.size);
                return memory.AsText();
            }
        }

        /// <summary>
        /// Maps the requested type to a code by exact type match, so a subclass or null gives
        /// UNKNOWN_TYPE.
        /// </summary>
        protected virtual int GetTypeID(System.Type systemType) {
            if (systemType == typeof(AssetBundle)) {return ASSETBUNDLE_TYPE;}
            if (systemType == typeof(byte[])) {return BYTE_ARRAY_TYPE;}
            if (systemType == typeof(string)) {return TEXT_TYPE;}
            if (systemType == typeof(Texture2D)) {return TEXTURE2D_TYPE;}
            return UNKNOWN_TYPE;
        }

        /// <summary>
        /// A WWW error returns null with that error before any type check; an unsupported type
        /// produces an error message that names the type.
        /// </summary>
        protected virtual object GetResourceOfWWW(WWW www, System.Type type, out object error) {
            error = www.error;

            if (error != null) {return null;}

            var typeID = GetTypeID(type);

            switch(typeID) {
                case (BYTE_ARRAY_TYPE): {
                        return www.bytes;
                    }
                case (TEXT_TYPE): {
                        return www.text;
                    }

                case (ASSETBUNDLE_TYPE): {
                        return www.assetBundle;
                    }

                case (TEXTURE2D_TYPE): {
                        return www.textureNonReadable;
                    }

                default: {
                        error = "Can't retrieve contents from WWW request by type: " + type;
                        return null;
                    }
            }
        }
    }
}
