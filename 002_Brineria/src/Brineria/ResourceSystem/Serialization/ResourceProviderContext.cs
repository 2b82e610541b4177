/*
 * A serializable record of one resource provider: its kind as a ProviderType plus a small list of
 * name-value settings. Serialize classifies a live provider and records the single setting its
 * kind needs: a streaming directory, a pack path, a URL or a proxy name. ToObject reverses this,
 * building a new provider or returning a shared default, and reads each setting by name through
 * GetValue. CreateProvider builds a provider of a given kind with no settings at all.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.ResourceSystem.Serialization
{
    [Serializable]
    public class ResourceProviderContext
    {
        #region ProviderType enum

        /// <summary>
        /// Unity stores enum fields by number, so changing a value here makes saved contexts load
        /// as a different kind.
        /// </summary>
        public enum ProviderType
        {
            Unknown = 0,

            // resourceful:
            Resources = 1,
            FileOfCache = 2,
            Remote = 3,

            // binary pack:
            StreamingAssets = 4,
            FileOfPackCache = 5,

            // all:
            Proxy = 6,

            StreamingAssetsPack = 7
        }

        #endregion ProviderType enum

        private static Dictionary<string, int> bus;

        public ProviderType type;
        public ContextProperty[] properties;

        public ResourceProviderContext()
        {
        }

        public ResourceProviderContext(IResourceProvider instance)
        {
            Serialize(instance);
        }

        public void Serialize(IResourceProvider instance)
        {
            // The type is worked out first, so the as cast in each case below matches the
            // provider's class.
            type = GetProviderType(instance);
            // Cleared first, so kinds with no case below (Resources, FileOfCache, FileOfPackCache
            // and Unknown) end with null properties.
            properties = null;
            switch (type)
            {
                // streaming assets
                case ProviderType.StreamingAssets:
                    var streaming = instance as StreamingAssetsProvider;
                    properties = new[]
                    {
                        new ContextProperty("directory", streaming.DirectoryPath)
                    };
                    break;
                case ProviderType.StreamingAssetsPack:
                    var binary = instance as StreamingAssetsPackProvider;
                    properties = new[] {new ContextProperty("path", binary.BinaryPackPath)};
                    break;
                // remote:
                case ProviderType.Remote:
                    var remote = instance as RemoteResourceProvider;
                    var url = remote.BaseUrl;
                    // Stored as text; ToObject turns it back into a URL with AssetUrl.Parse.
                    properties = new[] {new ContextProperty("url", url.AsText())};
                    break;
                case ProviderType.Proxy:
                    var proxy = instance as ProxyProvider;
                    properties = new[] {new ContextProperty("name", proxy.name)};
                    break;
            }
        }

        public IResourceProvider ToObject()
        {
            switch (type)
            {
                // all:
                case ProviderType.Resources:
                    // The shared default instance is returned, not a new one.
                    return UnityResourceProvider.Default;

                // streaming assets
                case ProviderType.StreamingAssets:
                    var path = GetValue("directory");
                    // A missing or empty directory maps to the shared Root provider.
                    if (string.IsNullOrEmpty(path)) return StreamingAssetsProvider.Root;
                    return new StreamingAssetsProvider(path);

                // remote:
                case ProviderType.FileOfCache:
                    return new FileOfCacheProvider();

                // pack:
                case ProviderType.FileOfPackCache:
                    // No path is stored for this kind; the cache is always taken for the default
                    // packs cache path.
                    var cache =
                        AssetCacheSystem.CacheFactory.GetPackCache<CacheUri>(ResourceUtility
                            .DefaultPacksCachePath);
                    return new FileOfPackCacheProvider(cache);

                case ProviderType.StreamingAssetsPack:
                    return new StreamingAssetsPackProvider(GetValue("path"));
                // remote:
                case ProviderType.Remote:
                    var url = GetValue("url");
                    AssetUrl assetUrl;
                    // Without a url property, the URL is assembled from separate host, directory
                    // and scheme properties, which Serialize itself never writes. A scheme of
                    // resources becomes res, and any other scheme goes through
                    // AssetUrlScheme.GetScheme.
                    if (string.IsNullOrEmpty(url))
                    {
                        assetUrl = new AssetUrl
                        {
                            host = GetValue("host"),
                            directory = GetValue("directory")
                        };
                        var scheme = GetValue("scheme");
                        switch (scheme)
                        {
                            case "resources":
                                assetUrl.scheme = "res";
                                break;

                            default:
                                AssetUrlScheme.GetScheme(scheme, out assetUrl.scheme);
                                break;
                        }
                    }
                    else
                    {
                        assetUrl = AssetUrl.Parse(url);
                    }

                    return new RemoteResourceProvider(assetUrl);
                case ProviderType.Proxy:
                    var name = GetValue("name");
                    return new ProxyProvider {name = name};

                default:
                    // Unknown kinds give null, which ResourceProviderProfileContext.ToObject
                    // skips.
                    return null;
            }
        }

        public void Clear()
        {
            type = ProviderType.Unknown;
            properties = null;
        }

        protected string GetValue(string name)
        {
            // A null array and a missing name both give null; names match exactly and
            // case-sensitively, and the first match wins.
            if (properties == null) return null;
            for (int i = 0, n = properties.Length; i < n; ++i)
            {
                if (string.Equals(name, properties[i].name)) return properties[i].value;
            }
            return null;
        }

        public static ProviderType GetProviderType(IResourceProvider provider)
        {
            // Checks run in this order and the first match decides the kind; an unrecognized
            // provider, or null, is Unknown.
            if (provider is UnityResourceProvider) return ProviderType.Resources;

            if (provider is StreamingAssetsProvider) return ProviderType.StreamingAssets;
            if (provider is FileOfCacheProvider) return ProviderType.FileOfCache;
            if (provider is FileOfPackCacheProvider) return ProviderType.FileOfPackCache;
            if (provider is StreamingAssetsPackProvider) return ProviderType.StreamingAssetsPack;
            if (provider is RemoteResourceProvider) return ProviderType.Remote;
            if (provider is ProxyProvider) return ProviderType.Proxy;

            return ProviderType.Unknown;
        }

        /// <summary>
        /// Unlike ToObject, each provider here starts with null or default settings; Resources
        /// still returns the shared default.
        /// </summary>
        public static IResourceProvider CreateProvider(ProviderType type)
        {
            switch (type)
            {
                case ProviderType.Resources:
                    return UnityResourceProvider.Default;

                case ProviderType.StreamingAssets:
                    return new StreamingAssetsProvider((string) null);

                case ProviderType.FileOfCache:
                    return new FileOfCacheProvider();

                case ProviderType.FileOfPackCache:
                    return new FileOfPackCacheProvider(null);

                case ProviderType.StreamingAssetsPack:
                    return new StreamingAssetsPackProvider(null);

                case ProviderType.Remote:
                    return new RemoteResourceProvider(default(AssetUrl));

                case ProviderType.Proxy:
                    return new ProxyProvider();

                default:
                    return null;
            }
        }
    }
}
