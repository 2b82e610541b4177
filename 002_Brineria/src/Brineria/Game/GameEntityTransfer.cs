/*
 * Describes moving a counted entity to a receiving actor, optionally tagged with where it came
 * from. The Player factories use the PLAYER-typed entity with ID 0, which is the same value as
 * MainPlayer and the one IsPlayerActor tests for.
 */
using System;

namespace Brineria.Game
{
    public struct GameEntityTransfer
    {
        public GameEntityCount item;
        public GameEntity actor;
        public TransferSource source;

        public static GameEntityTransfer Void = Player(GameEntityCount.Void);
        public static readonly GameEntity MainPlayer = new GameEntity(GameEntity.PLAYER, 0);

        public static GameEntityTransfer Actor(GameEntityCount item, GameEntity actor)
        {
            return new GameEntityTransfer { item = item, actor = actor };
        }

        public static GameEntityTransfer Actor(GameEntity entity, int count, GameEntity actor)
        {
            return new GameEntityTransfer { item = new GameEntityCount(entity, count), actor = actor };
        }

        public static GameEntityTransfer Player(GameEntityCount item)
        {
            return new GameEntityTransfer { item = item, actor = new GameEntity(GameEntity.PLAYER, 0) };
        }

        public static GameEntityTransfer Player(GameEntity entity, int count)
        {
            return new GameEntityTransfer { item = new GameEntityCount(entity, count), actor = new GameEntity(GameEntity.PLAYER, 0) };
        }

        public bool IsPlayerActor => actor.type == GameEntity.PLAYER && actor.ID == 0;

        public override string ToString()
        {
            return item + " Receiver: " + actor;
        }

        /// <summary>
        /// Sets source on this struct and returns it. Called on a local variable, it changes that
        /// variable too; called on a temporary such as Player(e, 1).Source(s), only the returned
        /// copy carries the source.
        /// </summary>
        public GameEntityTransfer Source(TransferSource source)
        {
            this.source = source;
            return this;
        }
    }

    public struct TransferSource
    {
        public TransferSourceType type;
        public GameEntity entity;

        /// <summary>
        /// Builds a source of type Buff for the given entity; a transfer that never calls Source
        /// keeps the default TransferSource value.
        /// </summary>
        public static TransferSource Buff(GameEntity entity)
        {
            return new TransferSource()
            {
                type = TransferSourceType.Buff,
                entity = entity
            };
        }
    }
}
