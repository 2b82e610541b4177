/*
 * Map between keys and Types: look up a key's Type, submit one with an overwrite flag, test or
 * remove a key, and list the keys for a Type.
 */
using System.Collections;
using System.Collections.Generic;

using System;

using BRARIMEX;


using Debug = UnityEngine.Debug;

namespace Brineria.ResourceSystem
{
    public interface IManifestTypes<TKey>
    {
        bool GetType(TKey key, out Type type);
        bool Submit(TKey key, Type type, bool overwrite);

        bool Contains(TKey key);
        bool Remove(TKey key);

        bool GetKeys(Type type, out IList<TKey> keys);
    }
}
