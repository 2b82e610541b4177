/*
 * Holds road configuration loaded as a config asset and answers lookups against its lists: asset
 * settings by road type, road type by upgrade level, model name by material, and the internal road
 * cells of a named building. Each lookup takes the first matching entry and falls back to a fixed
 * default when nothing matches, except GetInternalRoads, which yields null. GetRoadTypeByIndex
 * stores its answers in a per-instance dictionary. RoadCellSide is a bit set of the four neighbour
 * directions, and RoadCellSideExt turns such a set into cells at unit offsets.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Roads;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.IO {
    [ConfigPath("Resources/Settings/RoadSettingConfig")]
    public class RoadSettingConfig : ConfigFile<RoadSettingConfig> {
        /// <summary>
        /// Memo for GetRoadTypeByIndex, keyed by the requested upgrade level; it stores fallback
        /// answers too, so each index is searched in roadAssetSettings at most once per instance.
        /// </summary>
        protected readonly Dictionary<int, RoadType> cache;
        public List<RoadConnectionSetting> roadConnectionSettings;
        public List<RoadAssetSettings> roadAssetSettings;
        public List<RoadTypeAssetName> roadTypes;

        public List<BuildingInternalRoads> buildingRoads;

        protected RoadSettingConfig() {
            cache = new Dictionary<int, RoadType>();
        }

        public override void OnEnable() {
            base.OnEnable();
        }

        /// <summary>
        /// Each side is its own bit, so sides combine with |: North | South is 5, and all four
        /// sides together are 15.
        /// </summary>
        [Flags]
        public enum RoadCellSide : int {
            North = 1 << 0, // 0001
            East = 1 << 1, // 0010
            South = 1 << 2, // 0100
            West = 1 << 3 // 1000
        }

        /// <summary>
        /// A road grid cell with its material and the sides it links to. The three-argument
        /// constructor opens all four sides, while an object initializer without it leaves
        /// connectsTo at zero, meaning no side.
        /// </summary>
        [Serializable]
        public struct RoadCell {
            public RoadMaterialType type;
            public int x;
            public int y;

            [RoadCellSides]
            public RoadCellSide connectsTo;

            public RoadCell(int x, int y, RoadMaterialType type) {
                this.x = x;
                this.y = y;
                this.type = type;
                connectsTo = RoadCellSide.North | RoadCellSide.East | RoadCellSide.South | RoadCellSide.West;
            }
        }

        [Serializable]
        public class BuildingInternalRoads {
            public string name;
            public List<RoadCell> cells;

            public BuildingInternalRoads() {}
        }

        #region RoadConfig

        /// <summary>
        /// Fallbacks used when a lookup finds no entry: a level-1 straight road asset, an empty
        /// connection setting, and the asphalt road model name.
        /// </summary>
        protected readonly RoadAssetSettings defaultAssetSettings = new RoadAssetSettings {
            assetName = "straight",
            roadType = RoadType.Straight,
            roadUpgradeLevel = 1
        };


        protected readonly RoadConnectionSetting defaultConnectionSetting = new RoadConnectionSetting {
            offsets = new List<CellOffset>(),
            roadType = RoadType.Straight,
            rotation = PlacableRotation.NorthEast
        };

        protected readonly RoadTypeAssetName defaultRoadTypeAssetName = new RoadTypeAssetName {
            roadMaterialType = RoadMaterialType.Asphalt,
            modelName = "Road"
        };

        public RoadAssetSettings GetSettings(RoadType roadType) {
            RoadAssetSettings rtn = roadAssetSettings.TryFind(x => x.roadType == roadType);
            if (rtn != null) return rtn;
            return defaultAssetSettings;
        }

        /// <summary>
        /// Gives 1 when no entry exists for roadType, the same level the default asset settings
        /// carry.
        /// </summary>
        public int RoadUpgradeByType(RoadType roadType) {
            var v = roadAssetSettings.TryFind(x => x.roadType == roadType);
            return v != null ? v.roadUpgradeLevel : 1;
        }

        /// <summary>
        /// Maps an upgrade level back to a road type through the first asset entry whose
        /// roadUpgradeLevel equals index. For example, if the level-2 entry has roadType Curve,
        /// index 2 yields Curve and is cached; an index with no entry yields Straight, which is
        /// cached as well.
        /// </summary>
        public RoadType GetRoadTypeByIndex(int index) {
            RoadType value;
            if (cache.TryGetValue(index, out value)) return value;
            RoadAssetSettings rtn = roadAssetSettings.TryFind(x => x.roadUpgradeLevel == index);
            value = rtn != null ? rtn.roadType : RoadType.Straight;
            cache[index] = value;
            return value;
        }

        /// <summary>
        /// Materials connect when they are equal, and Asphalt and Broken connect with each other in
        /// either order; every other mixed pair is refused.
        /// </summary>
        public bool CanConnect(RoadMaterialType one, RoadMaterialType two) {
            if (one == two) return true;
            if (one == RoadMaterialType.Asphalt && two == RoadMaterialType.Broken) return true;
            if (two == RoadMaterialType.Asphalt && one == RoadMaterialType.Broken) return true;
            return false;
        }

        /// <summary>
        /// Uses the first entry for the material, or the default "Road" model name when none
        /// matches.
        /// </summary>
        public string GetAssetName(RoadMaterialType materialType) {
            RoadTypeAssetName rtn = roadTypes.TryFind(x => x.roadMaterialType == materialType);
            return rtn != null ? rtn.modelName : defaultRoadTypeAssetName.modelName;
        }

        /// <summary>
        /// Returns the stored cell list itself, so changes a caller makes to it change the config;
        /// null means the building has no entry.
        /// </summary>
        public List<RoadCell> GetInternalRoads(string buildingName) {
            BuildingInternalRoads r = buildingRoads.TryFind(item => item.name == buildingName);
            return r != null ? r.cells : null;
        }

        [Serializable]
        public class RoadTypeAssetName {
            public RoadMaterialType roadMaterialType;
            public string modelName;

            public override string ToString() {
                return string.Format("Material:{0} Model:{1}", roadMaterialType, modelName);
            }
        }

        #endregion
    }

    public static class RoadCellSideExt {
        /// <summary>
        /// Builds one cell per set side at a unit offset from the origin, in the order North (y =
        /// 1), East (x = 1), South (y = -1), West (x = -1). The cells use the default struct state,
        /// so their material is the enum's zero value and connectsTo is zero.
        /// </summary>
        public static List<RoadSettingConfig.RoadCell> GetCells(this RoadSettingConfig.RoadCellSide sides) {
            var rtn = new List<RoadSettingConfig.RoadCell>();
            if ((sides & RoadSettingConfig.RoadCellSide.North) != 0) {
                rtn.Add(new RoadSettingConfig.RoadCell {y = 1});
            }
            if ((sides & RoadSettingConfig.RoadCellSide.East) != 0) {
                rtn.Add(new RoadSettingConfig.RoadCell {x = 1});
            }
            if ((sides & RoadSettingConfig.RoadCellSide.South) != 0) {
                rtn.Add(new RoadSettingConfig.RoadCell {y = -1});
            }
            if ((sides & RoadSettingConfig.RoadCellSide.West) != 0) {
                rtn.Add(new RoadSettingConfig.RoadCell {x = -1});
            }
            return rtn;
        }
    }
}
