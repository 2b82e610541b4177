/*
 * A plain value describing one transfer: an entity, a signed quantity and a genesis tag. Its
 * factory methods fix the genesis, taking either an entity and quantity or a GameEntityCount's
 * entity and count.
 */
namespace Brineria.Game
{
    /// <summary>
    /// Represents structure describing transfer of certain game items.
    /// </summary>
    /// 
    public struct GameTransfer
    {
        /// <summary>
        /// Signed: GameStockTransfer stores prices as negative values and rewards as non-negative
        /// values here.
        /// </summary>
        public int quanity;
        public GameEntity entity;
        public GameTransferGenesis genesis;


        // constructors:

        public GameTransfer(GameTransferGenesis genesis, GameEntity entity, int quanity)
        {
            this.entity = entity;
            this.genesis = genesis;
            this.quanity = quanity;
        }


        public static GameTransfer None(GameEntity entity, int quanity)
        { return new GameTransfer(GameTransferGenesis.None, entity, quanity); }

        public static GameTransfer Game(GameEntity entity, int quanity)
        { return new GameTransfer(GameTransferGenesis.Game, entity, quanity); }

        public static GameTransfer Payment(GameEntity entity, int quanity)
        { return new GameTransfer(GameTransferGenesis.Payment, entity, quanity); }

        public static GameTransfer Compensation(GameEntity entity, int quanity)
        { return new GameTransfer(GameTransferGenesis.Compensation, entity, quanity); }


        /// <summary>
        /// These overloads copy value.entity and value.count into the same fields as the overloads
        /// above.
        /// </summary>
        public static GameTransfer None(GameEntityCount value)
        { return new GameTransfer(GameTransferGenesis.None, value.entity, value.count); }

        public static GameTransfer Game(GameEntityCount value)
        { return new GameTransfer(GameTransferGenesis.Game, value.entity, value.count); }

        public static GameTransfer Payment(GameEntityCount value)
        { return new GameTransfer(GameTransferGenesis.Payment, value.entity, value.count); }

        public static GameTransfer Compensation(GameEntityCount value)
        { return new GameTransfer(GameTransferGenesis.Compensation, value.entity, value.count); }



        /// <summary>
        /// Takes the genesis as an argument; Create(GameTransferGenesis.Payment, e, q) builds the
        /// same value as Payment(e, q).
        /// </summary>
        public static GameTransfer Create(GameTransferGenesis genesis, GameEntity entity, int quanity)
        { return new GameTransfer(genesis, entity, quanity); }

        public static GameTransfer Create(GameTransferGenesis genesis, GameEntityCount value)
        { return new GameTransfer(genesis, value.entity, value.count); }
    }
}
