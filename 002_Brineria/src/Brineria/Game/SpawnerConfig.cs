/*
 * Spawner settings loaded from the Resources config path: coefficients that Spawner multiplies by
 * city population to get its caps, plus the prefabs and pedestrian chance table it draws from. The
 * constructor keeps children non-null when it is not set.
 */
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.IO;
using UnityEngine;

namespace Brineria.Game {
    [ConfigPath("Resources/Settings/SpawnerConfig")]
    public class SpawnerConfig : ConfigFile<SpawnerConfig> {

        public GameObject shadow;

        public GameObject circle;

        public float VehiclesToPopulationCoef = 0.1f;

        public float PedestriansToPopulationCoef = 0.1f;

        public float childrenToPopulationCoef = 0.01f;

        public GameObject petBase;

        public float PetsToPopulationCoef = 0.1f;

        public float segwayToPopulationCoef = 0.05f;

        [Space(16)]
        public NpcChanceConfig pedestrians;

        public List<NPCHumanoid> children;

        public List<GameObject> petPrefabs;

        public List<GameObject> segwayPrefabs;

        protected SpawnerConfig() {
            if (children == null) {
                children = new List<NPCHumanoid>();
            }
        }

    }
}
