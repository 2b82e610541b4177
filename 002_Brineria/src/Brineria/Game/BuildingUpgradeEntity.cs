/*
 * Holds one upgrade step's index, floor count, per-module settings and setting identifiers as
 * plain serializable data.
 */
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Game
{
    [System.Serializable]
        public class BuildingUpgradeEntity
        {
            public int index;
            public int floorCount;
            public List<BuildingModuleSettings> moduleSettings = new List<BuildingModuleSettings>();
            public List<string> settingIdentifiers = new List<string>();
        }
}
