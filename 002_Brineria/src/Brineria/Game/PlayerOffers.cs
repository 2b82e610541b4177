using Brineria;
using Brineria.Game.Commands;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    /// <summary>
    /// Class contain player offer operations.
    /// </summary>
    [Log(enabled = false)]
    public class PlayerOffers : Player.Component
    {
        /// <summary>
        /// Active offers.
        /// </summary>
        public DynamicArray<PlayerOffer> ActiveOffers;
        /// <summary>
        /// Non active offers.
        /// </summary>
        public DynamicArray<PlayerOffer> Offers;
        /// <summary>
        /// Statistics offers.
        /// </summary>
        public DynamicArray<PlayerOfferStatistics> Statistics;

        public PlayerOffers(Player player) : base(player)
        {
            // All three lists start empty and are never null after construction.
            ActiveOffers = new DynamicArray<PlayerOffer>();
            Offers = new DynamicArray<PlayerOffer>();
            Statistics = new DynamicArray<PlayerOfferStatistics>();
        }

        #region public methods

        /// <summary>
        /// Determine if the player is active offer.
        /// </summary>
        /// <param name="offer">Offer for validate.</param>
        public bool IsActiveOffer(PlayerOffer offer)
        {
            // Matches by reference, not by entity ID.
            return ActiveOffers.Contains(offer);
        }

        /// <summary>
        /// Determine if a player can accept the offer.
        /// </summary>
        /// <param name="offer">For which check the offer.</param>
        /// <returns>Returns 0 if a player can accept the offer, otherwise - -1.</returns>
        public int CanAcceptOffer(PlayerOffer offer)
        {
            // 0 means active, -1 means not; only active offers can be accepted.
            return IsActiveOffer(offer) ? 0 : -1;
        }

        /// <summary>
        /// The number of active propositions one Offer entity.
        /// </summary>
        /// <param name="offerID">The Offer entity identifier.</param>
        /// <returns>The number of active offers.</returns>
        public int GetActiveOffersCount(int offerID)
        {
            var count = 0;
            for (int i = 0; i < ActiveOffers.size; i++)
            {
                var playerOffer = ActiveOffers.array[i];
                if(playerOffer.EntityID == offerID)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Request for finished count for the Offer entity.
        /// </summary>
        /// <param name="offerID">The Offer entity identifier.</param>
        /// <param name="safe">True to create the statistics when missing instead of returning null.</param>
        /// <returns>The player offer statistics.</returns>
        public PlayerOfferStatistics GetOfferStatistic(int offerID, bool safe = false)
        {
            // Looks for the first statistics entry with a matching offer ID.
            for (int i = 0; i < Statistics.size; i++)
            {
                var statistics = Statistics.array[i];
                if (statistics.offerID == offerID)
                {
                    return statistics;
                }
            }

            if (safe)
            {
                // With safe set, a missing entry is added with zero completions and kept in the
                // list.
                PlayerOfferStatistics statistics = new PlayerOfferStatistics()
                {
                    offerID = offerID,
                    completeCount = 0
                };

                Statistics.Add(statistics);

                return statistics;
            }

            return null;
        }

        /// <summary>
        /// Validate input conditions for new player offer.
        /// </summary>
        /// <param name="entity">Game Entity Offer.</param>
        /// <returns>Result code: 0 if satisfied, otherwise negative.</returns>
        public int SatisfyConditions(OfferEntity entity)
        {
            if (entity == null)
            {
                return -1;
            }

            // An empty level range allows every level.
            if (!entity.level.IsEmpty && !entity.level.Contains(Player.Level))
            {
                return -2;
            }

            if (entity.completedOfferID > 0)
            {
                PlayerOfferStatistics playerComleteOffer = GetOfferStatistic(entity.completedOfferID);
                // A required earlier offer must have been completed at least once.
                if (playerComleteOffer == null || playerComleteOffer.completeCount < 1)
                {
                    return -3;
                }
            }

            if (!CanActivateMoreOffers(entity))
            {
                return -4;
            }

            // A max buy count of zero means no limit.
            if (entity.maxBuyCount == 0)
            {
                return 0;
            }

            var ps = GetOfferStatistic(entity.ID);
            int offerBuyCount = ps == null ? 0 : ps.completeCount;
            int activeOfferCount = GetActiveOffersCount(entity.ID);

            // Active copies count toward the limit; e.g. limit 3 with 2 bought and 1 active gives
            // -6.
            if (entity.maxBuyCount <= offerBuyCount + activeOfferCount)
            {
                return -6;
            }

            return 0;
        }

        /// <summary>
        /// Activated an offer.
        /// </summary>
        /// <param name="playerOffer">Offer to activated for player.</param>
        public void ActivateOffer(PlayerOffer playerOffer)
        {
            PlayerGameContract previousTimer = playerOffer.CooldownTimer;
            PlayerGameContract playerGameContract =
                Player.Commerce.CreateGameContract(GameTime.FromSeconds(playerOffer.Entity.duration));
            Player.Commerce.ValidateContract(playerGameContract);
            Player.Commerce.SaveContract(playerGameContract);

            playerOffer.CooldownTimer = playerGameContract;

            playerGameContract.Start();

            ActiveOffers.Add(playerOffer);
            // Only the first waiting copy with the same entity is removed and its reactivation
            // timer deleted.
            for (var i = 0; i < Offers.size; i++)
            {
                PlayerOffer offer = Offers.array[i];
                if (offer.entityID == playerOffer.entityID)
                {
                    PlayerGameContract contract = offer == playerOffer ? previousTimer : offer.CooldownTimer;
                    if (contract != null)
                    {
                        Player.Commerce.DeleteContract(contract);
                    }
                    Offers.RemoveAt(i);
                    if (offer != playerOffer)
                        offer.CooldownTimer = null;
                    break;
                }
            }

            OfferEvent.ACTIVE.Emit(playerOffer);
        }

        /// <summary>
        /// Deactivate an offer.
        /// </summary>
        /// <param name="playerOffer">The offer to deactivated for player.</param>
        public void DeactivateOffer(PlayerOffer playerOffer)
        {
            PlayerGameContract playerGameContract = playerOffer.CooldownTimer;

            if (playerGameContract != null)
            {
                Player.Commerce.DeleteContract(playerGameContract);
            }

            ActiveOffers.Remove(playerOffer);

            // A reactivation timer is created only when the limit allows more and the entity sets
            // a delay; otherwise the offer is dropped.
            if (CanActivateMoreOffers(playerOffer.Entity) && playerOffer.Entity.reactivationTime > 0)
            {
                PlayerGameContract newContract =
                    Player.Commerce.CreateGameContract(GameTime.FromSeconds(playerOffer.Entity.reactivationTime));
                Player.Commerce.ValidateContract(newContract);
                Player.Commerce.SaveContract(newContract);
                playerOffer.CooldownTimer = newContract;
                Offers.Add(playerOffer);
                newContract.Start();
            }

            OfferEvent.INACTIVE.Emit(playerOffer);
        }

        /// <summary>
        /// Accepting an offer.
        /// </summary>
        /// <param name="offer">The accepted offer.</param>
        public void AcceptOffer(PlayerOffer offer)
        {
            int offerEntityId = offer.entityID;
            // Counting happens before deactivation so the limit check there sees this purchase.
            AdvanceOffer(offerEntityId);
            DeactivateOffer(offer);

            OfferEvent.BUY_SUCCESS.Emit(offer);
        }

        /// <summary>
        /// Counting the player's accepted offers.
        /// </summary>
        /// <param name="offerEntityId">Game Offer entity identifier.</param>
        public void AdvanceOffer(int offerEntityId)
        {
            // With safe set this never returns null, so the null check is only defensive.
            var offerStatistics = GetOfferStatistic(offerEntityId, true);
            if (offerStatistics != null)
            {
                offerStatistics.completeCount++;
            }
        }
        #endregion

        #region Protected methods
        protected override void OnSwitchPlayer()
        {
            base.OnSwitchPlayer();
            // Offers keep their own player reference and must follow a switch.
            UpdatePlayer(ActiveOffers, Player);
            UpdatePlayer(Offers, Player);
        }

        /// <summary>
        /// Update current player.
        /// </summary>
        /// <param name="offers">The player offers.</param>
        /// <param name="player">Game player.</param>
        private void UpdatePlayer(DynamicArray<PlayerOffer> offers, Player player)
        {
            for (int i = 0; i < offers.size; i++)
            {
                var offer = offers.array[i];
                offer.SetPlayer(player);
            }

        }
        #endregion

        #region Other methods
        /// <summary>
        /// Get an active offer by offerID.
        /// </summary>
        /// <param name="offerEntity">Offer entity.</param>
        /// <returns>The player offer object, if it is not found returns null.</returns>
        public PlayerOffer GetActiveOffer(OfferEntity offerEntity)
        {
            for (int i = 0; i < ActiveOffers.size; i++)
            {
                PlayerOffer offer = ActiveOffers.array[i];
                if (offer.EntityID == offerEntity.ID)
                {
                    return offer;
                }
            }

            return null;
        }

        /// <summary>
        /// Get an deactivated offer by offerID.
        /// </summary>
        /// <param name="offerEntity">Offer entity.</param>
        /// <returns>The player offer object, if it is not found returns null.</returns>
        public PlayerOffer GetDeactivatedOffer(OfferEntity offerEntity)
        {
            for (int i = 0; i < Offers.size; i++)
            {
                PlayerOffer offer = Offers.array[i];
                if (offer.EntityID == offerEntity.ID)
                {
                    return offer;
                }
            }

            return null;
        }

        /// <summary>
        /// Determine if you can activate more offers with the given style.
        /// </summary>
        /// <param name="offerEntity">Offer entity.</param>
        /// <returns>Return true if additional offers can be applied, otherwise - false.</returns>
        public bool CanActivateMoreOffers(OfferEntity offerEntity)
        {
            int maxBuyCount = offerEntity.maxBuyCount;

            // A negative max buy count blocks the offer entirely.
            if (maxBuyCount < 0)
            {
                return false;
            }

            if (maxBuyCount == 0)
            {
                return true;
            }

            // Called with safe set, so checking the limit also adds a statistics entry.
            var ps = GetOfferStatistic(offerEntity.ID, true);
            // Only completed purchases count here, unlike SatisfyConditions, which also counts
            // active copies.
            return ps == null || ps.completeCount < maxBuyCount;
        }
        #endregion
    }
}
