/*
 * The serializable form of a router: the current preset, kept as profile names, and a profiles
 * array holding saved profiles by name. Serialize records the router's current resource and packs
 * profiles. Deserialize builds a preset from those names, taking a fresh profile object from each
 * matching entry, and hands it to UsePreset. Clear drops only the preset, so saved profiles
 * outlive it.
 */
using System;

namespace Brineria.ResourceSystem.Serialization
{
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
            // The current preset is saved by its profile names, and each profile it names is saved
            // in the profiles array, where Deserialize looks those names up again.
            if (preset == null) this.preset = new ResourceProviderPresetContext();
            // Only the two profile names are set here; the preset's own name stays as it was.
            preset.resourceProfileName = instance.resourceProfile != null ? instance.resourceProfile.name : null;
            preset.packsProfileName = instance.packsProfile != null ? instance.packsProfile.name : null;
            SaveProfile(instance.resourceProfile);
            SaveProfile(instance.packsProfile);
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

        public ResourceProviderProfile DeserializeProfile(string name)
        {
            // Each call builds a new profile from the first entry with a matching name; no match
            // gives null.
            for (int i = 0, n = profiles.Length; i < n; ++i)
                if (profiles[i].name.Equals(name))
                    return profiles[i].ToObject();
            return null;
        }

        public void Clear()
        {
            preset = null;
        }

        protected ResourceProviderPreset CreatePreset(ResourceProviderPresetContext context)
        {
            return new ResourceProviderPreset
            {
                name = context.name,
                resourceProfile = GetProfile(context.resourceProfileName),
                packsProfile = GetProfile(context.packsProfileName)
            };
        }

        /// <summary>
        /// Replaces the saved profile of the same name, or adds it; other saved profiles stay.
        /// </summary>
        protected void SaveProfile(ResourceProviderProfile profile)
        {
            if (profile == null) return;
            // Example: with saved profiles A and B, saving B overwrites index 1, while saving C
            // grows the array to three and writes index 2. With no array yet, Resize creates one
            // of length one.
            int i = profiles == null ? -1 : Array.FindIndex(profiles, saved => saved.name == profile.name);
            if (i < 0) { i = profiles == null ? 0 : profiles.Length; Array.Resize(ref profiles, i + 1); }
            profiles[i] = new ResourceProviderProfileContext(profile);
        }
    }
}
