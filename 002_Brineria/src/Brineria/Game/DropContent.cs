/*
 * Represents a reward drop (XP, money, coins, item or material) with a count and an optional
 * receiver, and converts it to and from the GameEntity and GameEntityTransfer types. The static
 * factories build the common kinds. FromGameEntityCount maps an incoming transfer back to a drop,
 * and GetDropContentData does that for a whole array, skipping entries it cannot map. The implicit
 * operator turns a drop back into a transfer for its receiver. A small table also maps raw
 * material IDs to name keys.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class DropContent
    {
        /// <summary>
        /// Only meaningful for Item and Material drops; the XP, Money and Coins factories leave it
        /// at 0.
        /// </summary>
        protected int itemID;
        protected int count;
        protected DropType type;
        protected DropBehaviour behaviour;

        #region Get/Set

        public int ItemID
        {
            get { return itemID; }
            set { itemID = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        public DropType Type
        {
            get { return type; }
            set { type = value; }
        }
        public DropBehaviour Behaviour
        {
            get { return behaviour; }
            set { behaviour = value; }
        }

        #endregion

        /// <summary>
        /// The actor a resulting transfer targets. FromGameEntityCount sets it from the delivery's
        /// actor, and the implicit conversion passes it through; the static factories leave it
        /// null.
        /// </summary>
        public GameEntity Receiver { get; set; }

        public DropContent()
        {
        }

        public static DropContent XP(int xp)
        {
            return new DropContent
            {
                type = DropType.XP,
                count = xp
            };
        }

        public static DropContent Money(int money)
        {
            return new DropContent()
            {
                type = DropType.Money,
                count = money
            };
        }

        public static DropContent Coins(int money)
        {
            return new DropContent()
            {
                type = DropType.Coins,
                count = money
            };
        }

        /// <summary>
        /// Materials use DropType.Material here but map to Generic game entities in both
        /// directions, in AsGameEntity, FromGameEntityCount and the implicit conversion.
        /// </summary>
        public static DropContent Material(int material, int count)
        {
            return new DropContent()
            {
                type = DropType.Material,
                ItemID = material,
                count = count
            };
        }

        /// <summary>
        /// Only the type and item ID are carried over, not Count or Receiver. Material becomes a
        /// Generic entity with the item ID, and None or any unlisted type yields
        /// GameEntity.Undefined.
        /// </summary>
        public GameEntity AsGameEntity()
        {
            switch (type) {
                case DropType.Money:
                    return GameEntity.Money;
                case DropType.Coins:
                    return GameEntity.Coins;
                case DropType.XP:
                    return GameEntity.XP;
                case DropType.Item:
                    return GameEntity.Item(itemID);
                case DropType.Material:
                    return new GameEntity(GameEntityType.Generic, itemID);
            }

            return GameEntity.Undefined;
        }

        /// <summary>
        /// Only Item, Generic and the three Undefined special IDs (money, coins, XP) produce a
        /// drop. Every other entity type, and Undefined with any other ID, returns null, so callers
        /// must check. Each returned drop copies the delivery's count and actor.
        /// </summary>
        public static DropContent FromGameEntityCount(GameEntityTransfer delivery)
        {
            var entity = delivery.item;
            switch (entity.entity.type)
            {
                case GameEntityType.Misc:
                    break;
                case GameEntityType.Sideboard:
                    break;
                case GameEntityType.Building:
                    break;
                case GameEntityType.Track:
                    break;
                case GameEntityType.Item:
                    return new DropContent()
                    {
                        Count = entity.count,
                        ItemID = entity.entity.ID,
                        Type = DropType.Item,
                        Receiver = delivery.actor
                    };
                case GameEntityType.Trigger:
                    break;
                case GameEntityType.Balance:
                    break;
                case GameEntityType.Unit:
                    break;
                case GameEntityType.Generic:
                    // Generic entities come back as Material drops, which convert to Generic
                    // again, so a material survives the round trip.
                    var cont = Material(entity.entity.ID, entity.count);
                    cont.Receiver = delivery.actor;
                    return cont;
                case GameEntityType.Undefined:
                    // Money, coins and XP arrive as Undefined entities and are told apart only by
                    // their ID constant.
                    switch (entity.entity.ID) {
                        case GameEntity.MONEY_ID:
                            return new DropContent {
                                Count = entity.count,
                                ItemID = entity.entity.ID,
                                Type = DropType.Money,
                                Receiver = delivery.actor
                            };
                        case GameEntity.COINS_ID:
                            return new DropContent {
                                Count = entity.count,
                                ItemID = entity.entity.ID,
                                Type = DropType.Coins,
                                Receiver = delivery.actor
                            };
                        case GameEntity.XP_ID:
                            return new DropContent {
                                Count = entity.count,
                                ItemID = entity.entity.ID,
                                Type = DropType.XP,
                                Receiver = delivery.actor
                            };
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Appends to buffer without clearing it and returns only the number added in this call.
        /// Example: three transfers, one of them a Building, add two drops and return 2.
        /// </summary>
        public static int GetDropContentData(DynamicArray<GameEntityTransfer> entities, IList<DropContent> buffer)
        {
            int count = 0;
            for (int i = 0; i < entities.size; i++)
            {
                var entity = entities.array[i];
                var cont = FromGameEntityCount(entity);
                if (cont == null)
                    continue;
                buffer.Add(cont);
                count++;
            }

            return count;
        }

        /// <summary>
        /// None maps to GameEntity.Void with count 0, ignoring the stored count. Material maps to a
        /// Generic entity. Any enum value outside these six cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static implicit operator GameEntityTransfer(DropContent entity)
        {
            switch (entity.Type)
            {
                case DropType.None:
                    return GameEntityTransfer.Actor(GameEntity.Void, 0, entity.Receiver);
                case DropType.Money:
                    return GameEntityTransfer.Actor(GameEntity.Money, entity.Count, entity.Receiver);
                case DropType.Coins:
                    return GameEntityTransfer.Actor(GameEntity.Coins, entity.Count, entity.Receiver);
                case DropType.XP:
                    return GameEntityTransfer.Actor(GameEntity.XP, entity.Count, entity.Receiver);
                case DropType.Item:
                    return GameEntityTransfer.Actor(GameEntity.Item(entity.ItemID), entity.Count, entity.Receiver);
                case DropType.Material:
                    return GameEntityTransfer.Actor(GameEntity.Generic(entity.ItemID), entity.Count, entity.Receiver);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gives a lowercase name for exactly four fixed material IDs and null for any other ID, so
        /// callers must handle null.
        /// </summary>
        public static string GetRawMaterialName(int materialID)
        {
            switch (materialID)
            {
                case 10001:
                    return "wood";
                case 10002:
                    return "ore";
                case 10003:
                    return "oil";
                case 10004:
                    return "corn";
                default:
                    return null;
            }
        }
    }
}
