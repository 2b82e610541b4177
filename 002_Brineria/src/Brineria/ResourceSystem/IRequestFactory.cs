using System;

using BRARIMEX;

using Feat = BRARIMEX.Features;
using FeatAttribute = BRARIMEX.Features.FeatureAttribute;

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
