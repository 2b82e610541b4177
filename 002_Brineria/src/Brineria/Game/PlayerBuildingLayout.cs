/*
 * Holds the ordered list of modules that make up one player building and answers floor questions
 * from it. Floor counting walks the list in order and counts only Floor, Base and Module entries,
 * so a floor index is a 1-based position among those entries. PartsModuled buildings instead take
 * their floor count from the first Module entry's entity index. AddModule assigns or checks each
 * module's unique IndexID and sets the module's back-reference to this layout, and removal clears
 * both again.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIMEX.Extensions;

namespace Brineria.Game
{
    public class PlayerBuildingLayout
    {
        #region fields

        protected PlayerBuilding playerConstruction;

        [ViewField]
        protected List<PlayerBuildingModule> modules;

        public bool decorsChanged;

        #endregion

        #region constructor / destructor

        public PlayerBuildingLayout(PlayerBuilding playerConstruction)
            : this(playerConstruction, (List<PlayerBuildingModule>)null)
        {
        }

        /// <summary>
        /// The list is kept as given, not copied. A null list stays null until Modules or AddModule
        /// creates it.
        /// </summary>
        public PlayerBuildingLayout(PlayerBuilding playerConstruction, List<PlayerBuildingModule> modules)
        {
            this.playerConstruction = playerConstruction;
            this.modules = modules;
        }

        #endregion

        #region properties

        public PlayerBuilding PlayerConstruction { get { return playerConstruction; } }

        public List<PlayerBuildingModule> Modules { get { return GetLazyModules(); } }

        #endregion

        #region methods

        public int GetFloors()
        {
            int floors = 0;
            // For PartsModuled buildings the count is not counted from the list. It is read from
            // the index of the first Module-type entry's entity, and is 0 when that entry or its
            // entity is missing.
            if (playerConstruction.GetBuilding().buildingConstructionType == ComplexConstructionType.PartsModuled)
            {
                if (modules == null)
                {
                    return 0;
                }

                var module = modules.FirstOrDefault(x => x.ModuleType == BuildingModuleType.Module);
                return module == null || module.ModuleEntity == null ? 0 : module.ModuleEntity.index;
            }

            // Otherwise every Floor, Base and Module entry counts once and entries of any other
            // type are skipped; for example Base, Floor, Floor gives 3.
            if (modules != null)
            {
                for (int i = 0, n = modules.Count; i < n; i++)
                {
                    PlayerBuildingModule module = modules[i];
                    switch (module.ModuleType)
                    {
                        case BuildingModuleType.Floor:
                        case BuildingModuleType.Base:
                        case BuildingModuleType.Module:
                            ++floors;
                            break;
                    }
                }
            }

            return floors;
        }

        /// <summary>
        /// Returns the entry at which the running floor count first equals floorIndex. For a
        /// floorIndex of 1 or more this is always a floor-type entry: for Base, Floor it returns
        /// Base for 1, Floor for 2 and null for 3.
        /// </summary>
        public PlayerBuildingModule GetModuleByFloorIndex(int floorIndex)
        {
            int floorCounter = 0;
            if (modules != null)
            {
                for (int i = 0, n = modules.Count; i < n; i++)
                {
                    PlayerBuildingModule module = modules[i];
                    switch (module.ModuleType)
                    {
                        case BuildingModuleType.Floor:
                        case BuildingModuleType.Base:
                        case BuildingModuleType.Module:
                            ++floorCounter;
                            break;
                    }

                    if (floorCounter == floorIndex)
                    {
                        return module;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects entries in order up to and including the one that brings the floor count to
        /// floorIndex, so non-floor entries before that one are included. If the count never gets
        /// there, every module is returned.
        /// </summary>
        public List<PlayerBuildingModule> GetModulesForFloor(int floorIndex)
        {
            List<PlayerBuildingModule> results = new List<PlayerBuildingModule>();
            int floorCounter = 0;
            if (modules != null)
            {
                for (int i = 0, n = modules.Count; i < n; i++)
                {
                    PlayerBuildingModule module = modules[i];
                    switch (module.ModuleType)
                    {
                        case BuildingModuleType.Floor:
                        case BuildingModuleType.Base:
                        case BuildingModuleType.Module:
                            ++floorCounter;
                            break;
                    }

                    results.Add(module);

                    if (floorCounter == floorIndex)
                    {
                        break;
                    }
                }
            }

            return results;
        }


        #region Modules

        public bool AddModule(PlayerBuildingModule value)
        {
            if (value == null)
            {
                return false;
            }

            // A negative IndexID means "assign one": it becomes one more than the highest IndexID
            // in use, for example 3 when the ids are 0, 1 and 2.
            if (value.IndexID < 0)
            {
                value.IndexID = modules == null || modules.Count == 0 ? 0 : modules.Max(x => x.IndexID) + 1;
            }
            else if (modules.TryExists(x => x.IndexID == value.IndexID))
            {
                return false;
            }

            // Uses GetLazyModules and not the field, because the list may still be null when the
            // first module is added.
            GetLazyModules().Add(value);
            value.PlayerBuildingLayout = this;

            return true;
        }

        public PlayerBuildingModule GetModuleByIndexID(int indexID)
        {
            return modules.TryFind(x => x.IndexID == indexID);
        }

        public void RemoveModule(int indexID)
        {
            // IndexOf gives a negative index when nothing matches, and DoRemoveModule then does
            // nothing.
            DoRemoveModule(modules.IndexOf(x => x.IndexID == indexID));
        }

        public void RemoveModule(PlayerBuildingModule value)
        {
            DoRemoveModule(modules.IndexOf(x => x == value));
        }

        protected void DoRemoveModule(int index)
        {
            if (index < 0 || !modules.HasElements())
            {
                return;
            }

            var module = modules[index];
            modules.RemoveAt(index);

            module.PlayerBuildingLayout = null;
            // Resetting IndexID to -1 means a later AddModule of the same module assigns it a
            // fresh id instead of keeping the old one.
            module.IndexID = -1;
        }

        #endregion

        /// <summary>
        /// Modules goes through this method. The floor methods read the field directly and treat a
        /// null list as empty.
        /// </summary>
        protected List<PlayerBuildingModule> GetLazyModules()
        {
            return modules ?? (modules = new List<PlayerBuildingModule>());
        }

        #endregion
    }
}
