/*
 * Configuration for one territory: its level, quest, prices and conditions. It is keyed by the
 * territory ID and usable as a commerce agent and as a GameEntity.
 */
using BRARIMEX.Collections;
using Brineria.Game.Entity;
using Brineria.Data;

namespace Brineria.Game
{
    public class TerritoryEntity : ITableEntity<int>, ICommerceAgent
    {
        public readonly int entityID;

        public int level;
        public int questID;
        public int moneyPrice;
        public int coinsPrice;
        public readonly DynamicArray<GameEntityCount> price;
        public DynamicArray<IGameConditionEntity> conditions;

        public TerritoryEntity(int territoryID)
        {
            entityID = territoryID;
            price = new DynamicArray<GameEntityCount>();
        }

        public int PrimaryKey
        {
            get { return entityID; }
        }

        /// <summary>
        /// Appends the price to buffer without clearing it; GetReward adds nothing.
        /// </summary>
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            buffer.AddRange(price);
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
        }

        public override string ToString()
        {
            return string.Format("Territory {0}: level:{1} quest:{2}", entityID, level, questID);
        }

        /// <summary>
        /// Converts to a job entity with the territory ID, or ID 0 for a null territory.
        /// </summary>
        public static implicit operator GameEntity(TerritoryEntity entity)
        {
            return GameEntity.Job(entity != null ? entity.entityID : 0);
        }
    }
}
