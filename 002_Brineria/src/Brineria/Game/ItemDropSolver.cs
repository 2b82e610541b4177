/*
 * Defines the request and response objects for the item lookups in CollectionItemTools, and
 * CollectionService, which finds building drops for an item. ItemResponse is pooled: lookups take
 * it from ItemResponse.Lazy and OnReturn clears it. Its helpers resolve a job response to building
 * definitions, to the active player's buildings, or to quests that complete that trade.
 * CollectionService lazily enumerates buildings whose drops match an item directly or through
 * loot-delta info, and ranks the player's matches by drop event. DropRelation caches a
 * building-to-drops map for one item, and the remaining types are plain result holders.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    /// <summary>
    /// Filter for GetAvailableItems: level bounds are inclusive and gen defaults to All. An empty
    /// tier or a null resourceTypeId turns that filter off, a null player skips condition checks,
    /// and checkRecept adds the recipe condition check.
    /// </summary>
    public class AvailableItemsRequest
    {
        public int minLevel;
        public int maxLevel;
        public Player player;

        public ItemGenType gen = ItemGenType.All;
        public RangeInt32 tier;

        public int? resourceTypeId;

        public bool checkRecept;
    }


    public class ItemResponse : INativePoolObject
    {
        /// <summary>
        /// The static constructor gives Factory a delegate that creates new instances.
        /// </summary>
        public static readonly NativeObjectPool<ItemResponse> Lazy = new NativeObjectPool<ItemResponse>();

        static ItemResponse()
        {
            Factory.Initialize(() => new ItemResponse());
        }

        /// <summary>
        /// Only the quest and job lookups fill count and mode.
        /// </summary>
        public int count;
        public ItemMode mode;

        /// <summary>
        /// Each lookup sets exactly one of these four references, which the Is properties below
        /// test.
        /// </summary>
        public StaticQuestEntity quest;
        public Brineria.Game.Jobs.JobEntity job;
        public ChestEntity chest;
        public ItemCollectionEntity collection;

        public bool IsTrade { get { return job != null && job.IsTradeJob; } }
        public bool IsWorldDecor { get { return job != null && job.WorldBased; } }
        public bool IsChest { get { return chest != null; } }
        public bool IsCollection { get { return collection != null; } }

        /// <summary>
        /// Only job responses that are not world decor resolve to buildings. The buffer receives
        /// every definition whose job list has this job's ID and is not cleared.
        /// </summary>
        public void GetBuildings(DynamicArray<BuildingEntity> buffer)
        {
            if (job != null && !IsWorldDecor)
            {
                CollectionItemTools.Mono.GetBuildingWithContractJob(job.ID, buffer);
            }
        }

        public void GetPlayerBuildings(DynamicArray<PlayerBuilding> buffer)
        {
            var entities = DynamicArray<BuildingEntity>.Lazy.Get();
            GetBuildings(entities);
            CollectionItemTools.Mono.GetPlayerBuildingsByEntities(entities, buffer);
            DynamicArray<BuildingEntity>.Lazy.Return(ref entities);
        }

        /// <summary>
        /// Builds the full list only to test whether it is empty, then returns the pooled buffer.
        /// </summary>
        public bool HasPlayerBuildings()
        {
            var buffer = DynamicArray<PlayerBuilding>.Lazy.Get();
            GetPlayerBuildings(buffer);

            var any = buffer.size > 0;
            DynamicArray<PlayerBuilding>.Lazy.Return(ref buffer);

            return any;
        }

        /// <summary>
        /// Only trade-job responses have quests here. A static quest is added when a task's
        /// objective is a JobObjective with CompleteTrade on this job. With no break, a quest with
        /// two such tasks is added twice.
        /// </summary>
        public void GetQuests(DynamicArray<IQuestEntity> buffer)
        {
            if (job == null || !IsTrade) return;
            GameEntity targetEntity = job;

            foreach (var quest in GameData.Quests)
            {
                var staticQuestEntity = quest as StaticQuestEntity;
                if (staticQuestEntity == null) continue;

                var staticQuestTasks = staticQuestEntity.LazyStaticQuestTasks;
                if (staticQuestTasks == null) continue;

                for (int i = 0; i < staticQuestTasks.Count; i++)
                {
                    var questTask = staticQuestTasks[i];
                    if (questTask == null) continue;

                    var jobTask = questTask.Objective as JobObjective;
                    if (jobTask == null) continue;
                    if (jobTask.Action != JobAction.CompleteTrade) continue;
                    if (jobTask.Entity != targetEntity) continue;

                    buffer.Add(staticQuestEntity);
                }

            }
        }

        /// <summary>
        /// Clears every field so a reused response keeps nothing from its last use. OnReturn calls
        /// it and OnAcquire does nothing.
        /// </summary>
        public void Reset()
        {
            job = null;
            quest = null;
            chest = null;
            collection = null;
            mode = ItemMode.None;
            count = 0;
        }

        public void OnAcquire()
        {
        }

        public void OnReturn()
        {
            Reset();
        }
    }

    /// <summary>
    /// delivery gives the actor, the item entity and the minimum count. Every find flag starts
    /// false, so a new request matches nothing until one is set.
    /// </summary>
    public class ItemRequest
    {
        public GameEntityTransfer delivery;
        public ItemMode mode = ItemMode.Collect;
        public TimeOfDay timeOfDay = TimeOfDay.Any;

        public bool findInJobs;
        public bool findInWorldDecors;
        public bool findInTrades;
        public bool findInQuest;
        public bool findInChests;
        public bool findInCollections;
    }


    public class CollectionService
    {
        public static DropRelation GetDropRelation(ItemEntity item)
        {
            return GetDropRelation(item, GameData.Buildings);
        }

        protected static DropRelation GetDropRelation(ItemEntity item, IEnumerable<BuildingEntity> buildings)
        {
            var relation = new DropRelation() { item = item };
            relation.Update(buildings);
            return relation;
        }

        /// <summary>
        /// Lazy iterator that yields one single-key ConstructionDrop per match. A drop matches when
        /// its ItemID equals itemID, or when its loot info maps back to itemID, a test that is off
        /// for itemID 0. extra is restored from callerExtra at each building because the replacer
        /// step can set it to null.
        /// </summary>
        public static IEnumerable<ConstructionDrop> GetConstructionsWithItems(IEnumerable<BuildingEntity> buildings, int itemID, Func<BuildingEntity, DropEntity, bool> extra = null)
        {
            var callerExtra = extra;
            foreach (var building in buildings)
            {
                extra = callerExtra;
                var drops = building.Drop;
                DropEntity replacer = null;
                List<DropEntity> empty = null;

                for (int i = 0; i < drops.Count; i++) // foreach without foreach
                {
                    var drop = drops[i];
                    var lootInfo = ItemEntityExtensions.GetOriginalItemDropDelta(drop.ItemID);

                    bool dropItemIdMatches = drop.ItemID == itemID;
                    bool lootInfoItemIdMatches = itemID != 0 && lootInfo.originalItemId == itemID;

                    if (!dropItemIdMatches && !lootInfoItemIdMatches) continue;

                    var chance = drop.Chance;
                    // A direct drop with no chance but a positive loot delta gets a copy whose
                    // chance is derived from the delta. After that the extra filter is disabled
                    // for the rest of this building.
                    if (dropItemIdMatches && chance == 0 && lootInfo.hasLootInfoId && lootInfo.itemDelta > 0)
                    {
                        replacer = drop.Clone();
                        replacer.Chance = GameUtils.CalculateChanceByItemDelta(chance, lootInfo.itemDelta);
                        extra = null;
                    }

                    if (extra != null && !extra(building, drop))
                    {
                        continue;
                    }

                    // empty is never assigned, so direct matches carry a null drop list, with only
                    // the building and event.
                    var pair = new KeyValuePair<DropEvent, List<DropEntity>>(drop.Event, empty);
                    yield return new ConstructionDrop { building = building, values = new Dictionary<DropEvent, List<DropEntity>>() { { pair.Key, pair.Value } } };
                }

                // The synthetic drop comes once per building, after its real drops, and only if
                // the building has no Collect drop for the item. If several drops qualified, the
                // last clone is used.
                if (replacer != null && !building.HasDrop(0, DropEvent.Collect, itemID))
                {
                    var pair = new KeyValuePair<DropEvent, List<DropEntity>>(replacer.Event, new List<DropEntity>() { replacer });
                    yield return new ConstructionDrop { building = building, values = new Dictionary<DropEvent, List<DropEntity>>() { { pair.Key, pair.Value } } };
                }
            }
        }

        /// <summary>
        /// Same scan over the player's placed buildings. Here the loot-info test has no itemID != 0
        /// guard, and the placed building's HasDropDelta decides whether the synthetic drop is
        /// added.
        /// </summary>
        public static IEnumerable<CityConstructionDrop> GetCityConstructionsWithItem(IEnumerable<PlayerBuilding> cityBuildings, int itemID, Func<PlayerBuilding, BuildingEntity, DropEntity, bool> extra = null)
        {
            var callerExtra = extra;
            foreach (var cityBuilding in cityBuildings)
            {
                extra = callerExtra;
                var building = cityBuilding.GetBuilding();
                var drops = building.Drop;
                DropEntity replacer = null;
                List<DropEntity> empty = null;

                for (int i = 0; i < drops.Count; i++) // foreach without foreach
                {
                    var drop = drops[i];
                    var lootInfo = ItemEntityExtensions.GetOriginalItemDropDelta(drop.ItemID);

                    bool dropItemIdMatches = drop.ItemID == itemID;
                    bool lootInfoItemIdMatches = lootInfo.originalItemId == itemID;

                    if (!dropItemIdMatches && !lootInfoItemIdMatches) continue;

                    var chance = drop.Chance;
                    if (dropItemIdMatches && chance == 0 && lootInfo.hasLootInfoId && lootInfo.itemDelta > 0)
                    {
                        replacer = drop.Clone();
                        replacer.Chance = GameUtils.CalculateChanceByItemDelta(chance, lootInfo.itemDelta);
                        extra = null;
                    }

                    if (extra != null && !extra(cityBuilding, building, drop))
                    {
                        continue;
                    }

                    var pair = new KeyValuePair<DropEvent, List<DropEntity>>(drop.Event, empty);
                    yield return new CityConstructionDrop { playerBuilding = cityBuilding, building = building, values = new Dictionary<DropEvent, List<DropEntity>>() { { pair.Key, pair.Value } } };
                }

                if (replacer != null && !cityBuilding.HasDropDelta(0, DropEvent.Collect, itemID))
                {
                    var pair = new KeyValuePair<DropEvent, List<DropEntity>>(replacer.Event, new List<DropEntity>() { replacer });
                    yield return new CityConstructionDrop { playerBuilding = cityBuilding, building = building, values = new Dictionary<DropEvent, List<DropEntity>>() { { pair.Key, pair.Value } } };
                }
            }
        }

        /// <summary>
        /// A Collect drop on a building with a ready contract returns at once. So does a Finish
        /// drop on an unopened building below its minimum floors that has a ready contract.
        /// Otherwise the result is the first such Finish, else the best Collect, else the first
        /// Upgrade of an open building below MaxFloors. Any event that is not listed throws.
        /// </summary>
        public static BestCityConstructionWithItem GetBestCityConstructionWithItem(IEnumerable<PlayerBuilding> cityBuildings, int itemID)
        {
            BuildSettingsEntity settings = null;
            BestCityConstructionWithItem finish, collect, upgrade, final = null;
            finish = collect = upgrade = null;


            foreach (var cityConstruction in GetCityConstructionsWithItem(cityBuildings, itemID))
            {
                foreach (var pair in cityConstruction.values)
                {
                    switch (pair.Key)
                    {
                        case DropEvent.Build:
                            break;

                        case DropEvent.Collect:
                            if (cityConstruction.playerBuilding.HasReadyContract())
                            {
                                return final = Replace(final, cityConstruction, pair.Value);
                            }

                            // A result above 0 means the candidate wins, so ties keep the earlier
                            // one.
                            var isBetter = collect == null || CompareContracts(collect.cityConstruction, cityConstruction) > 0;
                            if (isBetter)
                            {
                                collect = Replace(collect, cityConstruction, pair.Value);
                            }

                            break;

                        case DropEvent.Finish:
                            if (finish != null) break;
                            if (cityConstruction.playerBuilding.IsOpen) break;
                            if (cityConstruction.playerBuilding.HasMinFloors()) break;

                            if (cityConstruction.playerBuilding.HasReadyContract())
                            {
                                return finish = Replace(finish, cityConstruction, pair.Value);
                            }

                            isBetter = finish == null;
                            if (isBetter)
                            {
                                finish = Replace(finish, cityConstruction, pair.Value);
                            }
                            break;

                        case DropEvent.Upgrade:
                            if (upgrade != null) break;
                            if (!cityConstruction.playerBuilding.IsOpen) break;

                            // Settings are read on demand and cleared after each construction,
                            // which may be a different building.
                            if (settings == null) settings = cityConstruction.building.GetSettings();
                            if (cityConstruction.playerBuilding.Floors >= settings.MaxFloors) break;

                            isBetter = upgrade == null;
                            if (isBetter)
                            {
                                upgrade = Replace(upgrade, cityConstruction, pair.Value);
                            }

                            break;

                        case DropEvent.None:
                        case DropEvent.BlessFriend:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException("eventType", pair.Key.ToString());
                    }
                }

                settings = null;
            }

            return final ?? finish ?? collect ?? upgrade;
        }

        /// <summary>
        /// Reuses the holder when one exists. dropEntity is the highest-chance drop in the list, so
        /// it is null for direct matches, whose list is null.
        /// </summary>
        protected static BestCityConstructionWithItem Replace(BestCityConstructionWithItem field, CityConstructionDrop value, IList<DropEntity> entity)
        {
            if (field == null) field = new BestCityConstructionWithItem();
            field.cityConstruction = value;
            field.dropEntity = GetMostPossible(entity);
            return field;
        }

        /// <summary>
        /// Returns null for a null or empty sequence and keeps the earliest highest Chance. Null
        /// elements are skipped after the first, and a null first element gives way to the next
        /// non-null one. Example: chances 10, 30, 30 return the first 30.
        /// </summary>
        public static DropEntity GetMostPossible(IEnumerable<DropEntity> entities)
        {
            if (entities == null) return null;

            var iterator = entities.GetEnumerator();
            if (!iterator.MoveNext()) return null;

            var most = iterator.Current;
            while (iterator.MoveNext())
            {
                if (iterator.Current == null) continue;
                if (most == null || most.Chance < iterator.Current.Chance)
                {
                    most = iterator.Current;
                }
            }

            return most;
        }

        /// <summary>
        /// Puts preferred buildings first: a building with a contract before one without, the
        /// longer TimeLeft first between contracts, and the shorter CollectTime first when neither
        /// has one.
        /// </summary>
        protected static int CompareContracts(PlayerBuilding x, PlayerBuilding y)
        {
            var lhs = x.HasContract();
            var rhs = y.HasContract();
            if (!lhs && !rhs)
            {
                var xSettings = x.GetBuilding().GetSettings();
                var ySettings = y.GetBuilding().GetSettings();
                return xSettings.CollectTime.CompareTo(ySettings.CollectTime);
            }
            if (lhs && !rhs) return -1;
            if (!lhs) return 1;
            return x.Contract.TimeLeft.CompareTo(y.Contract.TimeLeft) * -1;
        }

        /// <summary>
        /// Same ordering, applied to each drop's placed building.
        /// </summary>
        protected static int CompareContracts(CityConstructionDrop x, CityConstructionDrop y)
        {
            var lhs = x.playerBuilding.HasContract();
            var rhs = y.playerBuilding.HasContract();
            if (!lhs && !rhs)
            {
                var xSettings = x.playerBuilding.GetBuilding().GetSettings();
                var ySettings = y.playerBuilding.GetBuilding().GetSettings();
                return xSettings.CollectTime.CompareTo(ySettings.CollectTime);
            }
            if (lhs && !rhs) return -1;
            if (!lhs) return 1;
            return x.playerBuilding.Contract.TimeLeft.CompareTo(y.playerBuilding.Contract.TimeLeft) * -1;
        }
    }

    /// <summary>
    /// Maps a building ID to the drops whose ItemID equals item.ID exactly; loot-info matches are
    /// not included.
    /// </summary>
    [Serializable]
    public class DropRelation
    {
        public ItemEntity item;
        // {buildingID, [value]}
        public Dictionary<int, List<DropEntity>> buildings;

        /// <summary>
        /// Clears and refills the map, keeping the dictionary once it exists, and item must be set
        /// first. Buildings with no match get no key, and several matches share one list.
        /// </summary>
        public void Update(IEnumerable<BuildingEntity> buildings)
        {
            var itemId = item.ID;

            if (this.buildings == null) this.buildings = new Dictionary<int, List<DropEntity>>();
            else this.buildings.Clear();

            List<DropEntity> existing;
            foreach (var building in buildings)
            {
                foreach (var value in building.Drop)
                {
                    if (value.ItemID != itemId) continue;
                    if (this.buildings.TryGetValue(building.ID, out existing))
                    {
                        existing.Add(value);
                    }
                    else
                    {
                        this.buildings.Add(building.ID, new List<DropEntity>() { value });
                    }
                }
            }
        }
    }

    public class CityItemSearchEntry
    {
        public PlayerBuilding playerBuilding;
        public DropEntity action;
    }


    /// <summary>
    /// values is keyed by drop event, and the CollectionService iterators put one key in each
    /// instance.
    /// </summary>
    [Serializable]
    public class ConstructionDrop
    {
        public BuildingEntity building;
        public Dictionary<DropEvent, List<DropEntity>> values;
    }

    [Serializable]
    public class CityConstructionDrop : ConstructionDrop
    {
        public PlayerBuilding playerBuilding;
    }

    /// <summary>
    /// dropEntity is null unless the chosen entry was a synthetic drop.
    /// </summary>
    [Serializable]
    public class BestCityConstructionWithItem
    {
        public CityConstructionDrop cityConstruction;
        public DropEntity dropEntity;
    }
}
