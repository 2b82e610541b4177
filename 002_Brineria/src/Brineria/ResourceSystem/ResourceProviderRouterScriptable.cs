/*
 * A Unity asset that holds a ResourceProviderRouter and its serialized form, and picks which
 * router the asset system uses. GetOrDefault loads the asset from Resources, trying a
 * platform-specific name first. If nothing is found, it falls back to a built-in default that uses
 * only Unity's Resources provider. Every load rebuilds the router from the saved context.
 * InitializeAssetSystem makes the found router active, hands its packs and resource profiles to
 * AssetSystem, and starts provider initialization, whose future is cached until the next rebuild.
 */
using Brineria.ResourceSystem.Serialization;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class ResourceProviderRouterScriptable : ScriptableObject, IResourceProviderSequence
    {
        /// <summary>
        /// Router most recently made current by InitializeAssetSystem; read through Active.
        /// </summary>
        protected static ResourceProviderRouterScriptable active;
        /// <summary>
        /// Fallback that GetOrDefault creates when no asset is found, then reuses.
        /// </summary>
        protected static ResourceProviderRouterScriptable Default;
        public ResourceProviderRouterContext context;
        protected IFuture initPromise;
        public readonly ResourceProviderRouter router;

        public ResourceProviderRouterScriptable()
        {
            router = new ResourceProviderRouter();
        }

        public static ResourceProviderRouterScriptable Active => active;

        public static IFuture InitializeAssetSystem(string name = null)
        {
            var provider = GetOrDefault(name);
            if (provider == null) return Promise.Resolve();
            active = provider;
            AssetSystem.PackProviders = provider.router.packsProfile;
            AssetSystem.ResourceProviders = provider.router.resourceProfile;
            return provider.InitializeProviders();
        }

        public static ResourceProviderRouterScriptable GetOrDefault(string name = null)
        {
            // With no name given and a platform named P, this looks for
            // providers/resource-provider-P first, then providers/resource-provider.
            if (string.IsNullOrEmpty(name)) name = "providers/resource-provider";
            ResourceProviderRouterScriptable provider;

            var platform = ResourcePlatform.GetPlatform();
            if (platform != null)
            {
                provider = GetByPath(name + "-" + ResourcePlatform.GetPlatform().name);
                if (provider) return provider;
            }

            provider = GetByPath(name);
            if (provider != null) return provider;
            // Unity's object truth test treats a destroyed instance as missing, so in that case
            // the default is created again.
            if (Default) return Default;

            Default = CreateInstance<ResourceProviderRouterScriptable>();
            var prof = new ResourceProviderProfile {name = "default"};
            prof.queue.Add(UnityResourceProvider.Default);
            Default.router.resourceProfile = prof;

            return Default;
        }

        private static ResourceProviderRouterScriptable GetByPath(string path)
        {
            var provider = Resources.Load<ResourceProviderRouterScriptable>(path);
            if (provider == null) return null;
            // Each load clears and rebuilds the router from the saved context, which also drops
            // any cached initialization future.
            provider.Deserialize();
            return provider;
        }

        /// <summary>
        /// Initialization runs once per load of the router. Later calls get the same future, even while it is still
        /// pending.
        /// </summary>
        public IFuture InitializeProviders()
        {
            if (initPromise != null) return initPromise;

            var all = DynamicArray<IFuture>.Get();
            if (router.packsProfile != null) all.Add(router.packsProfile.InitializeProviders());
            if (router.resourceProfile != null) all.Add(router.resourceProfile.InitializeProviders());
            // Waits on whichever profiles exist; the pooled list is disposed as soon as the
            // combined future is built.
            initPromise = Promise.All(all);
            all.Dispose();
            return initPromise;
        }

        public IResourceProvider GetProvider(ResourceOptions options, int index)
        {
            return router.GetProvider(options, index);
        }

        public void Serialize()
        {
            // An existing context is reused, so profiles saved earlier stay and are replaced by
            // name.
            if (context != null)
                context.Clear();
            else context = new ResourceProviderRouterContext();
            context.Serialize(router);
        }

        public void Deserialize()
        {
            if (context == null) return;
            router.Clear();
            initPromise = null;
            context.Deserialize(router);
        }
    }
}
