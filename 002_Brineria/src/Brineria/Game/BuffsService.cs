/*
 * Keeps the current player's list of active buffs and applies them to the outcomes of contracts,
 * trades and world-based wildlife jobs. Buffs enter through RegisterBuff or UpdatePet, which
 * either update a matching entry in place or append a new one, and they leave through
 * UnregisterBuff or a full clear when the player switches. Each add, change and removal emits the
 * matching RuntimeBuff event. Callers pass a reward buffer or a duration or spawn time to the
 * Apply methods, which loop over every buff in list order. For each buff, a private method adds,
 * scales or shortens the value, and every buff that takes effect emits an APPLY event with the
 * Calculate state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Brineria.MVCS;
using Brineria.Game.Config;
using Brineria.Game.Events;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{

    public class BuffsService : PlayerAwareService
    {
        protected const bool APPLY_FIRST_BUFF_ONLY = false;

        /// <summary>
        /// Backing field for Mono; it stays null until the first read of Mono.
        /// </summary>
        protected static BuffsService mono;

        public static BuffsService Mono
        {
            // Resolves the instance through Domain.App.GetObject on first access and caches it, so
            // later reads skip the lookup.
            get { return mono ?? (mono = Domain.App.GetObject<BuffsService>()); }
        }

        /// <summary>
        /// Only the first Buffs.size slots of Buffs.array are live; every loop in this class reads
        /// the array directly up to size.
        /// </summary>
        public DynamicArray<RuntimeBuff> Buffs = new DynamicArray<RuntimeBuff>();

        public override void InjectEvents(IEventDispatcher dispatcher)
        {
            base.InjectEvents(dispatcher);
            dispatcher.Tie(PlayerEvents.SWITCHING, OnPlayerSwitching);
        }

        /// <summary>
        /// Empties the list on a player switch without calling OnBuffRemoved, so no REMOVED events
        /// are emitted for the buffs that are dropped.
        /// </summary>
        private void OnPlayerSwitching()
        {
            Buffs.Clear();
        }

        public RuntimeBuff GetBuffByOwner(object owner)
        {
            // Linear scan by reference equality on owner; it returns the first match in list
            // order. A null owner matches the first buff whose owner is also null.
            for (int i = 0; i < Buffs.size; ++i)
            {
                var buff = Buffs.array[i];
                if (buff.owner != owner) continue;
                return buff;
            }
            return null;
        }

        /// <summary>
        /// Compares each buff's GetOwnerAsEntity result with the given entity rather than the raw
        /// owner object, and returns the first match or null.
        /// </summary>
        public RuntimeBuff GetBuffByOwnerEntity(GameEntity owner)
        {
            for (int i = 0; i < Buffs.size; ++i)
            {
                var buff = Buffs.array[i];
                if (buff.GetOwnerAsEntity() != owner) continue;
                return buff;
            }
            return null;
        }

        /// <summary>
        /// Returns the first buff of this type only when RuntimeBuff.DropSuccessful passes for it,
        /// and null otherwise, including when no buff of the type exists.
        /// </summary>
        public RuntimeBuff GetProbableBuffByType(BuffType type)
        {
            var buff = GetBuffByType(type);
            return buff != null && RuntimeBuff.DropSuccessful(buff) ? buff : null;
        }

        /// <summary>
        /// Matches by the entity's ID rather than by reference, so a different BuffEntity instance
        /// with the same ID finds the stored buff.
        /// </summary>
        public RuntimeBuff GetBuff(BuffEntity entity)
        {
            for (int i = 0; i < Buffs.size; ++i)
            {
                var buff = Buffs.array[i];
                if (buff.entity.ID != entity.ID) continue;
                return buff;
            }
            return null;
        }

        public RuntimeBuff GetBuffByType(BuffType type)
        {
            for (int i = 0; i < Buffs.size; ++i)
            {
                var buff = Buffs.array[i];
                if (buff.Type != type) continue;
                return buff;
            }
            return null;
        }

        /// <summary>
        /// Return codes: 1 means an entry with the same owner was updated, 2 means an entry of the
        /// same type was updated, and 0 means the buff was appended. In cases 1 and 2 the passed
        /// object is not stored.
        /// </summary>
        private int RegisterBuff(RuntimeBuff buff)
        {
            // Owner matching comes first. A pet that is registered twice therefore replaces its
            // earlier buff even if the buff type has changed, because the entity is overwritten
            // while the owner is kept.
            RuntimeBuff change = GetBuffByOwner(buff.owner);
            if (change != null)
            {
                change.config = buff.config;
                change.entity = buff.entity;
                OnBuffChanged(change);
                return 1;
            }

            // With no owner match, a buff of the same type takes the new config and owner but
            // keeps its entity, so at most one entry per type is created through this path.
            change = GetBuffByType(buff.Type);
            if (change != null)
            {
                change.config = buff.config;
                change.owner = buff.owner;
                OnBuffChanged(change);
                return 2;
            }

            Buffs.Add(buff);
            OnBuffAdded(buff);

            return 0;
        }

        /// <summary>
        /// Wraps the parts in a RuntimeBuff and passes it to the private overload. The owner
        /// defaults to null, and null owners match each other in GetBuffByOwner.
        /// </summary>
        public int RegisterBuff(BuffEntity entity, BuffConfig config, object owner = null)
        {
            return RegisterBuff(new RuntimeBuff
            {
                entity = entity,
                config = config,
                owner = owner,
            });
        }

        public int UnregisterBuff(RuntimeBuff buff)
        {
            // Returns -1 and emits nothing when the buff is not in the list; it returns 0 after
            // removal and the REMOVED event.
            if (!Buffs.Remove(buff)) return -1;
            OnBuffRemoved(buff);
            return 0;
        }

        /// <summary>
        /// Registers the buff of the pet's current level, with the pet as owner. It does nothing
        /// when the pet, its PetEntity or its level buff is null.
        /// </summary>
        public void UpdatePet(PlayerPet pet)
        {
            if (pet == null) return;
            if (pet.PetEntity == null) return;

            var petLevel = pet.GetBuff();
            if (petLevel == null) return;

            var buff = new RuntimeBuff
            {
                config = petLevel.buffConfig,
                owner = pet,
                entity = pet.PetEntity.Buff
            };

            // Because the owner is the pet object, calling this again after the pet levels up
            // takes the owner path in RegisterBuff and updates the existing entry.
            RegisterBuff(buff);
        }

        private void OnBuffAdded(RuntimeBuff buff)
        {
            Debug.Log("Buff added "+buff);
            RuntimeBuff.ADDED.Emit(buff);
        }

        private void OnBuffChanged(RuntimeBuff buff)
        {
            Debug.Log("Buff updated "+buff);
            RuntimeBuff.CHANGED.Emit(buff);
        }

        private void OnBuffRemoved(RuntimeBuff buff)
        {
            Debug.Log("Buff removed "+buff);
            RuntimeBuff.REMOVED.Emit(buff);
        }

        /// <summary>
        /// Called once per buff that took effect in each Apply loop, so one call that hits three
        /// buffs emits three APPLY events.
        /// </summary>
        public void BuffCalculated(RuntimeBuff buff)
        {
            Debug.Log("Buff applied: "+buff);
            RuntimeBuff.APPLY.Emit(buff, BuffState.Calculate);
        }

        /// <summary>
        /// Finds a buff by the transfer's source entity and emits APPLY in the Reward state only
        /// when one is found. The log line runs either way and may print a null buff.
        /// </summary>
        public void ItemDeposited(GameEntityTransfer entity)
        {
            var buff = GetBuffByOwnerEntity(entity.source.entity);
            Debug.Log("Buff deposited: "+buff+" "+entity);
            if (buff != null) RuntimeBuff.APPLY.Emit(buff, BuffState.Reward);
        }

        /// <summary>
        /// Appends realtime contract rewards to the buffer. It returns true if at least one buff
        /// added something; buffs that fail DropSuccessful or have other types are skipped.
        /// </summary>
        public bool ApplyContractRealtimeRewardBuffs(
            PlayerContract contract, IList<GameEntityTransfer> buffer)
        {
            bool applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyContractRealtimeRewardBuff(Buffs.array[i], contract, buffer)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }
            return applied;
        }

        private bool ApplyContractRealtimeRewardBuff(
            RuntimeBuff buff, PlayerContract contract, IList<GameEntityTransfer> buffer)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            switch (buff.Type)
            {
                case BuffType.DropLuckyAmulet:
                    // A single lucky amulet is added per successful buff, sourced from
                    // GameEntity.Void rather than from the buff's owner entity.
                    var luckyAmulet = GameEntityTransfer.Player(GameConstants.LUCKY_AMULET, 1);
                    luckyAmulet.source = TransferSource.Buff(GameEntity.Void);
                    buffer.Add(luckyAmulet);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Passes one running duration through every buff in order and returns the final value;
        /// with no matching buff the input is returned unchanged.
        /// </summary>
        public int ApplyContractDurationBuffs(PlayerContract contract, int duration)
        {
            int modDuration = duration;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyContractDurationBuff(Buffs.array[i], contract, ref modDuration)) continue;
                BuffCalculated(Buffs.array[i]);
            }
            return modDuration;
        }

        /// <summary>
        /// Each instant buff sets the duration to 0 only when the contract's job has the matching
        /// kind. For example, InstaintFarm turns a 600-second crop job into 0 and leaves a craft
        /// job at 600.
        /// </summary>
        private bool ApplyContractDurationBuff(RuntimeBuff buff, PlayerContract contract, ref int duration)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            var jobEntity = contract.JobEntity;
            switch (buff.Type)
            {
                case BuffType.InstaintCraft:
                    if (jobEntity != null && jobEntity.IsCraftJob)
                    {
                        duration = 0;
                        return true;
                    }
                    break;

                case BuffType.InstaintFarm:
                    if (jobEntity != null && jobEntity.IsCropJob)
                    {
                        duration = 0;
                        return true;
                    }
                    break;

                case BuffType.InstaintTreeBlossom:
                    if (jobEntity != null && jobEntity.IsTreeJob)
                    {
                        duration = 0;
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Appends reward items to the buffer for every buff that takes effect. Several buffs can
        /// each add their own entries for the same contract.
        /// </summary>
        public bool ApplyContractRewardBuffs(
            PlayerContract contract, IList<GameEntityTransfer> buffer)
        {
            bool applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyContractRewardBuff(Buffs.array[i], contract, buffer)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }
            return applied;
        }

        private bool ApplyContractRewardBuff(
            RuntimeBuff buff, PlayerContract contract, IList<GameEntityTransfer> buffer)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            // A missing construction, building or job yields an ID of 0. The lookups below then
            // test 0 against the buff's Buildings or Jobs lists instead of failing.
            var buildingEntity = contract.Construction != null ? contract.Construction.Building : null;
            int buildingID = buildingEntity != null ? buildingEntity.ID : 0;

            int jobID = contract.JobEntity != null ? contract.JobEntity.ID : 0;

            switch (buff.Type)
            {
                // The three doubling cases each require a specific job kind: crop, craft or tree.
                // The main outcome is then added a second time, which doubles it.
                case BuffType.DoubleHarvest:
                    if (contract.JobEntity != null && contract.JobEntity.IsCropJob)
                    {
                        return DoubleRewardItem(buff, contract.GetMainOutcome(false), buffer);
                    }
                    break;

                case BuffType.BonusCraftChance:
                    if (contract.JobEntity != null && contract.JobEntity.IsCraftJob)
                    {
                        return DoubleRewardItem(buff, contract.GetMainOutcome(false), buffer);
                    }
                    break;

                case BuffType.DoubleTreeBonus:
                    if (contract.JobEntity != null && contract.JobEntity.IsTreeJob)
                    {
                        return DoubleRewardItem(buff, contract.GetMainOutcome(false), buffer);
                    }
                    break;

                case BuffType.TradingCanoeCoins:
                    if (buildingEntity != null && buildingEntity.IsTradingCanoe)
                    {
                        return false;
                    }
                    break;

                // The per-building coin cases require a job, and the building's ID must be in
                // buff.Buildings. Each success adds buff.config.Int32Value of money.
                case BuffType.CoinsFromBraider:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromCraftsman:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromCarver:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromFishingSpot:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromJuiceHut:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromEarthOven:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromQuarry:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromPottery:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromJeweler:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromLagoonCanoe:
                    if (contract.JobEntity != null && 
                        buff.Buildings.Contains(buildingID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                // The per-crop coin cases check only buff.Jobs for the job ID, with no null check
                // on the job. A contract without a job is tested as ID 0.
                case BuffType.CoinsFromPalms:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromBamboo:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromMango:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromGinger:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromLime:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.CoinsFromCoconut:
                    if (buff.Jobs.Contains(jobID))
                    {
                        return AddItem(buff, GameEntity.Money, buffer);
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Adds a copy of the given outcome sourced from the buff's owner entity. It returns true
        /// even for a void outcome, so BuffCalculated still fires when nothing was added.
        /// </summary>
        private bool DoubleRewardItem(RuntimeBuff buff, GameEntityCount gameEntityCount, IList<GameEntityTransfer> buffer)
        {
            if (!gameEntityCount.IsVoid)
            {
                var item = GameEntityTransfer.Player(gameEntityCount);
                item.source = TransferSource.Buff(buff.GetOwnerAsEntity());
                buffer.Add(item);
            }
            return true;
        }

        /// <summary>
        /// Adds config.Int32Value units of the entity. A zero or negative value adds nothing, but
        /// the method still returns true and the buff counts as applied.
        /// </summary>
        private bool AddItem(RuntimeBuff buff, GameEntity entity, IList<GameEntityTransfer> buffer )
        {
            var count = buff.config.Int32Value;
            if (count > 0)
            {
               var item = GameEntityTransfer.Player(entity, count);
               item.source = TransferSource.Buff(buff.GetOwnerAsEntity());
               buffer.Add(item);
            }
            return true;
        }

        /// <summary>
        /// Trade buffs scale rewards that are already in the buffer, so the buffer must already
        /// hold the trade's base transfers when this is called.
        /// </summary>
        public bool ApplyTradeBuffs(PlayerTrade trade, DynamicArray<GameEntityTransfer> buffer)
        {
            bool applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyTradeBuff(Buffs.array[i], trade, buffer)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }
            return applied;
        }

        private bool ApplyTradeBuff(RuntimeBuff buff, PlayerTrade trade, DynamicArray<GameEntityTransfer> buffer)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            switch (buff.Type)
            {
                case BuffType.VisitingTraderExperience:
                    // Foreign-trader and village-trade buffs scale either XP or money, depending
                    // on the buff type; a trade that fits neither condition is left untouched.
                    if (trade.IsForeignTrader())
                    {
                        return ScaleAlreadyAvailableItem(buff, GameEntity.XP, buffer);
                    }
                    break;

                case BuffType.VisitingTradersRewards:
                    if (trade.IsForeignTrader())
                    {
                        return ScaleAlreadyAvailableItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.VillageTradeBonus:
                    if (trade.IsVillageTrade)
                    {
                        return ScaleAlreadyAvailableItem(buff, GameEntity.Money, buffer);
                    }
                    break;

                case BuffType.VillageTradeExperience:
                    if (trade.IsVillageTrade)
                    {
                        return ScaleAlreadyAvailableItem(buff, GameEntity.XP, buffer);
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Only the first player-side transfer of the given entity is used. Its count becomes
        /// CeilToInt(count * PercentValue), and it is appended with the buff as source. For
        /// example, 10 × 0.25 = 2.5 rounds up to 3.
        /// </summary>
        private static bool ScaleAlreadyAvailableItem(
            RuntimeBuff buff, GameEntity item, IList<GameEntityTransfer> buffer)
        {
            for (int i = 0; i < buffer.Count; ++i)
            {
                var itemTransfer = buffer[i];

                if (!itemTransfer.IsPlayerActor) continue;
                if (itemTransfer.item.entity != item) continue;

                itemTransfer.item.count = Mathf.CeilToInt(itemTransfer.item.count * buff.config.PercentValue);
                itemTransfer.source = TransferSource.Buff(buff.GetOwnerAsEntity());
                // The loop ends right after this Add, so the newly appended entry is never
                // revisited and cannot be scaled twice.
                buffer.Add(itemTransfer);

                break;
            }
            // Returns true even when no matching transfer exists, so the buff still counts as
            // calculated.
            return true;
        }

        #region Wildlife Buffs

        /// <summary>
        /// Jobs that are not world based return false before any buff is checked, and no APPLY
        /// events are emitted for them.
        /// </summary>
        public bool ApplyWildlifeRealtimeRewardBuffs(JobEntity jobEntity,
            IList<GameEntityTransfer> buffer)
        {
            if (!jobEntity.WorldBased) return false;

            bool applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyWildlifeRealtimeRewardBuff(Buffs.array[i], jobEntity, buffer)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }
            return applied;
        }

        private bool ApplyWildlifeRealtimeRewardBuff(RuntimeBuff buff, JobEntity jobEntity, 
            IList<GameEntityTransfer> buffer)
        {
            // Like the contract version, this adds one lucky amulet per successful DropLuckyAmulet
            // buff, sourced from GameEntity.Void.
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            switch (buff.Type)
            {
                case BuffType.DropLuckyAmulet:
                    var luckyAmulet = GameEntityTransfer.Player(GameConstants.LUCKY_AMULET, 1);
                    luckyAmulet.source = TransferSource.Buff(GameEntity.Void);
                    buffer.Add(luckyAmulet);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on the same WorldBased guard as the realtime variant. It then adds or scales
        /// wildlife rewards in the buffer.
        /// </summary>
        public bool ApplyWildlifeRewardBuffs(JobEntity jobEntity,
            IList<GameEntityTransfer> buffer)
        {
            if (!jobEntity.WorldBased) return false;

            bool applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyWildlifeRewardBuff(Buffs.array[i], jobEntity, buffer)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }
            return applied;
        }

        private bool ApplyWildlifeRewardBuff(RuntimeBuff buff, JobEntity jobEntity, 
            IList<GameEntityTransfer> buffer)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            switch (buff.Type)
            {
                // Scales the first player money transfer already in the buffer by the buff's
                // percent value.
                case BuffType.LalotaiFrequency:
                    return ScaleAlreadyAvailableItem(buff, GameEntity.Money, buffer);

                case BuffType.WildlifeJadeChance:
                    // Each of these two cases adds buff.config.Int32Value units of its entity
                    // through AddItem, which adds nothing when the value is zero or negative.
                    return AddItem(buff, GameEntity.Coins, buffer);

                case BuffType.WildlifeObsidianChance:
                    return AddItem(buff, GameConstants.OBSIDIAN_STONE, buffer);

               case BuffType.WildifeObsidianChanceFriends:
                    // not in use
                    break;
            }

            return false;
        }

        /// <summary>
        /// Lower bound for the time left before the next spawn after WildlifeFrequency shortens it.
        /// </summary>
        private static readonly TimeSpan MIN_WILDLIFE_TIME = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Changes jobTime.spawnNext in place. It returns true if any buff took effect, and does
        /// nothing for jobs that are not world based.
        /// </summary>
        public bool ApplyWildlifeTimeBuffs(PlayerJobTime jobTime)
        {
            if (!jobTime.JobEntity.WorldBased) return false;

            var applied = false;
            for (int i = 0; i < Buffs.size; ++i)
            {
                if (!ApplyWildlifeTimeBuff(Buffs.array[i], jobTime)) continue;
                BuffCalculated(Buffs.array[i]);
                applied = true;
            }

            return applied;
        }

        private bool ApplyWildlifeTimeBuff(RuntimeBuff buff, PlayerJobTime jobTime)
        {
            if (!RuntimeBuff.DropSuccessful(buff)) return false;

            switch (buff.Type)
            {
                case BuffType.WildlifeFrequency:
                    var change = buff.config.Int32Value;
                    // A zero change leaves spawnNext as it is but still counts as applied.
                    if (change == 0) return true;

                    var modifier = TimeSpan.FromSeconds(change);
                    var time     = GameTime.UnixTime();
                    // The change is applied to the time remaining, not to spawnNext directly, so
                    // the result is measured from now.
                    var delta    = jobTime.spawnNext - time;

                    // For example, with 60 seconds left and a change of 10, the delay becomes 50
                    // seconds. A change of 100 gives -40 seconds, which the clamp raises to 3. A
                    // negative change lengthens the delay.
                    delta -= modifier;
                    if (delta < MIN_WILDLIFE_TIME) {
                        delta = MIN_WILDLIFE_TIME;
                    }

                    // The new spawn time is rebuilt from the current time plus the clamped delay.
                    jobTime.spawnNext = time + delta;

                    return true;
            }

            return false;
        }

        #endregion
    }
}
