/*
 * Holds one player city's roads and buildings in memory, and in PlayerIntroEntity the player's
 * intro progress. AddBuilding sorts buildings by slot type into three ID-keyed maps: intent,
 * predefined (Optional or Required slots, whose footprint cells are also indexed by grid cell) and
 * regular. Lookups by ID and by predicate, and the per-definition counts, search the regular map
 * only. GetBuildingMaxID spans all three maps, and Clear empties everything. Several getters hand
 * out the live dictionaries or their value views rather than copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX.Serialization;
using Brineria.Game;

using CityBuilder.Grid;
using CityBuilder.Buildings.Data;

namespace Brineria.Game
{
    public class PlayerCityEntity
    {
        /// <summary>
        /// The scene name stays GameLevels.Default until SceneName is set; era changes only through
        /// SetEra.
        /// </summary>
        protected string scene = GameLevels.Default;
        protected int era;

        /// <summary>
        /// Roads are keyed by their grid cell, so one cell holds at most one road.
        /// </summary>
        public readonly Dictionary<GridCell, RoadEntity> roads;
        public readonly Dictionary<int, PlayerBuilding> buildings;
        readonly Dictionary<int, PlayerBuilding> intentBuildings;
        readonly Dictionary<int, PlayerBuilding> predefinedBuildings;
        /// <summary>
        /// Maps each cell covered by a predefined building's footprint back to that building;
        /// UpdatePredefinedCells keeps it in step.
        /// </summary>
        readonly Dictionary<GridCell, PlayerBuilding> predefinedGridCells;

        public PlayerCityEntity()
        {
            buildings = new Dictionary<int, PlayerBuilding>();
            predefinedBuildings = new Dictionary<int, PlayerBuilding>();
            intentBuildings = new Dictionary<int, PlayerBuilding>();
            predefinedGridCells = new Dictionary<GridCell, PlayerBuilding>();
            roads = new Dictionary<GridCell, RoadEntity>();
        }

        public string SceneName
        {
            get { return scene; }
            set { scene = value; }
        }

        public int Era { get { return era; } }

        public bool Unlocked { get; set; }

        /// <summary>
        /// Re-adding an ID replaces the entry in the map chosen by its slot type. If a building's
        /// slot type changes between calls, the same ID can end up in two maps.
        /// </summary>
        public void AddBuilding(PlayerBuilding building)
        {
            switch (building.SlotType)
            {
                case BuildingSlotType.Intent:
                    intentBuildings[building.ID] = building;
                    break;

                case BuildingSlotType.Optional:
                case BuildingSlotType.Required:
                    // Footprint cells are indexed before the building is stored; a cell already
                    // claimed by another predefined building is reassigned to this one.
                    UpdatePredefinedCells(building, true);
                    predefinedBuildings[building.ID] = building;
                    break;

                default:
                    buildings[building.ID] = building;
                    break;
            }
        }

        /// <summary>
        /// Converts the pivot and rotation into a static position and lets a pooled
        /// EntityMovementResult list the occupied cells; the using block returns the pooled entry.
        /// Detaching removes each of those cells from the map, whichever building it currently
        /// points to.
        /// </summary>
        private void UpdatePredefinedCells(PlayerBuilding construction, bool attach)
        {
            using (var result = EntityMovementResult.ObjectPool.GetEntry())
            {
                var buildingEntity = construction.Building;
                var staticPosition = buildingEntity.PivotToStaticPoint(construction.PivotPoint, construction.Rotation);

                result.Value.SetBuilding(buildingEntity, construction.Rotation, staticPosition);

                var occupiedCells = result.Value.OccupiedCells;

                if (attach)
                {
                    for (int i = 0, iMax = occupiedCells.Count; i < iMax; i++)
                    {
                        predefinedGridCells[occupiedCells[i]] = construction;
                    }
                }
                else
                {
                    for (int i = 0, iMax = occupiedCells.Count; i < iMax; i++)
                    {
                        predefinedGridCells.Remove(occupiedCells[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Only the regular map is touched; predefined buildings go through
        /// RemovePredefinedBuilding, and intent buildings have no removal besides Clear.
        /// </summary>
        public bool RemoveBuilding(PlayerBuilding building)
        {
            return buildings.Remove(building.ID);
        }

        public bool RemovePredefinedBuilding(PlayerBuilding entity)
        {
            // Cells are released only when the building was actually registered, so removing an
            // unknown ID leaves the cell map alone.
            var removed = predefinedBuildings.Remove(entity.ID);
            if (removed)
            {
                UpdatePredefinedCells(entity, false);
            }
            return removed;
        }

        /// <summary>
        /// Searches regular buildings only; returns null for an unknown ID or for one stored as
        /// intent or predefined.
        /// </summary>
        public PlayerBuilding GetConstructionByID(int constructionID)
        {
            PlayerBuilding result;
            buildings.TryGetValue(constructionID, out result);
            return result;
        }

        public Dictionary<int, PlayerBuilding>.ValueCollection GetBuildings()
        {
            return buildings.Values;
        }

        public Dictionary<int, PlayerBuilding>.ValueCollection GetPredefinedBuildings()
        {
            return predefinedBuildings.Values;
        }

        public Dictionary<int, PlayerBuilding>.ValueCollection GetIntentBuildings()
        {
            return intentBuildings.Values;
        }

        /// <summary>
        /// A lazy iterator over regular buildings: the predicate runs during enumeration, and
        /// changing the map meanwhile makes the dictionary enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<PlayerBuilding> GetBuildings(Predicate<PlayerBuilding> predicate)
        {
            foreach (var building in buildings)
            {
                PlayerBuilding entity = building.Value;
                if (predicate(entity))
                {
                    yield return entity;
                }
            }
        }

        public PlayerBuilding GetBuilding(Predicate<PlayerBuilding> predicate)
        {
            foreach (var building in buildings)
            {
                if (predicate(building.Value))
                {
                    return building.Value;
                }
            }
            
            return null;
        }

        /// <summary>
        /// The first building of the given entity, or null.
        /// </summary>
        public PlayerBuilding GetBuildingByEntityID(int buildingID)
        {
            // Matches on BuildingID, the building definition ID, not the player-building key used
            // by GetConstructionByID.
            return GetBuilding(x => x.BuildingID == buildingID);
        }

        public int GetBuildingCount(int buildingID)
        {
            int count = 0;

            foreach(KeyValuePair<int, PlayerBuilding> kvp in buildings)
            {
                if(kvp.Value.BuildingID == buildingID)
                {
                    count++;
                }
            }

            return count;
        }

        public int GetBuildingWithBaseCount(int buildingID)
        {
            int count = 0;
            foreach (var building in buildings)
            {
                var value = building.Value;
                if (value.BuildingID == buildingID && value.HasBase)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Returns a count of regular buildings of this definition with IsOpen set, not a building.
        /// </summary>
        public int GetOpenBuilding(int buildingID)
        {
            int count = 0;
            foreach (var building in buildings)
            {
                var value = building.Value;
                if (value.BuildingID == buildingID && value.IsOpen)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Counts buildings whose launched-contract counter already unlocks an auto-destruction job
        /// and whose contract queue is empty. Example: with a job at threshold 3, a building with 3
        /// launched contracts and nothing queued counts, and one with 2 does not.
        /// </summary>
        public int GetWitheredBuildingCount(int buildingID)
        {
            int count = 0;
            foreach (var building in buildings)
            {
                var value = building.Value;
                if (value.BuildingID == buildingID && value.GetDestructionJobFromAutoDestructionBuilding() != null && value.contractQueue.IsEmpty)
                    count++;
            }

            return count;
        }



        /// <summary>
        /// Empties only the regular map; unlike Clear, it keeps intent, predefined and road data.
        /// </summary>
        public void ClearBuildigns()
        {
            buildings.Clear();
        }

        public bool ContainsBuilding(int playerBuildingID)
        {
            return buildings != null && buildings.ContainsKey(playerBuildingID);
        }

        /// <summary>
        /// Throws ArgumentNullException for null rather than returning false, then checks the
        /// regular map by ID.
        /// </summary>
        public bool ContainsBuilding(PlayerBuilding playerBuilding)
        {
            if (playerBuilding == null)
            {
                throw new ArgumentNullException("playerBuilding");
            }
            return this.ContainsBuilding(playerBuilding.ID);
        }

        public void AddRoad(RoadEntity value)
        {
            roads[value.RoadCell] = value;
        }

        /// <summary>
        /// Removes by cell, so whatever road sits at value.RoadCell is removed, even if it is
        /// another instance.
        /// </summary>
        public bool RemoveRoad(RoadEntity value)
        {
            return roads.Remove(value.RoadCell);
        }

        public bool RemoveRoad(GridCell key)
        {
            return roads.Remove(key);
        }



        public Dictionary<GridCell, RoadEntity>.ValueCollection GetRoads()
        {
            return roads.Values;
        }

        public IEnumerable<RoadEntity> GetRoads(Predicate<RoadEntity> predicate)
        {
            foreach (RoadEntity entity in roads.Values)
            {
                if (predicate(entity))
                {
                    yield return entity;
                }
            }
        }

        public RoadEntity GetRoad(Predicate<RoadEntity> predicate)
        {
            foreach (RoadEntity entity in roads.Values)
            {
                if (predicate(entity))
                {
                    return entity;
                }
            }
            return null;
        }

        public void ClearRoads()
        {
            roads.Clear();
        }
        
        /// <summary>
        /// Starts at 0, so the result is 0 for an empty city and negative IDs never count. Example:
        /// regular IDs 4 and 7 with intent ID 9 give 9.
        /// </summary>
        public int GetBuildingMaxID()
        {
            int constructionMaxId = 0;
            
            foreach (int id in buildings.Keys)
            {
                constructionMaxId = Math.Max(constructionMaxId, id);
            }
            
            foreach (int id in predefinedBuildings.Keys)
            {
                constructionMaxId = Math.Max(constructionMaxId, id);
            }
            
            foreach (int id in intentBuildings.Keys)
            {
                constructionMaxId = Math.Max(constructionMaxId, id);
            }

            return constructionMaxId;
        }

        /// <summary>
        /// Returns the live map, not a copy, so changes made through it alter this city's cell
        /// index.
        /// </summary>
        public Dictionary<GridCell, PlayerBuilding> GetPredefinedGridCells()
        {
            return predefinedGridCells;
        }

        public void SetEra(int id)
        {
            era = id;
        }

        public void Clear()
        {
            roads.Clear();
            buildings.Clear();
            intentBuildings.Clear();
            predefinedBuildings.Clear();
            predefinedGridCells.Clear();
        }
    }

    public class PlayerIntroEntity
    {
        /// <summary>
        /// Once done is true, MeetNpc stops recording NPCs; the other members ignore the flag.
        /// </summary>
        [UnityEngine.SerializeField] public bool done = false;
        [UnityEngine.SerializeField] public HashSet<string> npcsMet = new HashSet<string>();
        [UnityEngine.SerializeField] public HashSet<string> scenesPlayed = new HashSet<string>();
        public bool firstConstructionSeen;

        public void MeetNpc(string npc)
        {
            if (done)
            {
                //already done, no need to save this progress
                return;
            }

            if (string.IsNullOrEmpty(npc))
            {
                return;
            }

            npcsMet.Add(npc);
        }

        public void ForgetNpc(string npc)
        {
            if (string.IsNullOrEmpty(npc))
            {
                return;
            }

            npcsMet.Remove(npc);
        }

        /// <summary>
        /// A null or empty name counts as already met.
        /// </summary>
        public bool HasMetNpc(string npc)
        {
            if (string.IsNullOrEmpty(npc))
            {
                return true;
            }

            return npcsMet.Contains(npc);
        }

        public void ClearNpcsMet()
        {
            npcsMet.Clear();
        }

        /// <summary>
        /// Passing value false removes the scene instead of adding it; null or empty names are
        /// ignored.
        /// </summary>
        public void SetScenePlayed(string scene, bool value = true)
        {
            if (string.IsNullOrEmpty(scene))
            {
                return;
            }

            if (value)
            {
                scenesPlayed.Add(scene);
            }
            else
            {
                scenesPlayed.Remove(scene);
            }
        }


        /// <summary>
        /// A null or empty scene name counts as already played, matching HasMetNpc.
        /// </summary>
        public bool GetScenePlayed(string scene)
        {
            if (string.IsNullOrEmpty(scene))
            {
                return true;
            }

            return scenesPlayed.Contains(scene);
        }

        public void ClearScenesPlayed()
        {
            scenesPlayed.Clear();
        }
    }
}
