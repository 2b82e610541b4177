using System;

namespace Brineria.ResourceSystem.Serialization
{
    /// <summary>
    /// Saved form of a router: the active preset plus the profiles that preset names.
    /// </summary>
    [Serializable]
    public class ResourceProviderRouterContext
    {
        public ResourceProviderPresetContext preset;
        public ResourceProviderPresetContext[] presets;
        public ResourceProviderProfileContext[] profiles;

        public ResourceProviderRouterContext()
        {
        }

        public ResourceProviderRouterContext(ResourceProviderRouter instance)
        {
            Serialize(instance);
        }

        public void Serialize(ResourceProviderRouter instance)
        {
            if (instance == null) return;
            // Only the profile names of the current preset are saved. The profiles array is not
            // written here.
            if (preset == null) this.preset = new ResourceProviderPresetContext();
            preset.resourceProfileName = instance.resourceProfile != null ? instance.resourceProfile.name : null;
            preset.packsProfileName = instance.packsProfile != null ? instance.packsProfile.name : null;
        }

        public void Deserialize(ResourceProviderRouter instance)
        {
            instance.UsePreset(CreatePreset(preset));
        }

        public ResourceProviderRouter ToObject()
        {
            var instance = new ResourceProviderRouter();
            Deserialize(instance);
            return instance;
        }

        public ResourceProviderProfile GetProfile(string name)
        {
            return DeserializeProfile(name);
        }

        /// <summary>
        /// Requires profiles to be non-null. A name that matches nothing, or a null name, gives
        /// null.
        /// </summary>
        public ResourceProviderProfile DeserializeProfile(string name)
        {
            for (int i = 0, n = profiles.Length; i < n; ++i)
                if (profiles[i].name.Equals(name))
                    return profiles[i].ToObject();
            return null;
        }

        public void Clear()
        {
            // Only the preset is reset, so the profiles and presets arrays stay in place.
            preset = null;
        }

        /// <summary>
        /// Each call resolves the profiles by name and builds new profile objects.
        /// </summary>
        protected ResourceProviderPreset CreatePreset(ResourceProviderPresetContext context)
        {
            return new ResourceProviderPreset
            {
                name = context.name,
                resourceProfile = GetProfile(context.resourceProfileName),
                packsProfile = GetProfile(context.packsProfileName)
            };
        }
    }
}
