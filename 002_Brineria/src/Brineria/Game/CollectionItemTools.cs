/*
 * Answers item-sourcing queries against the GameData tables: which jobs, quests, chests and
 * collections supply or consume an item, which items a player may get, which buildings run a job,
 * and how long an item takes to produce. LookupItem reads the source flags of an ItemRequest and
 * runs one private scan per enabled source. Each scan appends pooled ItemResponse objects to the
 * caller's buffer and never clears it. The building helpers chain from a job ID to BuildingEntity
 * definitions, then to the active player's placed buildings, through a pooled temporary array.
 * Shared access goes through the lazily created Mono instance.
 */
using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    public class CollectionItemTools
    {
        protected static CollectionItemTools mono;
        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public static CollectionItemTools Mono { get { return mono ?? (mono = new CollectionItemTools());} }

        /// <summary>
        /// Класс сравнения позиций по их ID
        /// </summary>
        public class ItemIDComparer : IComparer<ItemEntity>
        {
            /// <summary>
            /// Sorts ascending by ID; GetAvailableItems uses it to order its buffer.
            /// </summary>
            public static readonly IComparer<ItemEntity> Default = new ItemIDComparer();

            public int Compare(ItemEntity x, ItemEntity y)
            {
                return x.ID.CompareTo(y.ID);
            }
        }

        /// <summary>
        /// Класс сравнения позиций по уровню
        /// </summary>
        public class ItemLevelComparer : IComparer<ItemEntity>
        {
            public static readonly IComparer<ItemEntity> Default = new ItemLevelComparer();

            public int Compare(ItemEntity x, ItemEntity y)
            {
                return x.MinLevel.CompareTo(y.MinLevel);
            }
        }



        public class ItemCollectionSortComparer : IComparer<ItemCollectionEntity>
        {
            public static IComparer<ItemCollectionEntity> Default = new ItemCollectionSortComparer();


            public int Compare(ItemCollectionEntity x, ItemCollectionEntity y)
            {
                return x.SortIndex.CompareTo(y.SortIndex);
            }
        }

        /// <summary>
        /// Enabled sources append in the fixed order jobs, quests, chests, collections, after
        /// anything already in buffer. The three job-related flags share one scan, which filters by
        /// each flag on its own.
        /// </summary>
        public void LookupItem(ItemRequest request, DynamicArray<ItemResponse> buffer)
        {
            if (request.findInJobs || request.findInWorldDecors || request.findInTrades)
            {
                LookupItemInJobs(request, buffer);
            }

            if (request.findInQuest)
            {
                LookupItemInQuests(request, buffer);
            }

            if (request.findInChests)
            {
                LookupItemInChests(request, buffer);

            }

            if (request.findInCollections)
            {
                LookupItemInCollections(request, buffer);

            }
        }


        /// <summary>
        /// Adds at most one response per collection, for the first reward whose actor and item
        /// entity match and whose count is at least the requested count. Example: with 5 requested,
        /// a reward of 3 is skipped and one of 8 matches. Only collection is set on the response.
        /// </summary>
        private void LookupItemInCollections(ItemRequest request, DynamicArray<ItemResponse> buffer)
        {
            var required = request.delivery;

            foreach (var collection in GameData.Collections)
            {
                for (int j = 0; j < collection.Award.RewardItems.size; j++)
                {
                    var entity = collection.Award.RewardItems.array[j];
                    if (entity.actor != required.actor) continue;
                    if (entity.item.entity != required.item.entity) continue;
                    if (required.item.count > entity.item.count) continue;

                    var response = ItemResponse.Lazy.Get();
                    response.collection = collection;
                    buffer.Add(response);
                    break;
                }
            }
        }


        /// <summary>
        /// Null chests are skipped, and HasInReward decides each match. The first hit adds one
        /// response per chest, with only chest set.
        /// </summary>
        private void LookupItemInChests(ItemRequest request, DynamicArray<ItemResponse> buffer)
        {
            foreach (var chest in GameData.Chests)
            {
                if (chest == null) continue;

                for (int j = 0; j < chest.reward.size; j++)
                {
                    var item = chest.reward.array[j];
                    if (!item.HasInReward(request.delivery)) continue;
                    var response = ItemResponse.Lazy.Get();
                    response.chest = chest;
                    buffer.Add(response);
                    break;
                }

            }
        }

        /// <summary>
        /// Quests can only supply items, so nothing is added unless mode includes Collect. Only
        /// static quests with a non-null reward list are checked, and only their strict rewards.
        /// </summary>
        private void LookupItemInQuests(ItemRequest request, DynamicArray<ItemResponse> buffer)
        {
            if ((request.mode & ItemMode.Collect) != ItemMode.Collect) return;

            var required = request.delivery.item.count;
            var requiredActor = request.delivery.actor;
            var requiredEntity = request.delivery.item.entity;


            foreach (var quest in GameData.Quests)
            {
                var staticQuestEntity = quest as StaticQuestEntity;
                if (staticQuestEntity == null) continue;

                var rewards = staticQuestEntity.LazyReward;
                if (rewards == null) continue;

                // There is no break, so a quest with several matching rewards yields one response
                // per reward, each with that reward's count.
                for (int i = 0; i < rewards.Count; i++)
                {
                    var reward = rewards[i];
                    if (!reward.IsStrict()) continue;

                    var outcome = reward.delivery;
                    if (outcome.actor != requiredActor) continue;
                    if (outcome.item.entity != requiredEntity) continue;
                    if (outcome.item.count < required) continue;

                    var response = ItemResponse.Lazy.Get();
                    response.quest = staticQuestEntity;
                    response.count = outcome.item.count;
                    response.mode = ItemMode.Collect;
                    buffer.Add(response);
                }

            }
        }

        /// <summary>
        /// One pooled outcome array serves every job and is returned at the end. It is cleared
        /// before each GetStrictOutcome so the previous job's outcomes do not carry over.
        /// </summary>
        private void LookupItemInJobs(ItemRequest request, DynamicArray<ItemResponse> buffer)
        {
            var required = request.delivery.item.count;
            var requiredActor = request.delivery.actor;
            var requiredEntity = request.delivery.item.entity;

            var outcomes = DynamicArray<GameEntityTransfer>.Lazy.Get();

            foreach (var job in GameData.Jobs)
            {
                if (job == null) continue;

                if (!job.CanExistByDayTime(request.timeOfDay)) continue;
                // Each job kind needs its own flag: world jobs need findInWorldDecors, trade jobs
                // need findInTrades, and jobs that are neither need findInJobs. A job that is both
                // world-based and a trade job needs both of the first two.
                if (!request.findInWorldDecors && job.WorldBased) continue;
                if (!request.findInTrades && job.IsTradeJob) continue;
                if (!request.findInJobs && !job.IsTradeJob && !job.WorldBased) continue;

                // The Collect and Spend checks are independent, so one job can add up to two
                // responses, at most one per mode.
                if ((request.mode & ItemMode.Collect) == ItemMode.Collect)
                {
                    outcomes.Clear();
                    job.GetStrictOutcome(outcomes);

                    for (int i = 0; i < outcomes.size; i++)
                    {
                        var outcome = outcomes.array[i];
                        if (outcome.actor != requiredActor) continue;
                        if (outcome.item.entity != requiredEntity) continue;
                        if (outcome.item.count < required) continue;

                        var response = ItemResponse.Lazy.Get();
                        response.job = job;
                        response.count = outcome.item.count;
                        response.mode = ItemMode.Collect;
                        buffer.Add(response);
                        break;
                    }
                }


                if ((request.mode & ItemMode.Spend) == ItemMode.Spend)
                {
                    // Spend is matched only for player deliveries, and price entries are compared
                    // by entity and count only. This continue moves to the next job because
                    // nothing follows in the loop body.
                    if (!request.delivery.IsPlayerActor) continue;
                    for (int i = 0; i < job.price.Count; i++)
                    {
                        var input = job.price[i];
                        if (input.entity != requiredEntity) continue;
                        if (input.count < required) continue;

                        var response = ItemResponse.Lazy.Get();
                        response.job = job;
                        response.count = input.count;
                        response.mode = ItemMode.Spend;
                        buffer.Add(response);
                        break;
                    }
                }
            }

            DynamicArray<GameEntityTransfer>.Lazy.Return(ref outcomes);
        }

        /// <summary>
        /// Keeps Object items whose MinLevel lies in the inclusive range and that pass every active
        /// filter. It then sorts the whole buffer by ID, including entries it held before the call.
        /// </summary>
        public void GetAvailableItems(AvailableItemsRequest request, DynamicArray<ItemEntity> buffer)
        {
            var maxLevel = request.maxLevel;
            var minLevel = request.minLevel;

            var gen = request.gen;


            foreach (var item in GameData.Items)
            {
                if (item.Type != ItemType.Object) continue;

                var level = item.MinLevel;
                if (level < minLevel || level > maxLevel) continue;

                // An item passes if any requested flag fits it: World needs worldGen, Village
                // needs villageGen, and Others needs neither. Example: with gen = World|Others, an
                // item with only villageGen fails all three and is dropped.
                bool allowedgen = (gen & ItemGenType.World) == ItemGenType.World && item.TradeConfig.worldGen;
                allowedgen |= (gen & ItemGenType.Village) == ItemGenType.Village && item.TradeConfig.villageGen;
                allowedgen |= (gen & ItemGenType.Others) == ItemGenType.Others && !item.TradeConfig.worldGen && !item.TradeConfig.villageGen;


                bool allowed = allowedgen;
                // An empty tier range, a null resourceTypeId or a null player each turn their
                // filter off.
                allowed &= request.tier.IsEmpty || request.tier.Contains(item.Tier);
                allowed &= !request.resourceTypeId.HasValue || item.ResourceTypeID == request.resourceTypeId.Value;
                allowed &= request.player == null || IsAllowedItem(item, request.player, request.checkRecept);

                if (allowed)
                    buffer.Add(item);
            }

            buffer.Sort(ItemIDComparer.Default);
        }


        /// <summary>
        /// Appends every non-null building whose job list contains jobID. The overload below
        /// returns the first such building, or null.
        /// </summary>
        public void GetBuildingWithContractJob(int jobID, DynamicArray<BuildingEntity> buffer)
        {
            foreach (var building in GameData.Buildings)
            {
                if (building == null) continue;
                if (!building.jobs.Contains(jobID)) continue;
                buffer.Add(building);
            }
        }

        public BuildingEntity GetBuildingWithContractJob(int jobID)
        {
            foreach (var building in GameData.Buildings)
            {
                if (building == null) continue;
                if (!building.jobs.Contains(jobID)) continue;
                return building;
            }
            return null;
        }

        public void GetPlayerBuildingWithContractJob(int jobID, DynamicArray<PlayerBuilding> buffer)
        {
            var entityBuffer = DynamicArray<BuildingEntity>.Lazy.Get();
            GetBuildingWithContractJob(jobID, entityBuffer);
            GetPlayerBuildingsByEntities(entityBuffer, buffer);
            DynamicArray<BuildingEntity>.Lazy.Return(ref entityBuffer);
        }

        /// <summary>
        /// Adds nothing when there is no active player or city. Each placed building is kept if its
        /// definition is in buildingEntities, found by a linear Contains per building.
        /// </summary>
        public void GetPlayerBuildingsByEntities(IList<BuildingEntity> buildingEntities, IList<PlayerBuilding> buffer)
        {
            var player = GameService.ActivePlayer;
            var city = player != null ? player.City : null;
            if (city == null) return;
            foreach (var playerBuilding in city.Entity.buildings)
            {
                if (!buildingEntities.Contains(playerBuilding.Value.Building)) continue;
                buffer.Add(playerBuilding.Value);
            }
        }

        /// <summary>
        /// Adds each collection at most once, when any of its items has the given ID.
        /// </summary>
        public void GetCollectionsByItem(int itemId, Player player, DynamicArray<ItemCollectionEntity> buffer)
        {
            foreach (var collection in GameData.Collections)
            {
                for (int i = 0; i < collection.Items.Count; i++)
                {
                    var preview = collection.Items[i];
                    if (preview.Item.ID != itemId) continue;
                    buffer.Add(collection);
                    break;
                }
            }
        }

        /// <summary>
        /// A null partial makes GetPartialCollections fill only the full set.
        /// </summary>
        public static void GetFullCollections(Player player, ICollection<int> buffer)
        {
            GetPartialCollections(player, buffer, null);
        }

        /// <summary>
        /// A collection is full when the player can withdraw every item, and partial when at least
        /// one but not all can be withdrawn. Full collections never go to partial. Example: 3 items
        /// with 2 withdrawable go to partial. A collection with no items counts as full because
        /// fullyAlive starts true.
        /// </summary>
        public static void GetPartialCollections(Player player, ICollection<int> full, ICollection<int> partial)
        {
            var anyAlive = partial != null;

            foreach (var collection in GameData.Collections)
            {
                bool fullyAlive = true;
                bool minimalAlive = false;
                for (int i = 0; i < collection.Items.Count; i++)
                {
                    var preview = collection.Items[i];
                    var alive = player.CanWithdraw(preview);
                    fullyAlive &= alive;
                    minimalAlive |= alive;
                }

                if (fullyAlive)
                {
                    full.Add(collection.ID);
                }
                else if (anyAlive && minimalAlive)
                {
                    partial.Add(collection.ID);
                }
            }
        }

        public bool IsAllowedItem(ItemEntity item, Player player, bool checkRecipe)
        {
            IGameConditionEntity unsatisfied;
            return IsAllowedItem(item, player, out unsatisfied, checkRecipe);
        }

        /// <summary>
        /// The item's own conditions are checked first, and on failure unsatisfied comes from that
        /// check. With checkRecipe the ProduceJob's conditions must also hold; an item without a
        /// ProduceJob passes that step.
        /// </summary>
        public bool IsAllowedItem(ItemEntity item, Player player, out IGameConditionEntity unsatisfied, bool checkRecipe)
        {
            // check conditions
            if (!item.conditions.SatisfyAll(player, out unsatisfied))
                return false;

            // check recipe conditions
            if (checkRecipe)
            {
                var recipe = item.ProduceJob;
                if (recipe != null && !recipe.conditionEntities.SatisfyAll(player, out unsatisfied))
                    return false;
            }

            return true;

        }

        public bool IsAllowedGameEntity(GameEntity gameEntity, Player player)
        {
            IGameConditionEntity unsatisfied;
            return IsAllowedGameEntity(gameEntity, player, out unsatisfied);
        }

        /// <summary>
        /// Only item entities are checked, with the recipe check on. Any other type, or an item
        /// entity that does not resolve to an ItemEntity, is allowed with unsatisfied null.
        /// </summary>
        public bool IsAllowedGameEntity(GameEntity gameEntity, Player player, out IGameConditionEntity unsatisfied)
        {
            switch (gameEntity.type)
            {
                case GameEntityType.Item:
                    {
                        var item = gameEntity.AsItem();
                        if (item != null)
                        {
                            return IsAllowedItem(item, player, out unsatisfied, true);
                        }

                        break;
                    }
            }

            unsatisfied = null;
            return true;
        }


        /// <summary>
        /// Returns 0 without a ProduceJob, and only the item's own duration, rounded up, for tier 0
        /// or below. Higher tiers add each item input's ProduceDuration times the batches needed,
        /// rounded up; inputs of inputs are not counted.
        /// </summary>
        public int GetFullProduceTime(ItemEntity itemEntity)
        {
            var recipe = itemEntity.ProduceJob;
            if (recipe == null) return 0;

            if (itemEntity.Tier <= 0)
            {
                return Mathf.CeilToInt(itemEntity.ProduceDuration);
            }

            var output = Mathf.CeilToInt(itemEntity.ProduceDuration);

            for (int i = 0; i < recipe.price.Count; i++)
            {
                var price = recipe.price[i];
                var entity = price.entity;
                ItemEntity itemInput;
                if (entity.AsItem(out itemInput) && itemInput != null)
                {
                    // Example: own duration 30, and a price of 5 of an input that makes 2 per
                    // batch in 10. That needs ceil(5/2) = 3 batches, so the total is 30 + 10 * 3 =
                    // 60.
                    output += itemInput.ProduceDuration * Mathf.CeilToInt(price.count / (float)itemInput.ProduceCount);
                }
            }

            return output;
        }
    }
}
