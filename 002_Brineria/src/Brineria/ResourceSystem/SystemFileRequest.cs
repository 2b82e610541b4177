/*
 * Reads a local file as raw bytes or as text, chosen by the requested system type, and can copy
 * the result into an asset cache. The static constructor registers a factory with ResourceFactory,
 * which happens the first time the class is touched. ExecuteRequest builds the path once, checks
 * that the file exists, reads the whole file synchronously, and records the type code that
 * Retrieve uses to pick the cache write. Free resets that code, the path and the contents, so a
 * later run recomputes them.
 */
using System;
using System.IO;

namespace Brineria.ResourceSystem
{
    public class SystemFileRequest : ResourceHandle
    {
        /// <summary>
        /// Type codes returned by GetTypeID; zero means the requested type is neither byte[] nor
        /// string.
        /// </summary>
        const int UNKNOWN_TYPE = 0;
        const int BYTE_ARRAY_TYPE = 1;
        const int TEXT_TYPE = 2;

        /// <summary>
        /// Fixed error objects assigned to error, so the same instance is reused for every failure
        /// of one kind.
        /// </summary>
        static readonly System.Object NOT_EXIST_ERROR = "File not exist!";
        static readonly System.Object FAIL_READ_ERROR = "Fail to read file!";
        static readonly System.Object UNKNOWN_TYPE_ERROR = "Unknown type of file contents!";

        protected int typeID;
        
        protected string path;

        protected object resource;
        
        public readonly AssetUrl url;

        public readonly ResourceOptions options;
        
        public readonly IResourceProvider provider;

        static SystemFileRequest() {
            ResourceFactory.SubmitFactory<SystemFileRequest>((x, y, z) => new SystemFileRequest(x, y, z));
        }

        public SystemFileRequest(IResourceProvider provider, ResourceOptions options, AssetUrl url) {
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
        /// Builds the file path from the url on first use and keeps it until Free clears it.
        /// </summary>
        protected string LazyPath {
            get {
                if (path != null) {return path;}
                path = url.AsText(false, true, true, true, true, true);
                return path;
            }
        }

        public override bool CanRetry(bool async)
        {
            return !async;
        }

        public override object AsObject()
        {
            return resource;
        }

        /// <summary>
        /// Every branch returns Done, so this handle completes within one call even when async is
        /// requested; exceptions from the File reads are not caught here.
        /// </summary>
        protected override ResourceAsyncState ExecuteRequest(bool async)
        {
            var path = LazyPath;
            if (!File.Exists(path)) {
                error = NOT_EXIST_ERROR;
                return ResourceAsyncState.Done;
            }

            var type = options.systemType;
            typeID = GetTypeID(type);
            switch (typeID) {
                case UNKNOWN_TYPE: {
                        error = UNKNOWN_TYPE_ERROR;
                        return ResourceAsyncState.Done;
                    }

                case BYTE_ARRAY_TYPE: {
                        resource = File.ReadAllBytes(path);
                        break;
                    }

                case TEXT_TYPE: {
                        resource = File.ReadAllText(path);
                        break;
                    }
            }

            // Reached only after the byte or text case has run.
            if (resource == null) {
                error = FAIL_READ_ERROR;
                return ResourceAsyncState.Done;
            }

            return ResourceAsyncState.Done;
        }

        protected override bool AreDependenciesReady()
        {
            return true;
        }

        protected override float GetProgress()
        {
            return 0f;
        }

        /// <summary>
        /// Caching uses options.cache when set and otherwise the shared AssetsCache, keyed by
        /// options.GetCacheKey(). The typeID from ExecuteRequest selects the byte or string
        /// overload.
        /// </summary>
        protected override ResourceStatus Retrieve()
        {
            if (error != null) {
                return ResourceStatus.Error;
            }

            if (options.SaveToCache) {
                var cache = options.cache;
                if (cache == null) {
                    cache = AssetCacheSystem.AssetsCache;
                }

                var key = options.GetCacheKey();
                switch(typeID) {
                    case BYTE_ARRAY_TYPE: {
                            cache.SaveFile(key, resource as byte[], false);
                            break;
                       }

                    case TEXT_TYPE: {
                            cache.SaveFile(key, resource as string, false);
                            break;
                        }
                }
            }

            return ResourceStatus.Success;
        }

        protected override void Free()
        {
            typeID = UNKNOWN_TYPE;
            path = null;
            resource = null;
        }

        /// <summary>
        /// A null type falls through to UNKNOWN_TYPE, which ExecuteRequest turns into
        /// UNKNOWN_TYPE_ERROR.
        /// </summary>
        protected virtual int GetTypeID(Type systemType) {
            if (systemType == typeof(byte[])) { return BYTE_ARRAY_TYPE;}
            if (systemType == typeof(string)) { return TEXT_TYPE;}
            return UNKNOWN_TYPE;
        }
    }
}
