/*
 * Describes one building type as data, covering its footprint, road and water needs, required
 * items, buildings and territories, drops, tags and level table. Most yes/no traits (storage,
 * trade, rotation, deletion and so on) come from tags. The level table `levels` is read as
 * cumulative counts: the number of buildings the player already has picks the entry that supplies
 * the next level, coin or money price and build time. Module data is gathered lazily from the
 * global `GameData.BuildingModules` by matching names against this building's prefab name and its
 * own `buildingModules` list, then cached. Setting `Name` also derives the icon and prefab asset
 * paths that resource writing and module matching use.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Behave.Runtime;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Data;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using Debug = UnityEngine.Debug;

namespace Brineria.Game
{
    public class BuildingEntity : ICloneable, IHaveEntityStatus, IObjectWithTags, IRequireResources, IHaveID, IHaveIcon, IHaveName, IStorageItem, ICommerceAgent, ICanCopy<BuildingEntity>, ICloneable<BuildingEntity>
    {
        #region FIELDS
        /// <summary>
        /// Static switch shared by every building; when true, `CanDisplayInfo` is true even for
        /// buildings tagged NO_INFO.
        /// </summary>
        public static bool ALWAYS_SHOW_INFO = false;

        [SerializeField]
        protected int profID = 0; //ID Of worker profession skill

        [SerializeField]
        protected string name = string.Empty;

        [SerializeField]
        protected int id = -1; //Current Building ID
        /// <summary>
        /// A negative value means the building has no contract (see `CanHaveContract`), which is
        /// the default.
        /// </summary>
        [SerializeField]
        protected int contractID = -1;

        [SerializeField]
        protected int sizeX;
        [SerializeField]
        protected int sizeY;
        [SerializeField]
        protected int eliteValue;
        [SerializeField]
        protected bool requireRoad;
        [SerializeField]
        protected bool requireWater;

        [SerializeField]
        protected Vector3 iconOffset = Vector3.zero;

        [SerializeField]
        protected List<string> prefabs = new List<string>(); //Building models

        [SerializeField]
        protected List<int> willOpenBuildings = new List<int>();

        [SerializeField]
        protected BuildingClass category;

        [SerializeField]
        protected int spawnCars; //Count of cars spawned

        [SerializeField]
        protected List<DropEntity> drop = new List<DropEntity>();
        [SerializeField]
        protected List<ItemCount> requireItems = new List<ItemCount>(); //Items required

        [SerializeField]
        protected List<int> requireBuildings = new List<int>();
        [SerializeField]
        protected List<int> requireTerritories = new List<int>();
        [SerializeField]
        protected List<int> spawnProfessionals = new List<int>();

        [SerializeField]
        protected BuildSettingsEntity settings;

        [SerializeField]
        protected int visualID;
        [SerializeField]
        protected List<ConstructionSiteEntity> constructionSites;
        [Obsolete("use BuildingEntity.GetNextBuildTime")]
        public int buildTime;//Building time building in second(sec)

        protected int nextTierId;

        /// <summary>
        /// Level table walked in order by `GetMaxCount` and `GetNextLevelSettingByCount`; each
        /// entry's `count` adds to a running total of buildings allowed.
        /// </summary>
        public DynamicArray<BuildingLevelSettingsEntity> levels;

        public ObjectWithTags tags;

        public int storeTabID;

        public ComplexConstructionType buildingConstructionType;

        public string lockedDescription; //Hints for locked buildings in store
        public AssetUri lockedIcon; //Icons for locked buildings in store
        protected AssetUri iconPath;
        protected AssetUri prefabPath;

        /// <summary>
        /// This building's own module list; its names select entries from
        /// `GameData.BuildingModules` in `ModuleEntities`, and its override flags are applied in
        /// `GetOverride`.
        /// </summary>
        public List<BuildingModule> buildingModules;
        /// <summary>
        /// Entries are checked in order by `GetJobQueueMaxSize`, so their order sets how many queue
        /// slots a player unlocks.
        /// </summary>
        public DynamicArray<JobQueueInfoEntity> jobQueueInfo;

        /// <summary>
        /// Job IDs this building offers as contracts; readonly, so the array itself is never
        /// replaced, only its contents.
        /// </summary>
        public readonly DynamicArray<int> jobs = new DynamicArray<int>();
        #endregion

        #region PROPERTIES
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public int NextTierId {
            get { return nextTierId; }
            set { nextTierId = value; }
        }
        public int ContractID {
            get { return contractID; }
            set { contractID = value; }
        }
        public int VisualID
        {
            get { return visualID; }
            set { visualID = value; }
        }
        public int WorkingProfessionalID
        {
            get { return profID; }
            set { profID = value; }
        }

        /// <summary>
        /// The setter is the only place `iconPath` and `prefabPath` are recomputed: "Hut" gives
        /// icon path ("icons/buildings", "hut") and prefab path ("buildings", "Hut"); assigning the
        /// `name` field directly leaves both paths as they were.
        /// </summary>
        public string Name
        {
            get { return name; }
            set {
                name = value;
                iconPath = new AssetUri("icons/buildings", name.ToLower());
                prefabPath = new AssetUri("buildings", name);
            }
        }

        public int SizeX
        {
            get { return sizeX; }
            set { sizeX = value; }
        }

        public int SizeY
        {
            get { return sizeY; }
            set { sizeY = value; }
        }

        public BuildingClass Category {
            get { return category; }
            set { category = value; }
        }

        public BuildSettingsEntity Settings {
            // Loads the settings from `GameData.BuildingSettings` by this building's id on first
            // read and keeps them, so later reads do not look them up again.
            get { return settings ?? (settings = GameData.BuildingSettings.GetByID(id)); }
            set {
                value.LinkByID(ref settings, id);
            }
        }

        public bool RequireRoad
        {
            get { return requireRoad; }
            set { requireRoad = value; }
        }

        public bool RequireWater
        {
            get
            {
                return requireWater;
            }
            set
            {
                requireWater = value;
            }
        }

        public int EliteValue
        {
            get { return eliteValue; }
            set { eliteValue = value; }
        }

        public Vector3 IconOffset
        {
            get { return iconOffset; }
            set { iconOffset = value; }
        }

        public List<DropEntity> Drop
        {
            get { return drop; }
            set { drop = value; }
        }

        public List<ItemCount> RequireItems
        {
            get { return requireItems; }
            set { requireItems = value; }
        }

        public List<int> RequireBuildings
        {
            get { return requireBuildings; }
            set { requireBuildings = value; }
        }

        public List<int> RequireTerritories
        {
            get { return requireTerritories; }
            set { requireTerritories = value; }
        }

        public List<int> SpawnProfessionals
        {
            get { return spawnProfessionals; }
            set { spawnProfessionals = value; }
        }

        public List<string> BuildingModels
        {
            get { return prefabs; }
            set { prefabs = value; }
        }

        public List<int> WillOpenBuildings
        {
            get { return willOpenBuildings; }
            set { willOpenBuildings = value; }
        }

        public int SpawnCars
        {
            get { return spawnCars; }
            set { spawnCars = value; }
        }

        /// <summary>
        /// Reading `Settings` first triggers the lazy load, after which the field is used directly;
        /// with no settings found the level is 0.
        /// </summary>
        public int Level
        {
            get
            {
                return Settings != null ? settings.Level : 0;
            }
        }

        public List<ConstructionSiteEntity> ConstructionSites {
            get { return constructionSites; }
            set { constructionSites = value; }
        }

        public bool AllowBuy { get; set; }

        public EntityStatus EntityStatus
        {
            get;
            set;
        }
        #endregion

        #region INTERFACE METHODS

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// A null `tags` object is treated as empty by these interface members, unlike the
        /// tag-based properties below, which read `tags` directly.
        /// </summary>
        int IObjectWithTags.Count
        {
            get { return tags != null ? tags.Count : 0; }
        }

        bool IObjectWithTags.Contains(Tag value)
        {
            return tags != null && tags.Contains(value);
        }

        bool IObjectWithTags.IsSubsetOf(IObjectWithTags other)
        {
            return TagUtility.IsSubsetOf(tags, other);
        }

        bool IObjectWithTags.Overlaps(IObjectWithTags other)
        {
            return TagUtility.Overlaps(tags, other);
        }

        #endregion

        #region METHODS
        public AssetUri GetPrefabPath()
        {
            return prefabPath;
        }

        public AssetUri GetIconPath()
        {
            return iconPath;
        }

        /// <summary>
        /// Copies only the fields listed here; job, module, level and requirement lists other than
        /// items are left as they were on this instance.
        /// </summary>
        public void Copy(BuildingEntity other)
        {
            id = other.id;
            contractID = other.contractID;
            name = other.name;
            sizeX = other.sizeX;
            sizeY = other.sizeY;
            category = other.category;
            // `settings` and `tags` are copied into the existing objects, so both must already
            // exist on this instance before `Copy` is called.
            settings.Copy(other.settings);
            requireRoad = other.requireRoad;
            requireWater = other.RequireWater;
            eliteValue = other.eliteValue;

            drop.CopyList(other.drop);
            requireItems.CopyList(other.requireItems);

            other.prefabs.CopyListRefsTo(prefabs);

            // `ToList` builds a new list, so the two entities do not share `willOpenBuildings`
            // after the copy.
            willOpenBuildings = other.willOpenBuildings.ToList();

            tags.Copy(other.tags);
        }

        public BuildingEntity Clone()
        {
            return CanCopyExtensions.CreateCopy(this);
        }

        /// <summary>
        /// Produces JSON-like debug text; each value is quoted, and `settings` is written through
        /// its own `ToString`.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine("{");
            sb.AppendLine(string.Format("\t\"id\": \"{0}\",", id));
            sb.AppendLine(string.Format("\t\"name\": \"{0}\",", name));
            sb.AppendLine(string.Format("\t\"sizeX\": \"{0}\",", sizeX));
            sb.AppendLine(string.Format("\t\"sizeY\": \"{0}\",", sizeY));
            sb.AppendLine(string.Format("\t\"requireItems\":"));
            sb.AppendLine("\t[");
            foreach(var item in requireItems)
                sb.AppendLine("\t\t" + item + ",");
            sb.AppendLine("\t]");
            sb.AppendLine(string.Format("\t\"settings\": \"{0}\",", settings));

            sb.Append("}");

            return sb.ToString();
        }

        public bool IsBroken
        {
            get { return tags.HasTag(GameTags.BROKEN); }
        }

        public bool NoEdit
        {
            get { return tags.HasTag(GameTags.NO_EDIT); }
        }

        public bool IsTradingCanoe
        {
            get { return tags.HasTag(GameTags.TRADING_CANOE); }
        }

        public bool IsTimeControl
        {
            get { return tags.HasTag(GameTags.TIME_CONTROL); }
        }

        public bool IsCapitol
        {
            get { return tags.HasTag(GameTags.CAPITOL); }
        }
        public bool IsChiefFale
        {
            get { return tags.HasTag(GameTags.CHIEF_FALE); }
        }
        public bool IsCollections
        {
            get { return tags.HasTag(GameTags.COLLECTIONS_BUILDING); }
        }
        public bool IsPetCollections
        {
            get { return tags.HasTag(GameTags.PET_COLLECTION); }
        }

        public bool IsCommunityFale
        {
            get { return tags.HasTag(GameTags.COMMUNITY_FALE); }
        }
        public bool IsVillageTrade
        {
            get { return tags.HasTag(GameTags.VILLAGE_TRADE); }
        }
        public bool IsWorldTrade
        {
            get { return tags.HasTag(GameTags.WORLD_TRADE); }
        }
        /// <summary>
        /// True when either storage tag is present.
        /// </summary>
        public bool IsInventory
        {
            get { return tags.HasTag(GameTags.PRODUCT_STORAGE) || tags.HasTag(GameTags.RAW_STORAGE); }
        }
        public bool IsRawStorage
        {
            get { return tags.HasTag(GameTags.RAW_STORAGE); }
        }
        public bool IsProductStorage
        {
            get { return tags.HasTag(GameTags.PRODUCT_STORAGE); }
        }
        /// <summary>
        /// 1 for raw storage, 2 for product storage, -1 for a building without storage.
        /// </summary>
        public int GetStorageType()
        {
            // Raw storage is checked first, so a building carrying both storage tags reports 1.
            if (IsRawStorage) return 1;
            if (IsProductStorage) return 2;
            return -1;
        }
        public List<DropContent> GetDropItems(DropEvent eventType, bool always = false, int maxCount = 8)
        {
            return DropService.GetDropItems(drop, eventType, always, maxCount);
        }
        public bool IsTravel
        {
            get { return tags.HasTag(GameTags.TRAVEL); }
        }
        public bool IsMauiChallenge
        {
            get { return tags.HasTag(GameTags.MAUI_CHALLENGE); }
        }
        public bool IsChestAltar
        {
            get { return tags.HasTag(GameTags.CHEST_ALTAR); }
        }
        public bool IsTerritoryVeil
        {
            get { return tags.HasTag(GameTags.TERRITORY_VEIL); }
        }
        public bool IsSpecialConstruction
        {
            get { return tags.HasTag(GameTags.SPECIAL_CONSTRUCTION); }
        }
        public bool IsFishingPort
        {
            get { return tags.HasTag(GameTags.FISHING_PORT); }
        }

        public bool BuildNear {
            get { return tags.HasTag(GameTags.BUILD_NEAR); }
        }

        public bool FlipRotation
        {
            get { return tags.HasTag(GameTags.FLIP_ROTATION); }
        }

        public bool CanRotate
        {
            get { return !tags.HasTag(GameTags.NO_ROTATE); }
        }

        /// <summary>
        /// The static switch is checked first, so setting it turns on info for all buildings
        /// regardless of their tags.
        /// </summary>
        public bool CanDisplayInfo {
            get { return ALWAYS_SHOW_INFO || !tags.HasTag(GameTags.NO_INFO); }
        }

        public bool CanDestroy {
            get { return !tags.HasTag(GameTags.NO_DELETE, GameTags.UNREMOVABLE); }
        }

        public bool CanMove {
            get { return !tags.HasTag(GameTags.NOT_MOVABLE); }
        }

        public bool CanHide {
            get { return !tags.HasTag(GameTags.NO_HIDE); }
        }

        public bool HasForceTerritoryUnlock {
            get { return tags.HasTag(GameTags.NO_TERRITORY_CHECK); }
        }

        public bool IsFactory
        {
            get { return this.HasTag(GameTags.FACTORY); }
        }

        public bool IsDecoration
        {
            get { return this.HasTag(GameTags.DECORATION); }
        }

        public bool IsTrash
        {
            get { return this.HasTag(GameTags.TRASH_ON_MAP); }
        }

        /// <summary>
        /// Sums `count` over level entries up to and including `level`, giving how many of this
        /// building may exist at that player level. Example: entries (level 1, count 2), (level 2,
        /// count 3), (level 4, count 1) and `level` 3 give 2 + 3 = 5.
        /// </summary>
        public int GetMaxCount(int level)
        {
            // A level below the building's own level allows none.
            if (level < Level)
                return 0;

            // -1 stands for no level table at all, as opposed to a limit of 0.
            if (levels == null || levels.size <= 0)
                return -1;

            int amount = 0;

            for (int i = 0; i < levels.size; i++)
            {
                var entity = levels.array[i];
                // The walk stops at the first entry above `level`, so any later entries are not
                // counted even if their level is lower.
                if (entity.level > level)
                    break;

                amount += entity.count;
            }

            return amount;
        }

        /// <summary>
        /// Returns the level of the entry that supplies the next building after `activeCount`
        /// existing ones, the building's own level when there is no table or the count is negative,
        /// or -1 when the table's total count is used up.
        /// </summary>
        public int LevelOfNextAvailable(int activeCount)
        {
            if (activeCount < 0)
                return Level;

            if (levels == null)
                return Level;

            if (levels.size <= 0)
                return Level;

            var entity = GetNextLevelSettingByCount(activeCount);
            return entity != null ? entity.level : -1;
        }

        /// <summary>
        /// Money price for the next building; 0 both for invalid input and when the table is
        /// exhausted.
        /// </summary>
        public int GetNextMoneyPrice(int activeCount) {
            if (activeCount < 0)
                return 0;

            if (levels == null)
                return 0;

            if (levels.size <= 0)
                return 0;

            var entity = GetNextLevelSettingByCount(activeCount);
            return entity != null ? entity.moneyPrice : 0;
        }

        /// <summary>
        /// Coin price for the next building; 0 for a negative count or missing table, but -1 when
        /// the table is exhausted.
        /// </summary>
        public int GetNextCoinsPrice(int activeCount) {
            if (activeCount < 0)
                return 0;

            if (levels == null)
                return 0;

            if (levels.size <= 0)
                return 0;

            var entity = GetNextLevelSettingByCount(activeCount);
            return entity != null ? entity.coinsPrice : -1;
        }

        /// <summary>
        /// Build time for the next building, with the same 0 and -1 results as the coin price.
        /// </summary>
        public int GetNextBuildTime(int activeCount)
        {
            if (activeCount < 0)
                return 0;

            if (levels == null)
                return 0;

            if (levels.size <= 0)
                return 0;

            var entity = GetNextLevelSettingByCount(activeCount);
            return entity != null ? entity.buildTime : -1;
        }

        /// <summary>
        /// Finds the first entry whose running count total exceeds `activeCount`, with a null
        /// `levels` not checked here. Example with counts 2, 3, 1: `activeCount` 0 gives the first
        /// entry (2 &gt; 0), 2 gives the second (2 is not above 2, but 5 is), and 6 gives null
        /// since the total is only 6.
        /// </summary>
        public BuildingLevelSettingsEntity GetNextLevelSettingByCount(int activeCount)
        {
            int sum = 0;

            for (int i = 0; i < levels.size; i++)
            {
                var entity = levels.array[i];
                sum += entity.count;
                if (sum > activeCount)
                {
                    return entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a node for this building holding its prefab and icon paths, then a child node for
        /// each module entity under it.
        /// </summary>
        public void WriteResourceTree(ResourceNode node)
        {
            node = node.CreateNode(this);
            node.WritePath(GetPrefabPath());
            node.WritePath(GetIconPath());
            // Reading `ModuleEntities` here builds and caches the module list if it has not been
            // built yet.
            if (ModuleEntities != null) {
                for (int i = 0; i < moduleEntities.Count; i++) {
                    var moduleEntity = moduleEntities[i];
                    moduleEntity.WriteResourceTree(node);
                }
            }
        }

        /// <summary>
        /// Counts leading `jobQueueInfo` entries whose conditions all hold for the player. Example:
        /// pass, pass, fail, pass gives 2, since the walk stops at the first failure.
        /// </summary>
        public int GetJobQueueMaxSize(Player player)
        {
            int max = 0;

            for (int i = 0; i < jobQueueInfo.size; i++)
            {
                bool valid = jobQueueInfo[i].conditions.SatisfyAll(player);
                if (!valid)
                {
                    break;
                }

                max++;
            }

            // When even the first entry fails, the result is -1 rather than 0.
            return max > 0 ? max : -1;
        }

        protected List<BuildingModuleEntity> moduleEntities;
        /// <summary>
        /// Built once on first read and then reused, so later changes to `buildingModules`, the
        /// name or `GameData.BuildingModules` do not change the list. It expects `buildingModules`
        /// to be set.
        /// </summary>
        public List<BuildingModuleEntity> ModuleEntities {
            get {
                if (moduleEntities != null)
                    return moduleEntities;

                moduleEntities = new List<BuildingModuleEntity>();

                // gather any child modules from main entity
                var childModuleNames = DynamicArray<string>.Lazy.Get();
                for (int i = 0; i < buildingModules.Count; i++) {
                    var module = buildingModules[i];
                    if (module != null) {
                        childModuleNames.Add(module.name);
                    }
                }

                // gather any modules named after main entity
                string entityName = this.GetResourceName();
                // A global module is kept if its name equals this building's prefab file name
                // (ignoring case) or is among the names collected above; each global module is
                // added at most once.
                foreach (var module in GameData.BuildingModules) {
                    if (module == null)
                        continue;

                    bool allow = string.Equals(module.name, entityName, StringComparison.OrdinalIgnoreCase);
                    allow |= childModuleNames.Contains(module.name);
                    if (allow) {
                        moduleEntities.Add(module);
                    }
                }
                // The pooled name buffer goes back to the pool once matching is done; it must not
                // be used after this line.
                DynamicArray<string>.Lazy.Return(childModuleNames);

                return moduleEntities;
            }
        }

        /// <summary>
        /// Looks up by the module's `name`, which is compared against each entity's `FullPath`, so
        /// a name with a ".child" part selects a child module.
        /// </summary>
        public BuildingModuleEntity GetModuleEntity(BuildingModule constructionUnit)
        {
            return GetModuleEntity(constructionUnit.name);
        }

        /// <summary>
        /// Returns the first cached module whose `FullPath` matches without regard to case, or
        /// null.
        /// </summary>
        protected BuildingModuleEntity GetModuleEntity(string fullPath)
        {
            List<BuildingModuleEntity> moduleEntities = ModuleEntities;
            for (int i = 0; i < moduleEntities.Count; i++) {
                var entity = moduleEntities[i];
                if (string.Equals(entity.FullPath, fullPath, StringComparison.OrdinalIgnoreCase)) {
                    return entity;
                }
            }

            return null;
        }

        /// <returns>if the correct dependencies to display this in library exist</returns>
        public static bool AllowBuildingInRepository(BuildingEntity building)
        {
            return true;
        }

        public bool HasContractJobs()
        {
            return !jobs.IsNullOrEmpty();
        }

        /// <summary>
        /// A job entity is returned only if its ID is in `jobs`. An item entity is matched against
        /// the reward of each listed production job. Any other entity type gives null.
        /// </summary>
        public JobEntity GetContractJob(GameEntity produce) {
            if (produce.type == GameEntityType.Job) {
                return Array.IndexOf(jobs.array, produce.ID) >= 0 ? produce.AsJob() : null;
            }
            if (produce.type == GameEntityType.Item) {
                for (int i = 0; i < jobs.size; i++) {
                    int jobId = jobs.array[i];
                    JobEntity job = GameData.Jobs.GetValue(jobId);
                    if(job == null)
                        continue;
                    ProbableRewardItem result = job.GetProductionItem();
                    if(result == null)
                        continue;
                    // A production job whose delivery is not the player actor is skipped.
                    if (!result.delivery.IsPlayerActor) {
                        continue;
                    }
                    GameEntityCount reward = result.Reward;
                    // The first listed job whose reward entity equals the item wins, so the order
                    // of `jobs` decides between jobs producing the same item.
                    if (reward.entity.Equals(produce)) {
                        return job;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds one job entity per listed ID without checking that the job exists; the `JobEntity`
        /// overload below skips IDs that do not resolve.
        /// </summary>
        public void GetContractJobs(IList<GameEntity> buffer) {
            for (int i = 0, n = jobs.Count; i < n; i++) {
                buffer.Add(GameEntity.Job(jobs[i]));
            }
        }

        public void GetContractJobs(IList<JobEntity> buffer) {
            for (int i = 0; i < jobs.size; i++) {
                JobEntity job = GameEntity.Job(jobs.array[i]).AsJob();
                if (job != null) {
                    buffer.Add(job);
                }
            }
        }

        /// <summary>
        /// Only trading canoes have trade contracts; for them every product-type item in
        /// `GameData.Items` is added.
        /// </summary>
        public void GetTradeContracts(IList<ItemEntity> buffer) {
            if(!IsTradingCanoe)
                return;
            foreach (var itemEntity in GameData.Items) {
                if(itemEntity.Type == ItemType.Product)
                    buffer.Add(itemEntity);
            }
        }

        /// <summary>
        /// Searches modules in cached order and returns the first point with that ID, or null.
        /// </summary>
        public ModulePointEntity GetPoint(int pointEntityID) {
            for (int i = 0; i < ModuleEntities.Count; i++) {
                var module = ModuleEntities[i];
                var point = module.GetPoint(pointEntityID);
                if(point != null)
                    return point;
            }
            return null;
        }


        public string GetNameWithID()
        {
            return string.Format("{0} ({1})", name, id);
        }

        /// <summary>
        /// The prefab's file name (module names are matched against it), or its whole path.
        /// </summary>
        public string GetResourceName(bool withPath = false)
        {
            return withPath ? prefabPath.AsText() : prefabPath.filename;
        }

        /// <summary>
        /// Returns the first pet in `GameData.Pets` whose `buildingID` is this building's id, or
        /// null.
        /// </summary>
        public PetEntity GetPet()
        {
            foreach (var pet in GameData.Pets)
            {
                if (pet != null && pet.buildingID == id)
                    return pet;
            }
            return null;
        }

        public bool IsAutocontractBuilding()
        {
            return tags.HasTag(GameTags.CONTRACT_AUTOLAUNCH);
        }

        public bool IsTreeBuilding()
        {
            return tags.HasTag(GameTags.TREE);
        }

        /// <summary>
        /// Whether a drop of the item on the event has a chance above minChance.
        /// </summary>
        public bool HasDrop(int minChance, DropEvent eventType, int itemID)
        {
            // The chance must be strictly greater than `minChance`: with `minChance` 0, a drop
            // with chance 0 does not count.
            for (int i = 0; drop != null && i < drop.Count; i++)
            {
                var entity = drop[i];
                if (entity != null && entity.ItemID == itemID && entity.Event == eventType && entity.Chance > minChance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Contract IDs start at 0; the default -1 means no contract.
        /// </summary>
        public bool CanHaveContract()
        {
            return contractID >= 0;
        }

        /// <summary>
        /// Reads the `settings` field rather than `Settings`, so this stays false until settings
        /// have been loaded or assigned.
        /// </summary>
        public bool CanHaveUpgrade()
        {
            return settings != null && settings.MaxFloors > 1;
        }

        /// <summary>
        /// Applies the values that this building's own module of the same name overrides.
        /// </summary>
        public BuildingModule GetOverride(BuildingModule module)
        {
            for (int i = 0; buildingModules != null && i < buildingModules.Count; i++)
            {
                var own = buildingModules[i];
                // Names are compared without regard to case, and only the first own module with a
                // matching name is used.
                if (own == null || !string.Equals(own.name, module.name, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Only values flagged on the own module are written into the given module, which
                // is changed in place and returned.
                if (own.HasOverride(BuidingModuleValue.Offset))
                    module.SetOverride(BuidingModuleValue.Offset, own.offset);
                if (own.HasOverride(BuidingModuleValue.Rotation))
                    module.SetOverride(BuidingModuleValue.Rotation, own.eulerRotation);
                if (own.HasOverride(BuidingModuleValue.Height))
                    module.SetOverride(BuidingModuleValue.Height, own.height);
                break;
            }
            return module;
        }

        #endregion

        /// <summary>
        /// 0 for buildings tagged PET, 4 for every other building.
        /// </summary>
        public int StorageID
        {
            get {
                if (tags.HasTag(GameTags.PET))
                    return 0;
                return 4;
            }
        }

        public bool IsVisiTraderPort
        {
            get {
                return tags.HasTag(GameTags.VISIT_TRADER_PORT);
            }
        }

        /// <summary>
        /// Pet price entries, if the building has a pet, are added before the building's own price.
        /// </summary>
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            PetEntity pet = this.GetPet();
            if (pet != null) {
                buffer.AddRange(pet.Price.ToArray());
            }
            int price = BuildingCalc.GetNextCoinsPrice(this, GameService.ActivePlayer);
            GameEntity entity = GameEntity.Coins;
            // A coin price of 0 falls back to the money price, and the entry is then given as
            // money; otherwise it is given in coins.
            if (price == 0) {
                price = BuildingCalc.GetNextMoneyPrice(this, GameService.ActivePlayer);
                entity = GameEntity.Money;
            }
            buffer.Add(new GameEntityCount(entity, price));
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
        }

        /// <summary>
        /// Returns the first required territory the player has not unlocked, in list order, or null
        /// when all are unlocked or none are required.
        /// </summary>
        public int? RequireTerritory(Player player) {
            for (int i = 0; i < RequireTerritories.Count; i++) {
                int requirement = RequireTerritories[i];
                var territotyUnlocked = player.City.IsTerritoryUnlocked(requirement);
                if(territotyUnlocked)
                    continue;
                return requirement;
            }
            return null;
        }
        
        /// <summary>
        /// A null building converts to the construction entity with ID 0.
        /// </summary>
        public static implicit operator GameEntity(BuildingEntity entity)
        {
            return GameEntity.Construction(entity != null ? entity.ID : 0);
        }
    }
}
