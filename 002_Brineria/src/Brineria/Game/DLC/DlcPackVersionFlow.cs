/*
 * Collects DLC pack descriptions that fit the running game and groups them by pack name. Reset
 * captures the platform, the game version and its unixTime as filters. Submit passes each pack
 * through Satisfy and appends the accepted ones to the list for its name, and GetPacks or
 * GetRecentVersions read the grouped lists back. The filter fields are public and are checked at
 * submit time, so changing them affects only packs submitted afterwards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BRARIMEX.Collections;

namespace Brineria.Game.DLC
{
    public class DlcPackVersionFlow
    {
        /// <summary>
        /// Keyed case-insensitively, so pack and Pack share one list; Reset clears the lists but
        /// keeps their keys.
        /// </summary>
        protected readonly Dictionary<string, DynamicArray<DlcPackInfo>> packsByName;

        // Methods

        public DlcPackVersionFlow()
        {
            packsByName = new Dictionary<string, DynamicArray<DlcPackInfo>>(StringComparer.OrdinalIgnoreCase);

            // Fills the filter fields before any pack can be submitted.
            Reset();
        }


        public void Submit(DlcPacksFile config)
        {
            if (config == null) return;
            if (config.Packs == null) return;
            Submit(config.Packs);
        }
        /// <summary>
        /// Null entries are skipped; accepted packs are appended in input order, with no sorting.
        /// </summary>
        public void Submit(IList<DlcPackInfo> packs)
        {
            int i;
            int count;

            for (i = 0, count = packs.Count; i < count; i++)
            {
                DlcPackInfo pack = packs[i];
                if (pack == null) continue;
                if (Satisfy(pack))
                {
                    DynamicArray<DlcPackInfo> value;
                    if (!packsByName.TryGetValue(pack.name, out value))
                    {
                        value = new DynamicArray<DlcPackInfo>();
                        packsByName[pack.name] = value;
                    }

                    value.Add(pack);
                }
            }

        }

        /// <summary>
        /// Appends every stored version of every name to results, without clearing results first.
        /// </summary>
        public void GetPacks(IList<DlcPackInfo> results)
        {
            var packs = packsByName.GetEnumerator();
            while (packs.MoveNext())
            {
                DynamicArray<DlcPackInfo> versions = packs.Current.Value;
                for (var i = 0; i < versions.size; i++)
                {
                    results.Add(versions.array[i]);
                }
            }
        }

        public void GetRecentVersions(IList<DlcPackInfo> results)
        {
            var packs = packsByName.GetEnumerator();

            while (packs.MoveNext())
            {
                DynamicArray<DlcPackInfo> versions = packs.Current.Value;

                // Names emptied by Reset have no entries and are skipped.
                if (versions.size >= 1)
                {
                    results.Add(versions.Peek());
                }
            }

        }

        public void Reset()
        {
            platform = GetActivelatform();

            VersionInfo version = GameInfo.Version;
            minUnixTime = version.unixTime;
            this.version = SemVersion.SystemVersion(version.major, version.minor, version.build, version.revision);

            var packs = packsByName.GetEnumerator();
            while (packs.MoveNext())
            {
                packs.Current.Value.Clear();
            }
        }
        /// <summary>
        /// Checks run in order: Validate (whose failures are logged), minUnixTime, packType,
        /// platform, then version; the first failing check rejects the pack.
        /// </summary>
        public bool Satisfy(DlcPackInfo pack)
        {
            object error;

            if (!pack.Validate(out error))
            {
                Debug.LogError("Pack doesn't pass validations " + pack.GetCacheUri() + " Error: " + error);
                return false;
            }

            // Zero disables the time filter; otherwise a pack older than the game build's unixTime
            // is rejected.
            if (minUnixTime > 0)
            {
                if (pack.unixTime < minUnixTime)
                {
                    return false;
                }
            }

            // An empty packType accepts every type; otherwise the comparison ignores case.
            if (!string.IsNullOrEmpty(packType))
            {
                if (!packType.Equals(pack.packType, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            if (!pack.SatisfyPlatform(platform))
            {
                return false;
            }
            if (!pack.SatisfyVersion(version))
            {
                return false;
            }

            return true;
        }

        public static string GetActivelatform()
        {
            return "android";
        }


        public string platform;
        public SemVersion version;
        public uint minUnixTime;
        public string packType;
    }

}
