/*
 * The serializable form of a provider profile: its name plus one ResourceProviderContext per
 * queued provider, in queue order. ToObject builds a new profile and skips entries that map to no
 * provider.
 */
using System;
using UnityEngine;

namespace Brineria.ResourceSystem.Serialization
{
    [Serializable]
    public class ResourceProviderProfileContext
    {
        public string name;
        public ResourceProviderContext[] providers;

        public ResourceProviderProfileContext()
        {
        }

        public ResourceProviderProfileContext(ResourceProviderProfile profile)
        {
            Serialize(profile);
        }

        public void Serialize(ResourceProviderProfile instance)
        {
            if (instance == null) return;
            name = instance.name;
            // providers is not reset here, so a null or empty queue leaves whatever array it held
            // before; Clear empties it first.
            if (instance.queue == null || instance.queue.size <= 0) return;
            providers = new ResourceProviderContext[instance.queue.size];
            // Only the first size slots of the backing array are live, so the loop stops at size
            // rather than at the array length.
            for (int i = 0; i < instance.queue.size; i++)
                providers[i] = new ResourceProviderContext(instance.queue.array[i]);
        }

        public ResourceProviderProfile ToObject()
        {
            var profile = new ResourceProviderProfile {name = name};
            if (providers == null) return profile;

            for (int i = 0, n = providers.Length; i < n; ++i)
            {
                var provider = providers[i].ToObject();
                if (provider == null) continue;
                profile.queue.Add(provider);
            }

            return profile;
        }

        public void Clear()
        {
            name = null;
            providers = null;
        }
    }
}
