/*
 * Initialize on a provider returns an IFuture, after which the provider gets handles or checks
 * existence for resource options; a provider sequence initializes several providers and returns
 * one by index.
 */
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface IResourceProvider
    {
        bool IsReady { get; }
        IManifest Manifest { get; }

        IFuture Initialize();

        IResourceHandle Get(ResourceOptions options);
        ResourceExistence Exists(ResourceOptions options);
    }

    public interface IResourceProviderSequence
    {
        IFuture InitializeProviders();
        IResourceProvider GetProvider(ResourceOptions options, int index);
    }
}
