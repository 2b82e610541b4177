/*
 * Asset manifest with a type registry keyed by NameKey32 and lookups that fill a buffer with an
 * asset's direct or recursive references.
 */
using System.Collections;
using System.Collections.Generic;


using BRARIMEX;


using Debug = UnityEngine.Debug;

namespace Brineria.ResourceSystem
{
    public interface IManifest
    {
        IManifestTypes<NameKey32> Types{get;}

        bool GetDirectReferences(AssetUri uri,
            ICollection<ManifestResourceInfo> buffer);

        bool GetRecursiveReferences(AssetUri uri,
            ICollection<ManifestResourceInfo> buffer);
    }
}
