/*
 * Describes one pet the active player can get, together with the challenge, offer or collection
 * that provides it, and defines the events raised when such entries are added, updated or removed.
 * GetPlayerPet finds the active player's pet for this entity, and GetPetBuilding builds on that
 * result.
 */
using System;
using System.Linq;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game
{
    public class AvailablePet
    {
        public PlayerChallenge challange;
        public PlayerOffer offer;
        public ItemCollectionEntity collection;
        public PetEntity pet;

        /// <summary>
        /// True only when a challenge or offer is attached; entries owned only by a collection, or
        /// by nothing, are not featured.
        /// </summary>
        public bool Featured { get { return challange != null || offer != null; } }

        /// <summary>
        /// Returns the first source that is set, in the order challenge, offer, collection, so an
        /// entry with both a challenge and an offer reports the challenge; null when none is set.
        /// </summary>
        public object Owner
        {
            get
            {
                if (challange != null)
                {
                    return challange;
                }
                else if (offer != null)
                {
                    return offer;
                }
                else if (collection != null)
                {
                    return collection;
                }
                return null;
            }
        }

        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(AvailablePet));
        public static readonly EventTemplate<AvailablePet> PET_UPDATED = (EventTemplate<AvailablePet>)events.Require("/PET_UPDATED");
        public static readonly EventTemplate<AvailablePet> PET_ADDED = (EventTemplate<AvailablePet>)events.Require("/PET_ADDED");
        public static readonly EventTemplate<AvailablePet> PET_REMOVED = (EventTemplate<AvailablePet>)events.Require("/PET_REMOVED");

        /// <summary>
        /// Scans the active player's pets for this entity and keeps the one whose Proficiency
        /// compares highest; null when there is no active player or no match.
        /// </summary>
        public PlayerPet GetPlayerPet()
        {
            var player = GameService.ActivePlayer;

            if (player == null)
                return null;

            PlayerPet existing = null;
            var pets = player.Staff.Pets;
            for (int k = 0; k < pets.Count; k++)
            {
                var pl = pets[k];
                if (pl.PetEntity != pet)
                    continue;
                if (existing == null || pl.Proficiency.CompareTo(existing.Proficiency) > 0)
                {
                    existing = pl;
                }
            }
            return existing;
        }

        public PlayerBuilding GetPetBuilding()
        {
            var petData = GetPlayerPet();
            return petData == null ? null : petData.GetBuilding(GameService.ActivePlayer);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", pet.Name, Owner);
        }
    }
}
