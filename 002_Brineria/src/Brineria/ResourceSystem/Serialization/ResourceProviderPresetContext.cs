/*
 * A serializable snapshot of a preset that keeps only its name and the names of its packs and
 * resource profiles; a missing profile gives a null name.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem.Serialization
{
    [Serializable]
    public class ResourceProviderPresetContext
    {
        public string name;
        public string packsProfileName;
        public string resourceProfileName;

        public ResourceProviderPresetContext()
        {
        }

        public ResourceProviderPresetContext(ResourceProviderPreset preset)
        {
            Serialize(preset);
        }

        public void Serialize(ResourceProviderPreset instance)
        {
            name = instance.name;
            packsProfileName = instance.packsProfile != null ? instance.packsProfile.name : null;
            resourceProfileName = instance.resourceProfile != null ? instance.resourceProfile.name : null;
        }
    }
}
