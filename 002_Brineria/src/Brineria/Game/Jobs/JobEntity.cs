/*
 * Holds one job's configuration and derives from it the job's price, reward, icon and kind. Reward
 * queries scan the reward list in order and mostly take the first entry delivered to the player.
 * Production lookups filter that list by entity type 5, and the view, reproducibility and craft or
 * crop checks all build on that lookup. GetOutcome rolls the probable rewards into a caller's
 * buffer and returns how many entries it added, with a separate path for world-based jobs. The
 * implicit conversion lets a job be passed wherever a GameEntity is expected, and GetIconView
 * relies on it.
 */
namespace Brineria.Game.Jobs {
    using System;
    using System.Collections.Generic;
    using CityBuilder.Buildings.Data;
    using Game.Config;
    using ResourceSystem;
    using Brineria.ResourceSystem;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Extensions;
    using BRARIMEX.Utility;
    using UnityEngine;

    public class JobEntity : IHaveEntityStatus, IObjectWithTags, IHaveID, IHaveIcon, IHaveName, ICommerceAgent {
        /// <summary>
        /// Job IDs strictly above this value count as trade jobs (see IsTradeJob).
        /// </summary>
        public const int TRADE_JOBS_OFFSET = 10000;

        public int       ID { get; set; }
        public string caption;
        public string descriptions;

        public AssetUri  iconPath;
        public AssetUri  profIcon;
        public int       interactionID;
        public int       duration;
        public ObjectWithTags    tags;
        /// <summary>
        /// Loads the prefab from Resources on every access; the result is not cached.
        /// </summary>
        public GameObject actionIcon { get { return Resources.Load<GameObject>(iconPath.AsText(true, true, false)); } }
        public int       maxCount;
        public int       coinsSkipPrice;
        public int       professionalID;
        public List<int> cities;
        public List<IGameConditionEntity>   conditionEntities;
        public WorldBasedSpawnPlace spawnTerritory;

        [ViewField]
        public List<ProbableRewardItem> reward;

        public List<JobGeneratorDescription> generatorDescriptions;
        public TimeOfDay timeOfDay = TimeOfDay.Any;
        public EntityStatus EntityStatus { get; set; }
        /// <summary>
        /// Returns -1 when the job has no condition list at all.
        /// </summary>
        public int          LevelCondition { get { return conditionEntities != null ? conditionEntities.PlayerLevelCondition() : -1; } }

        // Job properties
        public bool WorldBased { get { return spawnTerritory != WorldBasedSpawnPlace.None; } }
        protected InteractionEntity interaction;
        /// <summary>
        /// Lazily resolves and caches the interaction by interactionID. Once a non-null result is
        /// cached, later changes to interactionID are not picked up. A null lookup is retried on
        /// the next access.
        /// </summary>
        public InteractionEntity    Interaction { get { return interaction ?? (interaction = GameData.Interactions.GetByID(interactionID)); } }

        public List<GameEntityCount>    price;
        public List<int>                decors;
        public List<int>                allowedBuildings;
        public List<BuildingClass>      allowedBuildingTypes;
        public float                    moneyRewardProbability;
        public int                      rewardExpMax;
        public int                      rewardDollarsMax;
        public bool HasViewOverride { get { return tags.HasTag(GameTags.USE_ICON); } }
        public bool ShowPriceView { get { return tags.HasTag(GameTags.SHOW_PRICE); } }
        public bool ShowRewardPrefab { get { return tags.HasTag(GameTags.SHOW_REWARD_PREFAB); } }
        /// <summary>
        /// Strict comparison: ID 10001 is a trade job, ID 10000 is not.
        /// </summary>
        public bool IsTradeJob { get { return ID > TRADE_JOBS_OFFSET; } }
        public string Name { get { return caption; } }

        /*
            Job difficulty
         */
        public JobEntityDifficulty difficulty;

        /*
            Defines value that indicates whether the job can be executed at the moment.
            :param value: a day time
         */
        public bool CanExistByDayTime(TimeOfDay value) { return (timeOfDay & value) != 0; }
        /// <summary>
        /// True if at least one generator description uses JobGenerationType.Always. A null or
        /// empty list yields false.
        /// </summary>
        public bool CanAutoCreate {
            get {
                if (generatorDescriptions.IsNullOrEmpty()) return false;

                for (int i = 0; i < generatorDescriptions.Count; i++) {
                    JobGeneratorDescription generatorDescription = generatorDescriptions[i];
                    if (generatorDescription.jobGenerationType == JobGenerationType.Always) return true;
                }

                return false;
            }
        }

        #region IObjectWithTags
        /// <summary>
        /// The explicit interface members treat a null tag set as empty, so Count is 0 and Contains
        /// is false.
        /// </summary>
        int IObjectWithTags.Count { get { return tags != null ? tags.Count : 0; } }

        bool IObjectWithTags.Contains(Tag value) { return tags != null && tags.Contains(value); }
        bool IObjectWithTags.IsSubsetOf(IObjectWithTags other) { return TagUtility.IsSubsetOf(tags, other); }
        bool IObjectWithTags.Overlaps(IObjectWithTags other) { return TagUtility.Overlaps(tags, other); }
        #endregion

        #region Price / reward info
        /// <summary>
        /// Returns the count of the first reward that is strict, delivered to the player and for
        /// the given entity. Probabilistic rewards are ignored, and the result is 0 when nothing
        /// matches.
        /// </summary>
        public int GetRewardCount(GameEntity gameEntity) {
            for (int i = 0; i < reward.Count; i++) {
                ProbableRewardItem rewardItem = reward[i];

                if (!rewardItem.IsStrict()) continue;

                if (!rewardItem.delivery.IsPlayerActor) continue;

                GameEntityCount rewardTransfer = rewardItem.Reward;

                if (!rewardTransfer.entity.Equals(gameEntity)) continue;

                return rewardItem.Reward.count;
            }
            return 0;
        }

        /// <summary>
        /// Only the first price entry for the entity is counted. A later duplicate entry for the
        /// same entity is ignored.
        /// </summary>
        public int GetPriceCount(GameEntity gameEntity) {
            for (int i = 0; i < price.Count; i++) {
                GameEntityCount priceItem = price[i];

                if (!priceItem.entity.Equals(gameEntity)) continue;

                return priceItem.count;
            }
            return 0;
        }

        /// <summary>
        /// The first price entry is treated as the main price. GameEntityCount.Void is returned
        /// when there is no price.
        /// </summary>
        public GameEntityCount GetMainPrice() {
            if (price == null || price.Count < 1) return GameEntityCount.Void;

            return price[0];
        }
        public bool HasProductionItem() {
            return GetProductionItem() != null;
        }

        /// <summary>
        /// Returns the first player-delivered reward whose entity has the given type, regardless of
        /// its probability, or null.
        /// </summary>
        public ProbableRewardItem GetMainProduction(int type) {
            for (int i = 0, l = reward.Count; i < l; i++) {
                ProbableRewardItem rewardItem = reward[i];

                if (!rewardItem.delivery.IsPlayerActor) continue;

                GameEntity gameEntity = rewardItem.Reward.entity;
                if (gameEntity.type != type) continue;

                return rewardItem;
            }
            return null;
        }

        public ProbableRewardItem GetProductionItem() {
            return GetMainProduction(5);
        }

        public GameEntity GetProductionEntity() {
            ProbableRewardItem rewardItem = GetProductionItem();
            // With no production reward, returns the default GameEntity value instead of null.
            return rewardItem != null ? rewardItem.Reward.entity : default(GameEntity);
        }
        #endregion

        #region View
        public AssetUri GetIconPath() {
            return iconPath;
        }

        /// <summary>
        /// Precedence is view override, then price view, then production reward. Both the override
        /// and the last fallback return this job itself through the implicit GameEntity conversion.
        /// </summary>
        public GameEntity GetIconView() {
            if (HasViewOverride)
                return this;

            if (ShowPriceView)
                return GetMainPrice().entity;

            ProbableRewardItem productIetm = GetMainProduction(5);
            return productIetm != null ? productIetm.Reward.entity : this;
        }

        public bool ShowCounter() {
            if (IsReproducible())
                return true;

            return false;
        }
        #endregion

        #region Resource management
        /// <summary>
        /// A job is reproducible when it has exactly one price entry and that entity equals its
        /// production reward. For example, a job that costs one kind of item and produces that same
        /// item qualifies. Two price entries make it not reproducible.
        /// </summary>
        public bool IsReproducible() {
            if (price == null) return false;
            if (price.Count != 1) return false;

            GameEntityCount priceItem = price[0];
            ProbableRewardItem rewardProduction = GetProductionItem();

            if (rewardProduction == null) return false;

            return priceItem.entity.Equals(rewardProduction.Reward.entity);
        }
        public int GetRandomDecor() {
            return decors.GetRandom();
        }
        #endregion

        /// <summary>
        /// Checks run in a fixed order, and the first matching tag decides. Unlike GetIconView, the
        /// view override here returns the main price entity rather than the job.
        /// </summary>
        public GameEntity GetPrefabView() {
            if (HasViewOverride) return GetMainPrice().entity;
            if (ShowRewardPrefab) return GetProductionEntity();
            if (ShowPriceView) return GetMainPrice().entity; // Price uses for bonus
            if (IsReproducible()) return GetProductionEntity(); // Reward uses for counter

            return GetProductionEntity();
        }

        public override string ToString() {
            return string.Format("JobEntity {0}", ID);
        }


        /// <summary>
        /// Appends the rewards granted by one run of the job to buffer and returns how many it
        /// appended. World-based jobs consider only player-delivered rewards and use special rules
        /// for money, XP and type 10. Other jobs roll every reward independently.
        /// </summary>
        public int GetOutcome(IList<GameEntityTransfer> buffer) {
            int rewardCount = 0;

            if (WorldBased) {

                for (int i = 0; i < reward.Count; i++) {
                    ProbableRewardItem rewardItem = reward[i];
                    // In the world-based path, rewards delivered to any other actor are skipped
                    // entirely, even strict ones.
                    if (rewardItem.delivery.IsPlayerActor) {
                        switch (rewardItem.Reward.entity.type) {
                            case GameEntity.GENERIC:
                                switch (rewardItem.Reward.entity.ID) {
                                    case GameEntity.MONEY_ID:
                                        // Money uses moneyRewardProbability as a percent chance
                                        // instead of the item's own probability. A value of 25
                                        // gives about one chance in four.
                                        if (UnityEngine.Random.Range(0f, 100f) < moneyRewardProbability) {
                                            // The integer overload of Random.Range excludes its
                                            // maximum. With a count of 5 and rewardDollarsMax 10,
                                            // the amount is 5 to 9 coins, and it is then converted
                                            // to money.
                                            int amount = UnityEngine.Random.Range(rewardItem.Reward.count, rewardDollarsMax);

                                            buffer.Add(GameEntityTransfer.Player(GameEntity.Money, GameBalance.Mono.ExchangeCoinsToMoney(amount)));
                                            rewardCount += 1;
                                        }
                                        break;

                                    case GameEntity.XP_ID:
                                        // XP is always granted here, regardless of the item's
                                        // probability. It is drawn from the item count up to
                                        // rewardExpMax, with the maximum excluded.
                                        buffer.Add(GameEntityTransfer.Player(GameEntity.XP, UnityEngine.Random.Range(rewardItem.Reward.count, rewardExpMax)));
                                        rewardCount += 1;
                                        break;

                                    default:
                                        Debug.LogError("Unknown reward for wild life " + rewardItem.Reward.entity);

                                        // Other generic rewards log an error but are still rolled
                                        // and granted as configured.
                                        if (ProbableRewardItem.DropSuccessful(rewardItem)) {
                                            buffer.Add(rewardItem.delivery);
                                            rewardCount += 1;
                                        }

                                        break;
                                }
                                break;

                            case 10:
                                if (ProbableRewardItem.DropSuccessful(rewardItem)) {
                                    // On a successful drop, the entity ID selects a WildLifeConfig
                                    // entry. One of that entry's items is then picked at random in
                                    // place of the configured reward.
                                    WildLifeItemConfig wildLifeItemConfig = GameData.WildLifeConfig.GetItem(rewardItem.Reward.entity.ID);

                                    if (wildLifeItemConfig != null) {
                                        GameEntityChance selectedItem = wildLifeItemConfig.items.GetRandomValue();
                                        buffer.Add(GameEntityTransfer.Player(selectedItem.entity, selectedItem.count));
                                        rewardCount += 1;
                                    }
                                    else {
                                        Debug.LogError("Unknown reward for wild life " + rewardItem.Reward.entity);
                                    }
                                }
                                break;

                            default:
                                if (ProbableRewardItem.DropSuccessful(rewardItem)) {
                                    buffer.Add(rewardItem.delivery);
                                    rewardCount += 1;
                                }
                                break;
                        }
                    }

                }

                // Runs once after the loop, so buffs are applied to the buffer that has been built.
                BuffsService.Mono.ApplyWildlifeRealtimeRewardBuffs(this, buffer);
                return rewardCount;
            }

            // For jobs that are not world-based, each reward is rolled with its own probability,
            // whatever actor it is delivered to.
            for (int i = 0; i < reward.Count; i++) {
                ProbableRewardItem rewardItem = reward[i];

                if (!ProbableRewardItem.DropSuccessful(rewardItem)) continue;
                buffer.Add(rewardItem.delivery);
                rewardCount += 1;
            }
            return rewardCount;
        }
        /// <summary>
        /// Adds only strict rewards, so the result involves no randomness. It returns how many it
        /// added.
        /// </summary>
        public int GetStrictOutcome(IList<GameEntityTransfer> buffer) {
            int         rewardCount = 0;

            for (int i = 0; i < reward.Count; i++) {
                ProbableRewardItem rewardItem = reward[i];

                if (!rewardItem.IsStrict()) continue;
                buffer.Add(rewardItem.delivery);
                rewardCount += 1;
            }
            return rewardCount;
        }


        public void GetPrice(DynamicArray<GameEntityCount> buffer) { buffer.AddRange(price); }
        /// <summary>
        /// The reward preview lists only guaranteed rewards, by delegating to GetStrictOutcome.
        /// </summary>
        public void GetReward(DynamicArray<GameEntityTransfer> buffer) { GetStrictOutcome(buffer); }



        #region Building Jobs conditions
        /// <summary>
        /// A craft job's production reward is an item whose produceJobID points back to this job
        /// and whose Tier is above 0. IsCropJob applies the same checks with Tier 0 or below, so a
        /// job is never both.
        /// </summary>
        public bool IsCraftJob {
            get {
                ProbableRewardItem mainProduction = GetProductionItem();
                if (mainProduction == null) return false;

                GameEntity rewardEntity = mainProduction.Reward.entity;
                if (rewardEntity.type != GameEntity.ITEM) return false;

                ItemEntity itemEntity = rewardEntity.AsItem();
                if (itemEntity == null) return false;

                if (itemEntity.produceJobID != ID) return false;

                return itemEntity.Tier > 0;
            }
        }

        public bool IsCropJob {
            get {
                ProbableRewardItem mainProduction = GetProductionItem();
                if (mainProduction == null) return false;

                GameEntity rewardEntity = mainProduction.Reward.entity;
                if (rewardEntity.type != GameEntity.ITEM) return false;

                ItemEntity itemEntity = rewardEntity.AsItem();
                if (itemEntity == null) return false;

                if (itemEntity.produceJobID != ID) return false;

                return itemEntity.Tier <= 0;
            }
        }

        /// <summary>
        /// Asks for the building that has this job as a contract job, and checks whether it is a
        /// tree building.
        /// </summary>
        public bool IsTreeJob {
            get {
                BuildingEntity building = CollectionItemTools.Mono.GetBuildingWithContractJob(ID);

                return (building != null && building.IsTreeBuilding());
            }
        }

        public bool IsDestroyJob { get { return this.HasTag(GameTags.DESTROY_BUILDING); } }
        public bool IsRestorationJob { get { return this.HasTag(GameTags.RESTORATION); } }
        /// <summary>
        /// A feeding job paid in pet snacks.
        /// </summary>
        public bool IsHCPetFeeding { get { return this.HasTag(GameTags.FEEDING) && GetMainPrice().entity == GameConstants.PET_FOOD; } }
        /// <summary>
        /// Null reward entries are skipped. The method returns true at the first reward whose
        /// entity is a chest item, whatever its actor or probability.
        /// </summary>
        public bool HasChestInReward() {
            for (int i = 0; i < reward.Count; i ++) {
                ProbableRewardItem rewardItem = reward[i];
                if (rewardItem == null) continue;

                GameEntityCount entityCount = rewardItem.Reward;
                ItemEntity itemEntity;
                if (entityCount.entity.AsItem(out itemEntity) && itemEntity.IsChest)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first HasItem inventory condition whose item is flagged IsRecept. It returns
        /// null when there are no conditions or none match.
        /// </summary>
        public InventoryCondition GetReceptCondition() {
            if (conditionEntities == null) return null;
            for (int i = 0; i < conditionEntities.Count; i++) {
                var matCondition = conditionEntities[i] as InventoryCondition;
                if (matCondition == null || matCondition.ConditionType != InventoryConditionType.HasItem)
                    continue;

                ItemEntity itemEntity;
                if (matCondition.Entity.AsItem(out itemEntity) && itemEntity.IsRecept)
                    return matCondition;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// A null job converts to a job entity with ID 0.
        /// </summary>
        public static implicit operator GameEntity(JobEntity entity) {
            return GameEntity.Job(entity != null ? entity.ID : 0);
        }
    }
}
