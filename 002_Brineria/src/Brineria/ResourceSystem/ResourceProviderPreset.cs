using UnityEngine;


using ParadoxNotion.Design;

using Brineria.MVCS;

using BRARIMEX;

using Feat = BRARIMEX.Features;
using FeatAttribute = BRARIMEX.Features.FeatureAttribute;

namespace Brineria.ResourceSystem
{
    public struct ResourceProviderPreset
    {
        public string name;
        public ResourceProviderProfile resourceProfile;
        public ResourceProviderProfile packsProfile;
    }
}
