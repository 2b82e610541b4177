/*
 * Links a module saved with a building (name, type and index) to the module data of that
 * building's BuildingEntity. Module and ModuleEntity are resolved lazily and cached, and
 * ModuleType and ModuleIndex are filled in from the resolved entity when they are unset.
 * ResolveModuleEntity tries a series of matches, from exact path to parsing the name.
 * ResolveModule then picks the BuildingModule whose entity is that same object. Resolution depends
 * on PlayerBuildingLayout having been set, since that is the only path to the owning
 * PlayerBuilding and its entity.
 */
using System;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.Data;

namespace Brineria.Game
{
    [Serializable]
    public class PlayerBuildingModule
    { 
        [ViewField]
        protected String name;

        protected BuildingModule module;
        protected BuildingModuleEntity moduleEntity;

        [HideInInspector]
        protected PlayerBuildingLayout playerBuildingLayout;

        [ViewField]
        protected BuildingModuleType moduleType;

        /// <summary>
        /// -1 means no index assigned.
        /// </summary>
        [ViewField]
        protected Int32 indexID = -1;

        /// <summary>
        /// Negative means unknown; the ModuleIndex getter then derives it from the module entity.
        /// </summary>
        protected Int32 moduleIndex = -1;

        [ViewField]
        PlayerBuildingDecorLayout _playerBuildingDecorLayout;

        public PlayerBuildingModule()
        {
        }

        public PlayerBuildingModule(BuildingModule module)
            : this()
        {
            // A null module leaves every field at its default.
            if (module == null)
            {
                return;
            }

            this.module = module;
            this.moduleType = module.type;
            this.name = module.name;
        }

        public PlayerBuilding PlayerBuilding
        {
            get
            {
                return playerBuildingLayout != null ? playerBuildingLayout.PlayerConstruction : null;
            }
        }

        public PlayerBuildingLayout PlayerBuildingLayout
        {
            get
            {
                return playerBuildingLayout;
            }
            internal set
            {
                playerBuildingLayout = value;
            }
        }

        public BuildingModule Module
        {
            get { return module ?? (module = ResolveModule()); }
        }

        public BuildingModuleEntity ModuleEntity
        {
            get { return moduleEntity ?? (moduleEntity = ResolveModuleEntity()); }
        }

        public Int32 IndexID
        {
            get { return indexID; }
            set { indexID = value; }
        }

        public String Name
        {
            get { return name; }
            // A changed name clears only the cached BuildingModule, which is then resolved again
            // from the entity.
            set { if (Property.Set(ref name, value)) module = null; }
        }

        public BuildingModuleType ModuleType
        {
            get
            {
                // None counts as unset. Once an entity is found its type is cached; with no entity
                // the field is set to 0.
                return moduleType != BuildingModuleType.None ?
                    moduleType :
                    (moduleType = (
                        ModuleEntity == null ?
                        0 :
                        ModuleEntity.type));
            }
            internal set
            {
                moduleType = value;
            }
        }

        public Int32 ModuleIndex
        {
            get
            {
                // While the entity cannot be resolved this stays -1, so later reads try again.
                return moduleIndex >= 0 ?
                    moduleIndex :
                    (moduleIndex = ModuleEntity == null ?
                        -1 :
                        ModuleEntity.index);
            }
            internal set
            {
                moduleIndex = value;
            }
        }

        public PlayerBuildingDecorLayout PlayerBuildingDecorLayout
        {
            // Created on first read and bound to this module.
            get { return _playerBuildingDecorLayout ?? (_playerBuildingDecorLayout = new PlayerBuildingDecorLayout(this)); }
            set { _playerBuildingDecorLayout = value; }
        }

        protected BuildingModuleEntity ResolveModuleEntity()
        {
            var pb = PlayerBuilding;
            if (pb == null)
                return null;
            var buildingEntity = pb.Building;
            if (buildingEntity == null)
                return null;
            BuildingModuleEntity ret = null;

            // suggested name
            ret = buildingEntity.ModuleEntities.TryFind(x => x.FullPath == this.name);

            // Try to find through the module with the same type and index
            if (ret == null)
            {
                // Matches a building module with this type and index, then finds its entity by
                // name, full path, or type and index.
                var module = buildingEntity.buildingModules.TryFind(it => it.type == moduleType && it.index == moduleIndex);
                if (module != null)
                {
                    ret = buildingEntity.ModuleEntities.TryFind(x => x.name == module.name);
                    if (ret == null)
                        ret = buildingEntity.ModuleEntities.TryFind(x => x.FullPath == module.name);
                    if (ret == null)
                        ret = buildingEntity.ModuleEntities.TryFind(it => it.type == module.type && it.index == module.index);
                }
            }

            // Try to find by type and index
            if (ret == null)
            {
                ret = buildingEntity.ModuleEntities.TryFind(x => x.type == moduleType && x.index == moduleIndex);
            }

            // Try to find by type
            if (ret == null)
            {
                // Same lookup as above but on the first building module with this type, ignoring
                // the index.
                var module = buildingEntity.buildingModules.TryFind(it => it.type == moduleType);
                if (module != null)
                {
                    ret = buildingEntity.ModuleEntities.TryFind(x => x.name == module.name);
                    if (ret == null)
                        ret = buildingEntity.ModuleEntities.TryFind(x => x.FullPath == module.name);
                    if (ret == null)
                        ret = buildingEntity.ModuleEntities.TryFind(it => it.type == module.type && it.index == module.index);
                }
            }

            // Last chance - find any with type
            if (ret == null)
            {
                ret = buildingEntity.ModuleEntities.TryFind(x => x.type == moduleType);
            }


            // Parse name and try to resolve type
            // This is for backward compatibility, or if m.b. mangled xml data
            if (ret == null || ret.type == BuildingModuleType.None)
            {
                // Also runs when a match was found but its type is None. The whole saved name is
                // parsed using the building's construction type, and the first entity of the
                // parsed type is taken.
                if (!String.IsNullOrEmpty(Name))
                {
                    var building = pb.GetBuilding();
                    if (building != null)
                    {
                        String tagText = name;
                        ConstructionUnitTextInfo inf;
                        ConstructionUnitTextInfo.TryParse(tagText, building.buildingConstructionType, out inf);
                        ret = buildingEntity.ModuleEntities.TryFind(x => x.type == inf.type);

                        if (ret != null)
                        {
                            // A match rewrites Name and ModuleIndex; the Name setter also clears
                            // the cached Module.
                            this.Name = ret.name;
                            this.ModuleIndex = ret.index;
                        }
                    }
                }
            }

            // Parse name by unit separator and try to resolve type
            // This is for backward compatibility, but new buildings supports concatenated modules like Thatching_Rod_1
            if (ret == null || ret.type == BuildingModuleType.None)
            {
                if (!String.IsNullOrEmpty(Name))
                {
                    BuildingEntity building = pb.GetBuilding();
                    if (building != null)
                    {
                        // Splits on '_' and keeps the type of the first segment that parses to
                        // something other than None. For "Thatching_Rod_1" the segments are tried
                        // in order until one parses.
                        String[] tags = Name.Split(new Char[] { '_' });
                        BuildingModuleType fullType = BuildingModuleType.None;
                        for (int i = 0; i < tags.Length; i++)
                        {
                            if (fullType == BuildingModuleType.None)
                            {
                                String tagText = tags[i];
                                ConstructionUnitTextInfo inf;
                                ConstructionUnitTextInfo.TryParse(tagText, building.buildingConstructionType, out inf);
                                fullType = inf.type;
                            }
                        }
                        ret = buildingEntity.ModuleEntities.TryFind(x => x.type == fullType);

                        if (ret != null)
                        {
                            this.Name = ret.name;
                            this.ModuleIndex = ret.index;
                        }
                    }
                }
            }

            return ret;
        }

        protected BuildingModule ResolveModule()
        {
            if (ModuleEntity == null)  
                return null;

            var pb = PlayerBuilding;
            if (pb == null)
                return null;
            var building = pb.Building;
            if (building == null)
                return null;

            // Compared as object references, so an overloaded == on the entity type is not used;
            // reading ModuleEntity above fills the moduleEntity field checked here.
            return building.buildingModules.TryFind(it => (object)it.entity == (object)moduleEntity);
        }
    }
}
