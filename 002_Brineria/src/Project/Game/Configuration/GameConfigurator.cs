/*
 * Applies loaded configuration text to game data and, when loading completes, links and patches
 * the loaded entities. Text configs and binary-pack configs both end up in Main.LoadXmlConfig. The
 * afterComplete handler then runs a fixed sequence. It wires buildings to their settings, levels
 * and construction sites, fills collection items and module points, and recalculates trade job
 * rewards. It also tags pet buildings and event-pack offers and adds a default buff when none
 * exists.
 */
using System;
using System.Collections.Generic;
using Brineria;
using Brineria.Game;
using Brineria.Game.Jobs;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using System.Collections;
using CityBuilder.Buildings.Wrappers;

namespace Project.Game.Configuration
{
    public class GameConfigurator : Configurator
    {
        public GameConfigurator()
        {
            // Subscribing here makes the post-load steps run whenever the base Configurator raises
            // afterComplete.
            afterComplete += OnAfterComplete;
        }

        /// <summary>
        /// Only route data can be deleted; any other config ID throws NotSupportedException.
        /// </summary>
        public override void DeleteData(ContentConfigID configID)
        {
            switch (configID) {
                case ContentConfigID.Routes:
                    GameData.Routes.DeleteAll();
                    break;
                default:
                    throw new NotSupportedException("unable to clear configuration type: " + configID);
            }
        }

        /// <summary>
        /// The culture is not used; only the text decides what gets loaded.
        /// </summary>
        protected override void ApplyConfig(ContentConfigID configID, Culture culture, string data)
        {
            Main.LoadXmlConfig(configID, data);
        }

        /// <summary>
        /// Pulls the text for the asset URI out of the pack and sends it through the text overload.
        /// </summary>
        protected override void ApplyConfig(ContentConfigID configID, Culture culture, Brineria.Game.ResourceSystem.BinaryPack binaryPack, Brineria.ResourceSystem.AssetUri uri)
        {
            string text = binaryPack.GetText(uri);
            ApplyConfig(configID, culture, text);
        }

        private void OnAfterComplete()
        {
            ResolveEntityRelations();
            RecalculateTradesPrice();
            UpdatePetsCrossReferences();
            ResolveOffersRelations();
            ResolveBuffs();
        }

        /// <summary>
        /// Returns on the first existing DropLuckyAmulet buff, so a second run adds no duplicate.
        /// Otherwise it adds one entry with empty names, hints and tags.
        /// </summary>
        private void ResolveBuffs()
        {
            foreach (BuffEntity buffEntity in GameData.Buffs) {
                if (buffEntity.Type == BuffType.DropLuckyAmulet) {
                    return;
                }
            }

            GameData.Buffs.Add(new BuffEntity {
                Type = BuffType.DropLuckyAmulet,
                affect = BuffAffect.None,
                hintIcon = Brineria.ResourceSystem.AssetUri.Empty,
                hintValue = string.Empty,
                data = BRARIMEX.Runtime.Serialization.PackList.Get(),
                Name = string.Empty,
                uiTrigger = BuffState.None,
                ID = 33,
                nextLevelValue = string.Empty,
                tags = null
            });
        }

        /// <summary>
        /// Appends the offer-pack reward tag to the nested offer of each event-pack entity;
        /// entities without such an offer are skipped.
        /// </summary>
        protected void ResolveOffersRelations()
        {
            foreach (var offerEntity in GameData.Offers)
            {
                if (!offerEntity.IsEventPack)
                {
                    continue;
                }

                var offer = offerEntity.EventPackOffer;
                if (offer == null)
                {
                    continue;
                }

                offer.tags = offer.tags + GameTags.OFFER_PACK_REWARD;
            }
        }

        /// <summary>
        /// Links each building to its settings and registers construction sites on the buildings
        /// that use them. Collection item counts receive their item entities, and module points go
        /// into their repository.
        /// </summary>
        protected void ResolveEntityRelations()
        {

            foreach (var buildSettingsEntity in GameData.BuildingSettings)
            {
                var building = DataRepositoryExtensions.GetByID(GameData.Buildings, buildSettingsEntity.ID);
                if (building == null)
                {
                    continue;
                }

                building.Settings = buildSettingsEntity;

                if (building.levels == null)
                {
                    building.levels = new DynamicArray<BuildingLevelSettingsEntity>();
                }

                // Earlier fake levels are removed first, so repeated runs do not stack them. The
                // new fake entry uses the building's base level, build time and the settings'
                // prices, and the list is re-sorted afterwards.
                building.levels.RemoveAll(it => it.fake);
                building.levels.Insert(0, new BuildingLevelSettingsEntity
                {
                    level = building.Level,
                    count = 1,
                    coinsPrice = buildSettingsEntity.CoinsPrice,
                    moneyPrice = buildSettingsEntity.MoneyPrice,
                    buildTime = building.buildTime,
                    fake = true
                });

                building.levels.Sort(BuildingLevelSettingsEntityComparer.Default);
            }

            foreach(var item in GameData.Collections)
            {
                foreach (var itemCount in item.Items)
                {
                    // Looks up each counted item by its ID and stores the entity on the count.
                    itemCount.Item = DataRepositoryExtensions.GetByID(GameData.Items, itemCount.ItemID);
                }
            }

            foreach(var module in GameData.BuildingModules)
            {
                GameData.ModulePointEntities.SaveMany(module.Points);
            }

            // Each site lists building IDs in usedIn. The site is appended to each building found,
            // creating the list on first use; unknown IDs are skipped.
            foreach (var item in GameData.ConstructionSiteEntities)
            {
                for (int i = 0; i < item.usedIn.Count; i++)
                {
                    int id = item.usedIn[i];
                    var build = DataRepositoryExtensions.GetByID(GameData.Buildings, id);
                    if (build == null) continue;
                    if (build.ConstructionSites == null)
                    {
                        build.ConstructionSites = new List<ConstructionSiteEntity>();
                    }
                    build.ConstructionSites.Add(item);
                }
            }
        }

        /// <summary>
        /// The first pass walks trade and village-trade job objectives in static quests and fills
        /// each job's reward once, with factor 0.5 and the quest's assist. The second pass fills
        /// trade jobs not reached by the first pass with no assist, then marks every reward entry
        /// of every trade job strict. The pooled set records filled job IDs and is returned to the
        /// pool at the end.
        /// </summary>
        private void RecalculateTradesPrice()
        {
            var jobs = HashSetPool<int>.Lazy.Get();
            IEnumerator<IQuestEntity> quests = GameData.Quests.GetEnumerator();
            while (quests.MoveNext())
            {
                if (!(quests.Current is StaticQuestEntity quest))
                {
                    continue;
                }

                var qt = quest.LazyStaticQuestTasks;
                for (int i = 0; i < qt.Count; i++)
                {
                    var questTask = qt[i];
                    if (!(questTask.Objective is JobObjective objective))
                    {
                        continue;
                    }

                    if (objective.Action != JobAction.CompleteTrade
                        && objective.Action != JobAction.CompleteVillageTrade)
                    {
                        continue;
                    }

                    if (!(objective.Entity.AsJob() is JobEntity job) || !job.IsTradeJob)
                    {
                        continue;
                    }

                    // An assist is set only when the quest has none and the job's professional ID
                    // is positive, so the first qualifying job decides it for that quest.
                    if (quest.Assist == null)
                    {
                        int productionID = job.professionalID;
                        if (productionID > 0)
                        {
                            quest.Assist = new QuestAssist(GameEntity.Item(productionID));
                        }
                    }

                    // A job shared by several quests is filled only once, using the assist of the
                    // first quest that reaches it.
                    if (!jobs.Contains(job.ID))
                    {
                        Brineria.Game.Trades.TradeManager.FillVillageJobEntityReward(job, 0.5f, quest.Assist);
                        jobs.Add(job.ID);
                    }
                }
            }

            var jobEnumerator = GameData.Jobs.GetEnumerator();
            while (jobEnumerator.MoveNext())
            {
                var job = jobEnumerator.Current;
                if (!job.IsTradeJob)
                {
                    continue;
                }

                if (!jobs.Contains(job.ID))
                {
                    Brineria.Game.Trades.TradeManager.FillVillageJobEntityReward(job, 0.5f, null);
                }

                for (int i = 0; i < job.reward.Count; i++)
                {
                    var ri = job.reward[i];
                    ri.strict = true;
                }
            }

            HashSetPool<int>.Lazy.Return(jobs);
        }

        /// <summary>
        /// Calls Validate on every storage config entry.
        /// </summary>
        private void ValidateEntityRelations()
        {
            var configs = GameData.StorageConfig.GetEnumerator();
            while (configs.MoveNext())
            {
                var cfg = configs.Current;
                cfg.Validate();
            }
        }

        /// <summary>
        /// Adds the pet tag to the building each pet refers to; pets whose building ID is not found
        /// are skipped.
        /// </summary>
        private void UpdatePetsCrossReferences()
        {
            foreach (Brineria.Game.PetEntity pet in GameData.Pets)
            {
                int buildingID = pet.buildingID;
                BuildingEntity building = GameData.Buildings.GetByID(buildingID);
                if (building == null)
                    continue;

                building.tags = building.tags + GameTags.PET;
            }
        }
    }
}
