/*
 * Condition that compares one player attribute with a threshold: level, XP, money, coins, age
 * group, session count or payment count. It also supports an exact match on the current city ID.
 * GetValue reads the attribute, Satisfy compares it, and GetGameTriggers names the game trigger
 * tied to the condition.
 */
using System;
using BRARIMEX.Collections;
using Brineria.Data;

namespace Brineria.Game
{
    public class PlayerCondition : IHaveTags, IGameConditionEntity, ITriggerable
    {
        /// <summary>
        /// value is the threshold, or the city ID for City; conditionType picks both the attribute
        /// and the comparison.
        /// </summary>
        protected int value;
        protected PlayerConditionType conditionType;

        public PlayerCondition(PlayerConditionType type, int value)
        {
            this.conditionType = type;
            this.value = value;
        }

        public PlayerConditionType ConditionType
        {
            get { return conditionType; }
        }

        public int Value
        {
            get { return value; }
        }

        //CONSTRUCTION
        public static PlayerCondition Level(int value)
        {
            return new PlayerCondition(PlayerConditionType.Level, value);
        }

        public static PlayerCondition City(int value)
        {
            return new PlayerCondition(PlayerConditionType.City, value);
        }

        public static PlayerCondition XP(int value)
        {
            return new PlayerCondition(PlayerConditionType.XP, value);
        }

        public static PlayerCondition Money(int value)
        {
            return new PlayerCondition(PlayerConditionType.Money, value);
        }

        public static PlayerCondition Coins(int value)
        {
            return new PlayerCondition(PlayerConditionType.Coins, value);
        }

        /// <summary>
        /// Age conditions use the threshold 1, because GetValue yields 1 or 0 for a matching age.
        /// </summary>
        public static PlayerCondition IsKid()
        {
            return new PlayerCondition(PlayerConditionType.IsKid, 1);
        }

        public static PlayerCondition IsAdult()
        {
            return new PlayerCondition(PlayerConditionType.IsAdult, 1);
        }

        public static PlayerCondition Session(int value)
        {
            return new PlayerCondition(PlayerConditionType.Session, value);
        }

        /// <summary>
        /// The default of 1 asks for at least one payment. Passing 0 asks for none, because Satisfy
        /// treats 0 specially.
        /// </summary>
        public static PlayerCondition HasPayments(int value = 1)
        {
            return new PlayerCondition(PlayerConditionType.HasPayments, value);
        }

        /// <summary>
        /// Maps the condition type to a number, turning age checks into 1 or 0. City has no case
        /// and throws here, so Satisfy must handle City before calling GetValue.
        /// </summary>
        public int GetValue(Player player)
        {
            switch (conditionType)
            {
                case PlayerConditionType.Level:
                    return player.Level;
                case PlayerConditionType.XP:
                    return player.XP;
                case PlayerConditionType.Money:
                    return player.Money;
                case PlayerConditionType.Coins:
                    return player.Coins;
                case PlayerConditionType.IsKid:
                    return player.Age == PlayerAge.Kid ? 1 : 0;
                case PlayerConditionType.IsAdult:
                    return player.Age == PlayerAge.Adult ? 1 : 0;
                case PlayerConditionType.Session:
                    return player.stats.Sessions;
                case PlayerConditionType.HasPayments:
                    // Counts entries in the payment history, not amounts paid.
                    return player.vault.history.payments.Count;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Every type except City and HasPayments passes when the player's value reaches the
        /// threshold. For example, Level(5) holds at level 5 or higher, and IsKid holds only when
        /// GetValue gives 1.
        /// </summary>
        public bool Satisfy(Player player)
        {
            switch (conditionType)
            {
                case PlayerConditionType.City:
                    // City needs equality, not a minimum.
                    return player.City.ID == value;
                case PlayerConditionType.HasPayments:
                    var playerValue = GetValue(player);
                    // HasPayments(0) means no payments at all and holds only at zero, while
                    // HasPayments(2) holds at two or more.
                    if (value == 0)
                    {
                        return playerValue == 0;
                    }
                    return playerValue >= value;
                default:
                    return GetValue(player) >= value;
            }
        }

        public override string ToString()
        {
            return string.Format("@PlayerCondition {0}:{1}", conditionType, value);
        }

        /// <summary>
        /// Adds one trigger and returns true for level, XP, money, coins, sessions and payments.
        /// City, IsKid and IsAdult add nothing and return false.
        /// </summary>
        public bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers)
        {
            switch (ConditionType)
            {
                case PlayerConditionType.Level:
                    // Level uses an equality trigger on the player entity, carrying the threshold
                    // as its value.
                    triggers.Add(new PlayerTriggerEntity()
                    {
                        entity = new GameEntity(GameEntityType.Player, 0),
                        type = PlayerTriggerEntity.PlayerTriggerType.LevelEqual,
                        value = Value
                    });
                    return true;
                case PlayerConditionType.XP:
                    // XP, money and coins use an inventory bound trigger on the matching entity,
                    // with the threshold as the bound.
                    triggers.Add(new PlayerInventoryTriggerEntity()
                    {
                        entity = GameEntity.XP,
                        type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMaxBound,
                        value = Value
                    });
                    return true;
                case PlayerConditionType.Money:
                    triggers.Add(new PlayerInventoryTriggerEntity()
                    {
                        entity = GameEntity.Money,
                        type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMaxBound,
                        value = Value
                    });
                    return true;
                case PlayerConditionType.Coins:
                    triggers.Add(new PlayerInventoryTriggerEntity()
                    {
                        entity = GameEntity.Coins,
                        type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.ItemMaxBound,
                        value = Value
                    });
                    return true;
                case PlayerConditionType.Session:
                    // Sessions and payments have no item of their own, so they use the Void entity
                    // with a dedicated trigger type.
                    triggers.Add(new PlayerInventoryTriggerEntity()
                    {
                        entity = GameEntity.Void,
                        type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.Session,
                        value = Value
                    });
                    return true;
                    case PlayerConditionType.HasPayments:
                    triggers.Add(new PlayerInventoryTriggerEntity()
                    {
                        entity = GameEntity.Void,
                        type = PlayerInventoryTriggerEntity.PlayerInventoryTriggerType.HasPayments,
                        value = Value
                    });
                    return true;
            }
            return false;
        }

        public IObjectWithTags Tags { get { return tags; } }
        public IObjectWithTags tags;
    }
}
