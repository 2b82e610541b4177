/*
 * Represents one player offer that points to an OfferEntity by ID. The entity is resolved lazily
 * through GameData.Offers and then cached. The offer also keeps a cooldown contract by ID, which
 * is looked up through the player's Commerce component on every read. The Entity and EntityID
 * setters keep the cached object and the ID in step. GetPrice and GetReward append into buffers
 * the caller supplies.
 */
using System.Diagnostics.CodeAnalysis;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
#pragma warning disable 1591
    /// <summary>
    ///     Instance of this class represents player offer.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [Log(enabled = false)]
    public class PlayerOffer : Player.Component, ICommerceAgent
    {
        /// <summary>
        /// Cached resolved entity; null means it has not been resolved yet or was cleared by the
        /// EntityID setter.
        /// </summary>
        protected OfferEntity entity;

        /// <summary>
        /// This is a public field, so writing it directly skips the cache reset done in EntityID,
        /// and entity may still hold the old object.
        /// </summary>
        public int entityID;

        public PlayerOffer(Player player) : base(player)
        {
        }

        /// <summary>
        ///     A game offer entity to add to the player.
        /// </summary>
        public OfferEntity Entity
        {
            get
            {
                if (entity != null)
                {
                    return entity;
                }

                // Only positive IDs are looked up. A null lookup result is not cached, so it is
                // retried on the next read.
                return entityID > 0
                    ? entity = GameData.Offers.GetByID(entityID)
                    : null;
            }
            set
            {
                entity = value;
                // Assigning null resets the ID to 0, so later reads return null.
                entityID = value?.ID ?? 0;
            }
        }

        public int EntityID
        {
            get => entityID;
            set
            {
                entityID = value;
                // Clearing the cache makes the next Entity read resolve the new ID.
                entity = null;
            }
        }


        /// <summary>
        /// Requires Entity to resolve to a non-null value.
        /// </summary>
        public DynamicArray<GameEntityTransfer> Reward => Entity.reward;
        public int CooldownTimerID { get; protected set; }

        /// <summary>
        ///     Game contract that manage offer cooldown.
        /// </summary>
        public PlayerGameContract CooldownTimer
        {
            // An ID of 0 or less means there is no timer; otherwise the contract is fetched fresh
            // from Player.Commerce on each read.
            get => CooldownTimerID > 0 ? Player.Commerce.GetGameContractByID(CooldownTimerID) : null;

            set => CooldownTimerID = value?.ID ?? 0;
        }

        /// <summary>
        /// Lets outside code such as PlayerOfferXml set the ID despite the protected setter.
        /// </summary>
        public void SetCooldownTimerID(int value)
        {
            CooldownTimerID = value;
        }

        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            if (Entity == null)
            {
                return;
            }

            // A coin price is added only when realPrice is not positive. For example, realPrice 0
            // and coinsPrice 50 append 50 Coins, while realPrice 3 appends nothing.
            if (Entity.realPrice <= 0)
            {
                buffer.Add(new GameEntityCount(GameEntity.Coins, Entity.coinsPrice));
            }
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            if (Entity != null)
            {
                // A null entity leaves the buffer unchanged.
                buffer.AddRange(Entity.reward);
            }
        }
    }
#pragma warning restore 1591
}
