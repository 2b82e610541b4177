/*
 * Picks a pedestrian prefab entry at random, weighted by each entry's probability. On first use it
 * builds entryChances, mapping each running total of weights to the entry that reached it, and
 * caches the sum; later calls reuse that table.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Waypoints;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game {
    [Serializable]
    public class PedestrianEntry {
        public GameObject prefab;
        /// <summary>
        /// Relative weight, not a percentage: only its share of the sum of all weights matters.
        /// </summary>
        public float probability = 100.0f;
    }

    [Serializable]
    public class NpcChanceConfig {
        public List<PedestrianEntry> entries;
        public Dictionary<float, PedestrianEntry> entryChances;
        [NonSerialized]
        public float pedestrianTotalChance;

        public PedestrianEntry GetRandomPedestrianEntry() {
            if (entries == null || entries.Count == 0) {
                return null;
            }

            // Built once, so edits to entries after the first call have no effect while the table
            // exists.
            if (entryChances == null) {
                entryChances = new Dictionary<float, PedestrianEntry>();
                float totalProbabilityCount = 0;
                for (int i = 0, count = entries.Count; i < count; ++i) {
                    var entry = entries[i];
                    if (entry.probability == 0) {
                        continue;
                    }
                    totalProbabilityCount += entry.probability;
                    // A zero-weight entry is skipped above and takes no key, so it is never
                    // picked.
                    entryChances[totalProbabilityCount] = entry;
                }
                pedestrianTotalChance = totalProbabilityCount;
            }

            // Example: weights 30, 0 and 70 give keys 30 and 100 and a total of 100. A rand of 45
            // passes 30 and stops at 100, returning the third entry. With all weights zero, the
            // table is empty and null is returned.
            float rand = UnityEngine.Random.value * pedestrianTotalChance;
            foreach (var pair in entryChances) {
                if (rand < pair.Key) {
                    return pair.Value;
                }
            }
            return null;
        }
    }
}
