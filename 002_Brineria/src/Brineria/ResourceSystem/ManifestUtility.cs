/*
 * Extension helpers on manifests and type tables. One resolves the key for a runtime type,
 * optionally walking up its base types. The others turn reference queries into arrays or
 * ResourceDependency entries through pooled buffers.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public static class ManifestUtility
    {
        /// <summary>
        /// Tries the exact type first. With canUseBaseType it tries each base type in turn,
        /// stopping before UnityEngine.Object, and looks each one up exactly without a further
        /// walk. Example: AnimatorOverrideController has no key in the default table, so it
        /// resolves to AnimatorControllerType through RuntimeAnimatorController.
        /// </summary>
        public static bool GetPrimaryKey<TKey>(this IManifestTypes<TKey> manifestTypes, Type type, bool canUseBaseType, out TKey key)
        {
            IList<TKey> keys;
            if(manifestTypes.GetKeys(type, out keys) && keys != null && keys.Count > 0)
            {
                key = keys[0];
                return true;
            }

            if(canUseBaseType)
            {
                for (var currType = type.BaseType; currType != null && currType != typeof(UnityEngine.Object); currType = currType.BaseType)
                    if (GetPrimaryKey(manifestTypes, currType, false, out key))
                        return true;
            }

            key = default(TKey);
            return false;
        }

        public static ManifestResourceInfo[] GetDirectReferences(this IManifest manifest, AssetUri uri)
        {
            // A null manifest or a URI without a record yields the shared empty array rather than
            // null.
            if (manifest == null)
                return BRARIMEX.Arrays<ManifestResourceInfo>.Empty;

            // The pooled buffer is disposed on every exit, including the return right after
            // ToArray.
            using (var buffer = DynamicArray<ManifestResourceInfo>.Get())
            {
                if (manifest.GetDirectReferences(uri, buffer))
                    return buffer.ToArray();
            }

            return BRARIMEX.Arrays<ManifestResourceInfo>.Empty;
        }

        public static ManifestResourceInfo[] GetRecursiveReferences(this IManifest manifest, AssetUri uri)
        {
            if (manifest == null)
                return BRARIMEX.Arrays<ManifestResourceInfo>.Empty;

            using (var buffer = DynamicArray<ManifestResourceInfo>.Get())
            {
                if (manifest.GetRecursiveReferences(uri, buffer))
                    return buffer.ToArray();
            }

            return BRARIMEX.Arrays<ManifestResourceInfo>.Empty;
        }

        /// <summary>
        /// Returns how many dependencies were added, or 0 when the manifest is null or has no
        /// record for uri. Entries are appended to results without clearing it.
        /// </summary>
        public static int GetRecursiveReferences(this IManifest manifest, AssetUri uri, ICollection<ResourceDependency> results)
        {
            if (manifest == null)
                return 0;

            using (var buffer = DynamicArray<ManifestResourceInfo>.Get())
            {
                if (manifest.GetRecursiveReferences(uri, buffer) == false)
                    return 0;

                System.Type type;
                for (int n = 0; n < buffer.size; n++)
                {
                    var info = buffer.array[n];
                    // The lookup result is not checked; with the ManifestTypes shown, an
                    // unregistered type name leaves type null in the dependency.
                    manifest.Types.GetType(info.type, out type);
                    results.Add(new ResourceDependency(info.uri, type));
                }

                return buffer.size;
            }
        }
    }
}
