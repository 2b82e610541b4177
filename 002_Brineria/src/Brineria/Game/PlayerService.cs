/*
 * Acts as the player-facing front for game actions: XP and level-ups, deposits and withdrawals,
 * chests, collections, trades, contracts, tutorial completion, city purchase, time switching,
 * offers and storage upgrades. Most public methods first check availability and return its
 * negative code unchanged, then move items through Withdraw and Deposit, then report progress to
 * QuestService and emit events. Storage and payment calls are forwarded to lazily resolved
 * services, and level-ups raised by GiveXP run OnLevelUp, which grants configured rewards, queues
 * the congratulation window and unlocks free territories. The nested Component and
 * ReactiveComponent types let helpers reach the player through a shared PlayerService.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using CityBuilder.Buildings.Data;
using Brineria.Analytics;
using Brineria.Collections;
using Brineria.Game.AI;
using Brineria.Game.Analytics;
using Brineria.Game.Commands;
using Brineria.Game.Data;
using Brineria.Game.Jobs;
using Brineria.Game.Routing;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.MVCS;
using Brineria.UI;
using UnityEngine;

namespace Brineria.Game
{
    public class PlayerService : Player.ReactiveComponent
    {
        /// <summary>
        /// Holds the owned sub-services so Dispose can release each of them; it currently contains
        /// only cityService.
        /// </summary>
        protected readonly object[] components;

        protected PlayerSave save;

        protected PlayerContractsSave contractsSave;

        /// <summary>
        /// Payment and storage work is forwarded to these lazy services through their Service
        /// property.
        /// </summary>
        protected Brineria.MVCS.LazyService<PlayerPaymentService> lazyPayment;
        protected Brineria.MVCS.LazyService<PlayerStorageService> lazyStorage;

        public readonly PlayerCityService cityService;
        
        public PlayerService(Player player)
            : base(player)
        {
            // cityService is assigned inside the array initializer, so the same instance is both
            // the public field and a disposable component.
            components = new object[]
            {
                cityService = new PlayerCityService(this),
            };

            save = new PlayerSave(player);

            // Points cityService at the current player's city; OnSwitchPlayer repeats this when
            // the player changes.
            UpdatePlayerRefs();
        }

        /// <summary>
        /// Only buildings in these construction categories are reported by
        /// GetLevelUnlocksBuildings.
        /// </summary>
        protected static ConstructionsWindowTools.Category[] allowedCategories = new []
        {
            ConstructionsWindowTools.Category.Business,
            ConstructionsWindowTools.Category.Industry,
            ConstructionsWindowTools.Category.Pets,
            ConstructionsWindowTools.Category.Decoration,
        };

        /// <summary>
        /// Fixed at false.
        /// </summary>
        protected static bool CanUseMock { get { return false; } }

        public PlayerSave Save { get { return save; } set { save = value; } }
        public PlayerContractsSave ContractsSave { get { return contractsSave; } set { contractsSave = value; } }

        #region Leveling
        /// <summary>
        /// A negative result from player.GiveXP is only logged and still returned; any positive
        /// result is taken as a level-up and runs OnLevelUp.
        /// </summary>
        public int GiveXP(int value, GameTransferGenesis genesis)
        {
            var result = player.GiveXP(value, genesis);
            if (result < 0)
            {
                UnityEngine.Debug.LogError("Error: " + result);
            }
            if (result > 0)
                OnLevelUp();
            return result;
        }

        public int GiveNextLevel(GameTransferGenesis genesis)
        {
            // Gives exactly the missing amount, e.g. XP 120 with next level at 200 gives 80.
            return GiveXP(player.GetNextLevelXP() - player.XP, genesis);
        }
        #endregion

        #region Storage
        public bool CanResizeStorage(int storageType)
        {
            return lazyStorage.Service.CanResizeStorage(storageType);
        }

        public void ResizeStorageCost(int storageType, DynamicArray<GameEntityCount> buffer)
        {
            lazyStorage.Service.ResizeStorageCost(storageType, buffer);
        }

        public bool HasNextStorageLevel(int storageType)
        {
            return lazyStorage.Service.HasNextStorageLevel(storageType);
        }

        public int ResizeStorage(int storageType, IPackObject context = null)
        {
            return lazyStorage.Service.ResizeStorage(storageType, context);
        }

        public StorageLevelEntity GetStorageLevelConfig(int storageType, int level)
        {
            return lazyStorage.Service.GetStorageLevelConfig(storageType, level);
        }
        #endregion


        public int Withdraw(DynamicArray<GameEntityCount> values)
        {
            return lazyPayment.Service.Withdraw(values);
        }

        public bool Withdraw(GameEntityCount entity)
        {
            return lazyPayment.Service.Withdraw(entity);
        }

        /// <summary>
        /// With the player as actor the count-based Deposit handles the item; otherwise the actor
        /// must resolve to a PlayerProf in the staff, or -1 is returned.
        /// </summary>
        public int Deposit(GameEntityTransfer entity, GameTransferGenesis genesis, bool allowOverflow = false)
        {
            var item = entity.item;
            // simple player deposit without any receivers
            if (entity.IsPlayerActor)
                return Deposit(item, genesis, allowOverflow);
            var receiver = entity.actor;
            var creature = Player.Staff.GetPlayerCreature(receiver);
            var count = item.count;
            // A PlayerProf that rejects the item returns -1; once it accepts, the method returns
            // -2, and only XP items change anything, raising the prof's proficiency XP and
            // advancing CollectXP plus LevelUp quests when GiveXP reports a gain.
            if (creature is PlayerProf)
            {
                var prof = (PlayerProf)creature;
                if (!prof.CanDeposit(item))
                    return -1;
                if (item.entity.Equals(GameEntity.XP))
                {
                    var result = prof.Proficiency.GiveXP(count);
                    QuestService.Advance(CreatureAdvanceData.CollectXP(receiver, count));
                    if (result > 0)
                        QuestService.Advance(CreatureAdvanceData.LevelUp(receiver, prof.Proficiency.Level));
                }
                return -2;
            }
            UnityEngine.Debug.LogError("unknown/unsupported receiver " + receiver + " (resolved creature: " + creature + ")");
            return -1;
        }

        public int Deposit(GameEntityCount gameEntityCount, GameTransferGenesis genesis, bool allowOverflow = false)
        {
            // XP goes through GiveXP so a level-up still fires OnLevelUp; every other entity goes
            // to the player's inventory deposit.
            var result = gameEntityCount.entity.Equals(GameEntity.XP)
                ? GiveXP(gameEntityCount.count, genesis)
                : player.Deposit(gameEntityCount, genesis, allowOverflow);
            // Negative results leave quests untouched; only successful deposits advance them.
            if (result < 0)
                return result;
            QuestService.Advance(InventoryAdvanceData.DepositEntity(gameEntityCount));
            QuestService.Advance(InventoryAdvanceData.HaveItem(gameEntityCount));
            // Entities of type 5 whose item is a recipe also advance the recipe quest.
            if (gameEntityCount.entity.type == 5 && gameEntityCount.entity.AsItem().IsRecept)
                QuestService.Advance(InventoryAdvanceData.DepositRecipe(gameEntityCount));
            return result;
        }

        public int Deposit(GameEntity entity, int count)
        {
            return Deposit(new GameEntityCount(entity, count),  GameTransferGenesis.Generic);
        }

        /// <summary>
        /// Returns the CanLaunchChest code, which is negative when the chest can't be launched,
        /// before any state changes.
        /// </summary>
        public int LaunchChest(PlayerChest chest)
        {
            int availability = Player.Chests.CanLaunchChest(chest);
            if (availability < 0)
            {
                return availability;
            }
            var countInChest = new GameEntityCount(chest.itemEntity, 1);
            player.Chests.LaunchChest(chest);
            QuestService.Advance(InventoryAdvanceData.LaunchChest(countInChest));
            return availability;
        }

        /// <summary>
        /// Two checks must pass before anything changes: the chest manager's CanOpenChest and the
        /// chest's own CanDeposit for the player.
        /// </summary>
        public int OpenChest(PlayerChest chest)
        {
            int availability = Player.Chests.CanOpenChest(chest);
            if (availability < 0) {
                return availability;
            }
            availability = chest.CanDeposit(Player);
            if (availability < 0)
            {
                return availability;
            }
            var countInChest = new GameEntityCount(chest.itemEntity, 1);
            // The chest item itself is taken from the inventory before rewards are paid out.
            player.Inventory.Withdraw(countInChest);

            DynamicArray<GameEntityTransfer> outcomes = chest.Reward;
            for (int i = 0; i < outcomes.size; i++) {
                GameEntityTransfer rewardOutcome = outcomes.array[i];
                // The returned value is the CanDeposit code plus every Deposit result, so a -1 or
                // -2 from a reward lowers the total.
                availability += Deposit(rewardOutcome, GameTransferGenesis.Generic);
            }
            Player.Chests.OpenChest(chest);

            QuestService.Advance(InventoryAdvanceData.CollectChestReward(new GameEntityCount(chest.itemEntity, 1)));
            return availability;
        }

        /// <summary>
        /// After both checks, each collection item and then the charge items are withdrawn, the
        /// award outcome is deposited, and 0 is returned.
        /// </summary>
        public int ExchangeCollection(ItemCollectionEntity collection)
        {
            int availability = Player.Collections.CanExcange(collection);
            if (availability < 0)
            {
                return availability;
            }
            availability = collection.CanExchange(Player);
            if (availability < 0)
            {
                return availability;
            }

            foreach (var item in collection.Items)
            {
                Withdraw((GameEntityCount)item);
            }
            Withdraw(collection.ChargeItems);

            // The outcome array is pooled and handed back when the using block ends.
            using (var outcomes = DynamicArray<GameEntityTransfer>.Get())
            {
                collection.Award.GetOutcome(outcomes);
                for (int i = 0; i < outcomes.size; i++)
                {
                    Deposit(outcomes.array[i], GameTransferGenesis.Generic);
                }
            }

            // The exchanged collection record is fetched after the award so the price events refer
            // to it.
            var playerCollection = Player.Collections.CollectionExchanged(collection);
            for (int i = 0, count = collection.Items.Count; i < count; i++)
            {
                CollectionEvent.EXCHANGE_PRICE_ITEM.Emit(playerCollection, (GameEntityCount)collection.Items[i]);
            }
            for (int i = 0, count = collection.ChargeItems.Count; i < count; i++)
            {
                CollectionEvent.EXCHANGE_PRICE_ITEM.Emit(playerCollection, collection.ChargeItems[i]);
            }

            QuestService.Advance(InventoryAdvanceData.ExchangeCollection(new GameEntityCount(GameEntity.Collection(collection.ID), 1)));
            return 0;
        }

        /// <summary>
        /// Once both checks pass, the price is withdrawn, the trade completed, rewards deposited
        /// and 0 returned; quest advancement then depends on the job and the kind of trade.
        /// </summary>
        public int ExchangeTrade(PlayerTrade trade, bool paid)
        {
            int availability = Player.Trades.IsCompletableTrade(trade);
            if (availability < 0)
            {
                return availability;
            }
            availability = trade.CanExchange(Player);
            if (availability < 0)
            {
                return availability;
            }

            for (int i = 0; i < trade.Price.Count; i++)
            {
                var price = trade.Price[i];
                Withdraw(price);
            }
            // The pack carries the paid flag under the PAID token into CompleteTrade and is
            // released after it.
            using (var install = PackFactory.Create())
            {
                install[GameTokens.PAID.value] = paid;
                Player.Trades.CompleteTrade(trade, paid, install);
            }
            var outcomes = trade.Reward;
            for (int i = 0; i < outcomes.size; i++)
            {
                var outcome = outcomes.array[i];
                Deposit(outcome, GameTransferGenesis.Generic);
            }

            var job = GameEntity.Job(trade.ID);
            // Job quests run only when the trade ID maps to a job with a positive ID; day and
            // night trades each add their own variant.
            if (job.ID > 0)
            {
                QuestService.Advance(JobAdvanceData.Complete(job, 1));
                QuestService.Advance(JobAdvanceData.CompleteTrade(job, 1));

                if (trade.entity.timeOfDay == TimeOfDay.Day)
                {
                    QuestService.Advance(JobAdvanceData.CompleteDay(job, 1));
                }
                else if (trade.entity.timeOfDay == TimeOfDay.Night)
                {
                    QuestService.Advance(JobAdvanceData.CompleteNight(job, 1));
                }
            }

            // Village, world and trader trades are exclusive branches; world trades also report
            // every reward whose actor is the player.
            if (trade.IsVillageTrade)
            {
                QuestService.Advance(JobAdvanceData.CompleteVillageTrade(job, 1));
            }
            else if (trade.IsWorldTrade)
            {
                QuestService.Advance(JobAdvanceData.CompleteWorldTrade(job, 1));

                for (int i = 0; i < outcomes.size; i++)
                {
                    var outcome = outcomes.array[i];
                    if (outcome.IsPlayerActor)
                    {
                        var entityCount = outcome.item;
                        QuestService.Advance(InventoryAdvanceData.CollectWorldTradeItem(entityCount.entity, entityCount.count));
                    }
                }
            }
            else if (trade.OnTrader)
            {
                var data = trade.GetTraderData();
                // Visit-at-home progress is counted only when the trader does not live here.
                if (!data.Presence.LivesHere)
                    QuestService.Advance(JobAdvanceData.CompleteVisitTradeAtHome((GameEntity)data.Trader.Prof.Entity, 1));
            }

            return 0;
        }

        public int SkipTrade(PlayerTrade trade)
        {
            // The skip duration comes from TradeManager and the return value is passed through
            // unchanged.
            int availability = Player.Trades.Skip(trade, TradeManager.GetSkipDuration(trade));
            return availability;
        }

        public int SpeedupSkip(PlayerTrade trade)
        {
            // A trade without a skip timer returns -1.
            var timer = trade.SkipTimer;
            if (timer == null)
                return -1;
            // The coin price is read before ForceContract runs, and the speedup events fire only
            // when forcing returns 0 or more.
            var price = new GameEntityCount(GameEntity.Coins, timer.GetCoinsPriceToForce());
            var result = ForceContract(timer);
            if (result >= 0)
            {
                PlayerTrade.SPEEDUP.Emit(trade);
                PlayerTrade.SPEEDUP_PRICE_ITEM.Emit(trade, price);
            }
            return result;
        }

        public int ForceContract(PlayerGameContract contract, bool silent = true)
        {
            // Coins are withdrawn first; if that fails, -1 is returned and the contract is left
            // alone.
            var result = Withdraw(new GameEntityCount(GameEntity.Coins, contract.GetCoinsPriceToForce()));
            if (!result)
                return -1;
            // In silent mode the contract is only flagged for forced expiration and FORCE_COMPLETE
            // is emitted; otherwise the contract's own ForceContract runs.
            if (silent)
            {
                contract.Data.HasForceExpiration = true;
                GameContract.FORCE_COMPLETE.Emit<GameContract>(contract);
            }
            else
            {
                contract.ForceContract();
            }
            return 0;
        }

        /// <summary>
        /// The coin value of the deposited resources is withdrawn first, then the resources are
        /// deposited; each failure is only logged and neither step is rolled back.
        /// </summary>
        public void MakeExchange(IList<GameEntityTransfer> toDeposit, bool allowOverflow)
        {
            var sale = GameBalance.Mono.ExchangeResourcesToCoins(toDeposit);
            if (!player.Withdraw(new GameEntityCount(GameEntity.Coins, sale)))
            {
                UnityEngine.Debug.LogError("Can't withdraw items!");
            }
            if (!player.Deposit(toDeposit, GameTransferGenesis.Generic, allowOverflow))
            {
                UnityEngine.Debug.LogError("Can't deposit items!");
            }
        }

        #region level up

        /// <summary>
        /// Order matters here: level events and quest updates come first, then configured rewards
        /// are deposited with overflow allowed, then the tutorial check, the congratulation window
        /// and free territory unlocks.
        /// </summary>
        protected virtual void OnLevelUp()
        {
            UnityEngine.Debug.Log("Player Level UP: " + player.Level);
            AnalyticSystem.Event(GameAnalyticEvent.LEVEL_UP, player.Level);
            GameNotify.Display("Level UP! Level: " + player.Level);
            Player.LEVEL_UP.Emit(player);

            Player.POST_LEVEL_UP.Emit(player);
            QuestService.OnPlayerLevelUp();

            // Rewards come from the level-up config keyed by the new level; a missing config or
            // reward list grants nothing.
            var levelupConfig = GameData.LevelUpConfig.GetByKey2(player.Level);
            if (levelupConfig != null)
            {
                var rewards = levelupConfig.reward;
                if (rewards != null)
                {
                    for (int i = 0; i < rewards.size; i++)
                    {
                        var reward = rewards.array[i];
                        Player.Deposit(reward.delivery, GameTransferGenesis.Generic, true);
                        Player.LEVEL_UP_COLLECT_ITEM.Emit(player, reward.delivery.item);
                    }
                }
            }
            UpdateTutorialComplete();
            CongratsLevelup();

            // auto unlock territory without payment
            var city = Player.City;
            // A locked territory unlocks here only if the player meets all its conditions and both
            // its coin and money prices are zero or less.
            foreach (var entry in city.Map.cityMapEntity.Territories)
            {
                var territory = entry.Value;
                if (city.IsTerritoryUnlocked(territory))
                {
                    continue;
                }
                if (!territory.conditions.SatisfyAll(Player))
                {
                    continue;
                }
                if (territory.coinsPrice <= 0 && territory.moneyPrice <= 0)
                {
                    city.UnlockTerritoryNoPay(territory);
                    FlowUnlockTerritory.HideVeilBuildings(territory);
                }
            }
        }

        private void CongratsLevelup()
        {
            // The variable is declared first because the onSuccess delegate must reference the
            // queue object that its own initializer builds.
            GameQueueObject gameQueueObject = null;
            gameQueueObject = new GameQueueObject
            {
                Context = this,
                Priority = -997,
                Delay = 0.1f,
                Func = delegate(GameQueueObject x)
                {
                    // Runs when the window queue reaches this entry: blurs the UI and opens the
                    // level-up window, whose success callback completes the queue entry and
                    // schedules quest assist.
                    FocusService.Mono.UI.Blur(true);
                    LevelupUI uiLevelup = WindowService.LevelupUI;
                    uiLevelup.onSuccess = delegate
                    {
                        if(gameQueueObject != null)
                            gameQueueObject.Complete();
                        QuestService.NextQuestAssistDelayed(true);
                    };
                    uiLevelup.Open(true).ToFront();
                }
            };
            WindowSystem.Mono.Queue.Enqueue(gameQueueObject);

            // Every building with a layout is flagged so its decorations are recomputed for the
            // new level.
            foreach (var entry in Player.City.Entity.GetBuildings())
            {
                if(entry.Layout != null)
                    entry.Layout.decorsChanged = true;
            }
        }
        #endregion

        /// <summary>
        /// Rewards for the current level are deposited before TryLevelup; any failed deposit
        /// returns -2 without leveling, and rewards already deposited stay deposited.
        /// </summary>
        public int LevelupProf(PlayerProf playerProf)
        {
            var proficiency = playerProf.Proficiency;
            if (!proficiency.CanLevelup())
                return -1;
            var rewards = playerProf.Entity.ProfessionalLevels.GetRewards(proficiency.Level);
            foreach (var reward in rewards)
            {
                var result = Deposit(reward, GameTransferGenesis.Generic, true);
                if (result < 0)
                    return -2;
                PlayerProf.LEVEL_UP_COLLECT_ITEM.Emit(playerProf, reward.item);
            }
            var newLevel = playerProf.Proficiency.TryLevelup();
            if (newLevel > 0)
            {
                // proficiency is the same object TryLevelup changed, so Level here is the new
                // level.
                QuestService.Advance(CreatureAdvanceData.LevelUp((GameEntity)playerProf.Entity, proficiency.Level));
            }
            return newLevel;
        }


        /// <summary>
        /// Returns 1 on a level-up and -1 otherwise; each buff level the new pet level reaches is
        /// unlocked.
        /// </summary>
        public int LevelupPet(PlayerPet playerPet)
        {
            // A non-positive result is returned unchanged and leaves buffs untouched.
            var result = playerPet.Proficiency.TryLevelup();
            if (result <= 0)
                return result;
            var buffs = playerPet.PetEntity.buffs;
            int buffLevel = playerPet.GetBuffLevel();
            // Advances past every buff whose required level is reached, e.g. buff levels 2, 4 and
            // 6, current index 1 and pet level 5 give index 2.
            while (buffs != null && buffLevel < buffs.Count && buffs[buffLevel].level <= playerPet.Proficiency.Level)
                buffLevel++;
            playerPet.SetBuffLevel(buffLevel);
            PlayerPet.LEVEL_UP.Emit(playerPet);
            return result;
        }

        /// <summary>
        /// Return true if we need to set tutorial ready state
        /// </summary>
        public bool SatisfyToCompleteTutorial()
        {
            // When a tutorial-complete quest is configured, only whether that quest is done
            // counts; otherwise the level threshold must be met and the primary tutorial still
            // open.
            var opQuest = QuestService.TutorialCompleteQuest();
            if (opQuest != null)
            {
                return Player.Quests.HasDone(opQuest);
            }
            if (player.Level < GameConstants.TUTORIAL_COMPLETE_LEVEL)
            {
                return false;
            }
            if (player.Tutorial.IsTutorialComplete(PlayerTutorialID.Primary))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets tutorial ready state
        /// </summary>
        public void UpdateTutorialComplete(bool force = false)
        {
            // force skips the readiness check, but an already completed primary tutorial still
            // ends the call.
            if (!force && !SatisfyToCompleteTutorial())
                return;
            if (player.Tutorial.IsTutorialComplete(PlayerTutorialID.Primary))
                return;

            // Crop contracts are forced through the active player service and every contract loses
            // its completion lock before the tutorial is marked complete.
            for (int i = 0; i < player.Commerce.contracts.Count; i++)
            {
                var pc = player.Commerce.contracts[i];
                if (pc != null)
                {
                    if (pc.IsCropContract)
                    {
                        GameService.ActivePlayerService.ForceContract(pc.view);
                    }
                    pc.view.Data.HasCompletionLock = false;
                }
            }
            player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary, true);
            // Brings the sun's time speed back to its normal rate once the tutorial is done.
            SunComponent.Instance.RestoreTimeSpeed();
        }

        /// <summary>
        /// Appends the shortfall per entry, e.g. owning 3 when 5 are required adds a count of 2;
        /// enough or surplus adds nothing, and the buffer is never cleared.
        /// </summary>
        public void GetMissedResources(IEnumerable<GameEntityCount> required, DynamicArray<GameEntityCount> buffer)
        {
            foreach (var count in required)
            {
                var exist = player.GetCount(count.entity);
                var missed = exist - count.count;
                if (missed < 0)
                {
                    buffer.Add(new GameEntityCount(count.entity, -missed));
                }
            }
        }

        /// <summary>
        /// A non-zero result from withdrawing the price or registering the city is logged and
        /// returned; a null price is free.
        /// </summary>
        public int BuyCity(CityMapEntity cityEntity)
        {
            int success = 0;
            if (cityEntity.price != null)
            {
                if ((success = Withdraw(cityEntity.price)) != 0)
                {
                    Debug.LogError("Can't withdraw city cost, error: " + success);
                    return success;
                }
            }
            // An existing city with this scene name is reused; otherwise a new one is built from a
            // fresh save record.
            PlayerCity playerCity = Player.country.GetCity(cityEntity.SceneName);
            if (playerCity == null)
            {
                var save = new PlayerCityEntity();
                save.SceneName = cityEntity.SceneName;
                playerCity = new PlayerCity(player, save);
            }

            var name = cityEntity.SceneName;
            // Maps come from the config matching the save version, falling back to the default
            // config with a logged error.
            var mapsConfig = MapConfigStorage.ByVesion(this.save.Version);
            if (mapsConfig == null)
            {
                mapsConfig = MapConfigStorage.Default();
                Debug.LogError(string.Concat("Unable to get MapConfig by version ", this.save.Version, ". Using default which is ", mapsConfig.vesion));
            }
            var map = mapsConfig.GetMapEntity(name);
            playerCity.InitializeMaps(name, map);
            playerCity.Camera = new CameraControl.Preset(cityEntity.cameraPosition);
            playerCity.Entity.Unlocked = true;
            if ((success = player.country.RegisterCity(playerCity)) != 0)
            {
                Debug.LogError("Can't register city, error: " + success);
                return success;
            }

            // Visiting traders are invalidated so they account for the new city.
            TradersManager.Mono.ForceInvalidateVisitTraders();
            return success;
        }


        /// <summary>
        /// Withdraws the bazaar price, then deposits one item; a non-zero withdraw or a negative
        /// deposit is logged and returned, else the deposit result is returned.
        /// </summary>
        public int BuyBazaarItem(ItemEntity item)
        {
            var result = 0;
            if ((result = Withdraw(item.bazaarPrice)) != 0)
            {
                UnityEngine.Debug.LogError("Can't withdraw bazaar price, error: " + result);
                return result;
            }
            if ((result = Deposit(new GameEntityCount(item, 1), GameTransferGenesis.Generic)) < 0)
            {
                UnityEngine.Debug.LogError("Can't deposit bazaar item, error: " + result);
                return result;
            }
            return result;
        }

        #region IPlayerSaveWriter
        protected override void OnSwitchPlayer()
        {
            base.OnSwitchPlayer();
            UpdatePlayerRefs();
        }

        private void UpdatePlayerRefs()
        {
            cityService.City = player != null ? player.City : null;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposes each disposable component and clears every slot, including slots that hold
            // non-disposable objects.
            for (int i = 0, count = components.Length; i < count; i++)
            {
                var disposable = components[i] as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
                components[i] = null;
            }
        }

        #endregion

        #region Level Up

        /// <summary>
        /// Skips buildings tagged OLD, not buyable, or outside allowedCategories; appends nothing
        /// else to the caller's buffer.
        /// </summary>
        public static DynamicArray<GameEntityCount> GetLevelUnlocksBuildings(int level, DynamicArray<GameEntityCount> buffer)
        {
            foreach (var buildingEntity in GameData.Buildings)
            {
                if (buildingEntity.HasTag(GameTags.OLD))
                {
                    continue;
                }
                if (!buildingEntity.AllowBuy)
                {
                    continue;
                }
                var category = WindowTools.constructions.GetCategory(buildingEntity);
                if (Array.IndexOf(allowedCategories, category) == -1)
                {
                    continue;
                }
                // Buildings unlocked earlier are listed only if their level table has a positive
                // extra count at exactly this level, e.g. a level 3 building with an entry of
                // count 2 at level 5.
                if (buildingEntity.Level < level)
                {
                    foreach (var levelEntry in buildingEntity.levels)
                    {
                        if (levelEntry.level == level && levelEntry.count > 0)
                        {
                            buffer.Add(new GameEntityCount(buildingEntity, levelEntry.count));
                            break;
                        }
                    }
                }
                // Buildings first unlocked at this level are added with the single-entity
                // constructor.
                if (buildingEntity.Level == level)
                {
                    buffer.Add(new GameEntityCount(buildingEntity));
                }
            }
            return buffer;
        }
        #endregion

        #region City

        public GameEntityCount GetSwitchTimeCost()
        {
            // Switching costs 10 coins, or nothing during the primary tutorial.
            var coins = 10;
            if (Player.Tutorial.IsPrimaryTutorial())
            {
                coins = 0;
            }
            return new GameEntityCount(GameEntity.Coins, coins);
        }

        public int SwitchTime(TimeOfDay timeOfDay, bool force)
        {
            var city = Player.City;

            var toPay = GetSwitchTimeCost();
            // Affordability is checked before switching, and coins are withdrawn only after the
            // switch succeeds, so -2 or -1 leave the player's coins unchanged.
            if (!Player.CanWithdraw(toPay))
                return -2;
            if (!city.SwitchTimeOfDay(timeOfDay, force))
                return -1;
            Withdraw(toPay);
            QuestService.Advance(CityAdvanceData.SwitchTime(city));
            var sun = SunComponent.Instance;
            // The sun is synced to the city's local time only when a SunComponent instance exists.
            if (sun)
                sun.Now = city.LocalTime;
            return 0;
        }

        #endregion

        public IFuture AcceptSpecialOffer(PlayerOffer offer)
        {
            // Without a payment service, or when the offer can't be accepted, a rejected promise
            // is returned before any payment starts.
            PaymentService paymentService = Brineria.MVCS.Context.app.GetObject<PaymentService>();
            if (paymentService == null)
            {
                return Promise.Reject();
            }
            if (player.Offers.CanAcceptOffer(offer) < 0)
            {
                return Promise.Reject("Can't accept special offer");
            }

            var payment = paymentService.ProcessPayment(offer.Entity.OfferPayment);
            // AcceptOffer is attached to the payment future through Promise.Tap, and Tap's result
            // is returned.
            return Promise.Tap(payment, () =>
            {
                Player.Offers.AcceptOffer(offer);
            });
        }

        public void ApplyOfferRewards(OfferEntity offer, DynamicArray<GameEntityTransfer> buffer, GameTransferGenesis genesis)
        {
            var entityCountBuffer = DynamicArray<GameEntityCount>.Lazy.Get();

            var chestLoot = DynamicArray<GameEntityTransfer>.Lazy.Get();
            // Chest items are replaced by loot rolled for the player's level, and each loot entry
            // is deposited; other transfers are deposited as they are, all with overflow allowed.
            foreach (var transfer in buffer)
            {
                ItemEntity item;
                GameEntity entity = transfer.item.entity;
                if ((entity.AsItem(out item)) && item.IsChest)
                {
                    ChestEntity chest = GameData.Chests.GetByKey2(item.ID);
                    chestLoot.Clear();
                    ChestTools.Mono.GetOutcome(chest, Player.Level, Player, chestLoot);
                    foreach (var lootItem in chestLoot)
                    {
                        entityCountBuffer.Add(lootItem.item);
                        Deposit(lootItem, genesis, true);
                    }
                }
                else
                {
                    entityCountBuffer.Add(transfer.item);
                    Deposit(transfer, genesis, true);
                }
            }
            // The rewards array goes back to the pool right after the event is emitted, so
            // listeners can't rely on it afterwards.
            OfferRewardsEvent.SHOW_REWARDS.Emit(new OfferRewardsEvent() {offer = offer, rewards = entityCountBuffer});
            DynamicArray<GameEntityCount>.Lazy.Return(ref entityCountBuffer);
            DynamicArray<GameEntityTransfer>.Lazy.Return(ref chestLoot);
        }

        #region Binding

        /// <summary>
        /// Gives helper objects access to the service and its player; Player is null when no
        /// service was supplied.
        /// </summary>
        public class Component : IHavePlayer, IHavePlayerService
        {
            protected readonly PlayerService playerService;

            public Component(PlayerService service)
            {
                this.playerService = service;
            }

            public Player Player { get { return playerService != null ? playerService.Player : null; } }

            public PlayerService PlayerService { get { return playerService; } }
        }

        /// <summary>
        /// Reactive counterpart of Component, with the same null handling for Player.
        /// </summary>
        public class ReactiveComponent : ReactiveObject, IHavePlayer, IHavePlayerService
        {
            protected readonly PlayerService playerService;

            public ReactiveComponent(PlayerService service)
            {
                this.playerService = service;
            }
            public static readonly string PlayerServiceProperty = "PlayerService";
            public Player Player { get { return playerService != null ? playerService.Player : null; } }

            public PlayerService PlayerService { get { return playerService; } }
        }
        #endregion

    }
}
