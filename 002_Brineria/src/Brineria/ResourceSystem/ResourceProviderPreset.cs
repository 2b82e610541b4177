/*
 * A named preset that pairs one provider profile for resources with one for packs.
 */
using UnityEngine;


using ParadoxNotion.Design;

using Brineria.MVCS;

using BRARIMEX;


namespace Brineria.ResourceSystem
{
    public struct ResourceProviderPreset
    {
        public string name;
        public ResourceProviderProfile resourceProfile;
        public ResourceProviderProfile packsProfile;
    }
}
