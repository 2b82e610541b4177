/*
 * Keeps the list of pets the active player can get in step with challenges, offers, collections
 * and owned pets, and refreshes pet buffs. Extend ties game events to handlers that add, update or
 * remove AvailablePet entries, and each change emits the matching AvailablePet event.
 * OnPlayerSwitch discards everything and rebuilds the list from the new player's state. A pet
 * whose activation time lies in the future is held by a trigger watcher and enters the list only
 * when that time is reached.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.MVCS;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq.Expressions;
using BRARIMEX.Unity.Engine;
using BRARIMEX.UI;
using Brineria.Game.UI;
using Object = UnityEngine.Object;


namespace Brineria.Game
{
    public class PetsService : PlayerAwareService
    {
        /// <summary>
        /// Cached instance, resolved from the App domain service locator the first time Mono is
        /// read.
        /// </summary>
        protected static PetsService mono;

        public static PetsService Mono
        {
            get
            {
                if (mono == null)
                    mono = ServiceLocatorExtensions.Get<PetsService>(Domain.App);
                return mono;
            }
        }

        /// <summary>
        /// Watchers for pets still waiting on their activation time; a watcher stays here until its
        /// trigger fires or the player switches.
        /// </summary>
        private DynamicArray<RuntimeTriggersWatcher> watchers = new DynamicArray<RuntimeTriggersWatcher>();

        public DynamicArray<AvailablePet> AvailablePets { get; protected set; }

        public PetsService()
        {
            AvailablePets = new DynamicArray<AvailablePet>();
        }

        /// <summary>
        /// The Expire and Inactive offer events share one handler, while a challenge Expire removes
        /// pets only when the challenge cannot start again.
        /// </summary>
        public override void Extend(IContext context)
        {
            base.Extend(context);
            context.Tie<PlayerChallenge>(PlayerChallengeEvent.START, OnChallengeStart);
            context.Tie<PlayerChallenge>(PlayerChallengeEvent.EXPIRE, OnChallengeExpire);
            context.Tie<PlayerChallenge>(PlayerChallengeEvent.DONE, OnChallengeComplete);
            context.Tie<PlayerOffer>(OfferEvent.ACTIVE, OnOfferActivate);
            context.Tie<PlayerOffer>(OfferEvent.EXPIRE, OnOfferInactivate);
            context.Tie<PlayerOffer>(OfferEvent.INACTIVE, OnOfferInactivate);
            context.Tie<PlayerCollection>(CollectionEvent.EXCHANGE, OnCollectionExchanged);
            context.Tie<PlayerPet>(PlayerPet.ADDED, OnPetAdded);
            context.Tie<PlayerPet>(PlayerPet.LEVEL_UP, OnPetLevelUp);
        }

        /// <summary>
        /// Each pet reward of the exchanged collection either gets a new entry owned by the
        /// collection or, when an entry with a collection already exists, has that collection
        /// replaced and an update emitted.
        /// </summary>
        private void OnCollectionExchanged(PlayerCollection collection)
        {
            using (var add = DynamicArray<PetEntity>.Get())
            {
                collection.Entity.GetPetRewards(add);
                foreach (var pet in add)
                {
                    var existing = GetAvailablePetData(pet, true);
                    if (existing == null)
                    {
                        AddPet(new AvailablePet() { collection = collection.Entity, pet = pet });
                    }
                    else
                    {
                        existing.collection = collection.Entity;
                        PetUpdated(existing);
                    }
                }
            }
        }

        protected override void OnPlayerSwitch(Player value)
        {
            base.OnPlayerSwitch(value);

            // The watchers belong to the previous player's entries, so they are disposed before
            // the list is cleared, which keeps their deferred pets from being added later.
            for (int k = 0; k < watchers.Count; k++)
            {
                var watcher = watchers[k];
                watcher.TryDispose();
            }

            watchers.Clear();
            AvailablePets.Clear();
            var challanges = player.Challenges;
            // Challenges with status NONE are skipped; every other active challenge goes through
            // the same path as a live start event.
            for (int k = 0; k < challanges.ActiveChallenges.size; k++)
            {
                var challenge = challanges.ActiveChallenges.array[k];
                if (challenge.Status == PlayerChallengeStatus.NONE)
                    continue;
                OnChallengeStart(challenge);
            }

            var offers = player.Offers;
            for (int k = 0; k < offers.ActiveOffers.size; k++)
            {
                var offer = offers.ActiveOffers.array[k];
                OnOfferActivate(offer);
            }

            using (var add = DynamicArray<PetEntity>.Get())
            {
                // Rewards are gathered into one pooled array, which is cleared after each
                // collection so the next one starts empty.
                foreach (var collection in GameData.Collections)
                {
                    if (!collection.GetPetRewards(add))
                        continue;
                    for (int k = 0; k < add.size; k++)
                    {
                        var pet = add.array[k];
                        var existing = GetAvailablePetData(pet, true);
                        if (existing != null && existing.collection != collection)
                        {
                            existing.collection = collection;
                            PetUpdated(existing);
                        }
                        else
                        {
                            AddPet(new AvailablePet() { collection = collection, pet = pet });
                        }
                    }
                    add.Clear();
                }
            }

            // Owned pets come last, so OnPetAdded finds the collection entries already in place
            // and adds entries only for pets that no collection provides.
            for (int k = 0; k < player.Staff.Pets.Count; k++)
            {
                var pet = player.Staff.Pets[k];
                if (pet.PetEntity == null)
                    continue;
                OnPetAdded(pet);
            }
            
            InitializePetBuffs();
        }

        private void OnOfferInactivate(PlayerOffer offer)
        {
            // Walks backwards so that RemoveAt does not shift an unvisited entry into the current
            // index; every entry tied to this offer is removed and announced.
            for (int j = AvailablePets.size - 1; j >= 0; j--)
            {
                var ap = AvailablePets.array[j];
                if (ap.offer != offer)
                    continue;

                AvailablePets.RemoveAt(j);
                RemovedPet(ap);
            }
        }

        private void OnOfferActivate(PlayerOffer offer)
        {
            // Only offers tagged FEATURE_PET contribute pets, and an offer with no pet rewards
            // adds nothing.
            if (offer.Entity == null || !offer.Entity.HasTag(GameTags.FEATURE_PET))
                return;
            using (var add = DynamicArray<PetEntity>.Get())
            {
                offer.Entity.GetPetRewards(add);
                if (add.size <= 0)
                    return;

                for (int i = 0; i < add.size; i++)
                {
                    var pet = add.array[i];
                    // Looks only for an entry that already has an offer, so a pet known only
                    // through a collection gets a second, offer-owned entry.
                    var existing = GetAvailablePetData(pet, false, false, true);
                    if (existing == null)
                    {
                        AddPet(new AvailablePet() { offer = offer, pet = pet });
                    }
                    else
                    {
                        existing.offer = offer;
                        PetUpdated(existing);
                    }
                }
            }
        }

        private void OnChallengeExpire(PlayerChallenge challenge)
        {
            // A null challenge or behaviour, or a challenge that can still start, leaves its pets
            // in the list.
            if (challenge != null && challenge.Behaviour != null && !challenge.Behaviour.CanStart())
            {
                OnChallengeComplete(challenge);
            }
        }

        private void OnChallengeComplete(PlayerChallenge challenge)
        {
            for (int j = AvailablePets.size - 1; j >= 0; j--)
            {
                var ap = AvailablePets.array[j];
                if (ap.challange != challenge)
                    continue;

                AvailablePets.RemoveAt(j);
                RemovedPet(ap);
            }
        }

        private void OnChallengeStart(PlayerChallenge challenge)
        {
            // Untagged challenges, and challenges whose behaviour yields no pet rewards, add
            // nothing.
            if (challenge.Config == null || !challenge.Config.HasTag(GameTags.FEATURE_PET))
                return;
            
            using (var add = DynamicArray<PetEntity>.Get())
            {
                if (!challenge.Behaviour.GetPetRewards(add))
                    return;

                for (int i = 0; i < add.size; i++)
                {
                    var pet = add.array[i];
                    // Matching works as in the offer case: only an entry already owned by a
                    // challenge is reused and pointed at this challenge.
                    var existing = GetAvailablePetData(pet, false, true);
                    if (existing == null)
                    {
                        AddPet(new AvailablePet() { challange = challenge, pet = pet });
                    }
                    else
                    {
                        existing.challange = challenge;
                        PetUpdated(existing);
                    }
                }
            }  
        }

        private void RemovedPet(AvailablePet pet)
        {
            AvailablePet.PET_REMOVED.Emit(pet);
        }

        /// <summary>
        /// A pet whose activation time is later than the current game time is not listed yet. A
        /// UnixTime trigger for that time, in whole seconds, is watched instead, and OnPetActive
        /// later calls AddPet again with the same entry. Otherwise the entry is appended and
        /// PET_ADDED is emitted.
        /// </summary>
        private void AddPet(AvailablePet pet)
        {
            var activationTime = pet.pet.activationTime;
            if (activationTime > GameTime.UnixTime())
            {
                Debug.Log("Pet is locked by time " + activationTime);
                GameTimeTriggerEntity trigger = new GameTimeTriggerEntity()
                {
                    type = GameTimeTriggerEntity.GameTimeTriggerType.UnixTime,
                    value = (int) activationTime.TotalSeconds
                };

                var watcher = new RuntimeTriggersWatcher(pet);
                watcher.trigger += OnPetActive;
                watchers.Add(watcher);
                watcher.Subscribe(trigger, GameService.Active);
                return;
            }

            AvailablePets.Add(pet);
            AvailablePet.PET_ADDED.Emit(pet);
        }

        /// <summary>
        /// Runs when a watcher's trigger fires: the entry goes back through AddPet, which rechecks
        /// the activation time, and the fired watcher is dropped.
        /// </summary>
        private void OnPetActive(RuntimeTriggersWatcher runtimeTriggersWatcher)
        {
            var context = runtimeTriggersWatcher.context as AvailablePet;
            if (context != null)
            {
                AddPet(context);
            }

            watchers.Remove(runtimeTriggersWatcher);
        }

        private void PetUpdated(AvailablePet pet)
        {
            AvailablePet.PET_UPDATED.Emit(pet);
        }

        /// <summary>
        /// Returns the first entry for this pet entity that has at least one of the requested
        /// owners set, checked in the order collection, challenge, offer. With all flags false
        /// nothing can match, so the result is null. Example: a pet listed only by a challenge is
        /// found with onChallange true but not with onCollection true.
        /// </summary>
        public AvailablePet GetAvailablePetData(PetEntity pet, bool onCollection = false, bool onChallange = false, bool onOffer = false)
        {
            for (int i = 0; i < AvailablePets.size; i++)
            {
                var data = AvailablePets.array[i];
                if (data.pet != pet) continue;
                if (onCollection && data.collection != null)
                    return data;

                if (onChallange && data.challange != null)
                    return data;

                if (onOffer && data.offer != null)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Pushes each of the player's pets to BuffsService once the list has been rebuilt.
        /// </summary>
        void InitializePetBuffs()
        {
            for (int k = 0; k < player.Staff.Pets.Count; k++)
            {
                BuffsService.Mono.UpdatePet(player.Staff.Pets[k]);
            }
        }

        /// <summary>
        /// Pets marked Additional are ignored entirely. Other pets refresh their buffs and get a
        /// plain entry with no owner only when no collection entry exists for their entity.
        /// </summary>
        private void OnPetAdded(PlayerPet pet)
        {
            if (pet.PetEntity.Additional) return;
            BuffsService.Mono.UpdatePet(pet);
            var petEntity = pet.PetEntity;
            AvailablePet available = GetAvailablePetData(petEntity, true);
            if (available == null)
            {
                AddPet(new AvailablePet() { pet = petEntity });
            }
        }

        private void OnPetLevelUp(PlayerPet pet)
        {
            BuffsService.Mono.UpdatePet(pet);
        }
    }
}
