/*
 * Creates resource handles of a reported request type from a provider, options and a URL.
 */
using System;

using BRARIMEX;


using Debug = UnityEngine.Debug;

namespace Brineria.ResourceSystem
{
    public interface IRequestFactory
    {
        Type GetRequestType();
        IResourceHandle Create(
            IResourceProvider provider,
            ResourceOptions options,
            AssetUrl url);
    }
}
