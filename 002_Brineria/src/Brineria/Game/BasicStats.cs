/*
 * Keeps one stats pack per scope name in a lazily built dictionary and gives subclasses helpers to
 * filter and remove keys by prefix. Runtime, Session and Persistent each fetch a fixed scope
 * through GetPack. Subclasses read and write counters in those packs and decide what Flush does.
 */
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;
using System;
using System.Collections.Generic;
using static BRARIMEX.TextKey;

namespace Brineria.Game
{
    public abstract class BasicStats : IStats
    {
        protected Dictionary<string, IPackObject> scopes;

        protected BasicStats()
        {
        }

        public abstract void Flush();

        public IPackObject Runtime(bool create)
        {
            return GetPack("runtime", create);
        }

        public IPackObject Session(bool create)
        {
            return GetPack("session", create);
        }

        public IPackObject Persistent(bool create)
        {
            return GetPack("persistent", create);
        }

        /// <summary>
        /// On a hit it returns the stored pack. On a miss it builds the dictionary if needed, then
        /// creates, stores and returns a new pack, so later calls for that scope share it.
        /// </summary>
        protected IPackObject GetPack(string scope, bool create)
        {
            IPackObject pack;
            if (scopes != null && scopes.TryGetValue(scope, out pack))
                return pack;

            if (scopes == null)
            {
                var comparer = TextNonSensitiveASCIIEquality.Default;
                scopes = new Dictionary<string, IPackObject>(comparer);
            }

            pack = PackFactory.Create();
            scopes[scope] = pack;

            return pack;
        }

        protected static void ClearKeysWithPrefix(IPackObject pack, string prefix)
        {
            if(pack == null)
            {
                return;
            }

            using (DynamicArray<PackKey> keysCache = DynamicArray<PackKey>.Get())
            {
                // Keys are copied out first so the pack is not changed while its key set is being
                // read.
                pack.CopyKeysTo(keysCache);

                NullKeysWithoutPrefix(keysCache, prefix);

                // nuke it!
                for(int n = 0; n < keysCache.size; n++)
                {
                    PackKey key = keysCache.array[n];
                    if (key.name == null)
                        continue;

                    pack.Remove(key);
                }
            }
        }

        /// <summary>
        /// Replaces every entry whose name lacks prefix with a default key, which callers then skip
        /// by its null name.
        /// </summary>
        protected static void NullKeysWithoutPrefix(IList<PackKey> buffer, string prefix)
        {
            for(int n = 0, count = buffer.Count; n < count; n++)
            {
                if (buffer[n].name.StartsWith(prefix))
                    continue;

                buffer[n] = default(PackKey);
            }
        }
    }
}
