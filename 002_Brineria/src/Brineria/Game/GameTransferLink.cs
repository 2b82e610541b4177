using BRARIMEX.IO;

namespace Brineria.Game
{
    using Brineria.MVCS;
    /// <summary>
    /// Represents transfer of certain items between stocks, players, buildings, etc.
    /// </summary>
    /// 
    public struct GameTransferLink
    {
        public GameTransfer transfer;

        /// <summary>
        /// The entity the transfer applies to. A default (empty) subject counts as the player in
        /// IsPlayerSubject.
        /// </summary>
        public GameEntity subject;


        // constructors:

        public GameTransferLink(GameEntity subject, GameTransfer transfer)
        {
            this.transfer = transfer;
            this.subject = subject;
        }


        public GameTransferLink(GameEntity subject, GameEntity entity, int quanity, GameTransferGenesis genesis)
        {
            this.transfer = new GameTransfer(genesis, entity, quanity);
            this.subject = subject;
        }


        static readonly IEventScope events = EventScopeFactory.OfType(typeof(GameTransferLink));

        /// <summary>
        /// Event template taken from this type's event scope when the type is first initialized.
        /// </summary>
        public static readonly EventTemplate<GameTransferLink> SUCCESS = (EventTemplate<GameTransferLink>)events.Require("GAME_TRANSFER_SUCCESS");

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink None(GameEntity receiver, GameEntityCount value)
        { return new GameTransferLink(receiver, GameTransfer.None(value)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Game(GameEntity receiver, GameEntityCount value)
        { return new GameTransferLink(receiver, GameTransfer.Game(value)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Payment(GameEntity receiver, GameEntityCount value)
        { return new GameTransferLink(receiver, GameTransfer.Payment(value)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Compensation(GameEntity receiver, GameEntityCount value)
        { return new GameTransferLink(receiver, GameTransfer.Compensation(value)); }



        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink None(GameEntityTransfer transfer)
        { return new GameTransferLink(transfer.actor, GameTransfer.None(transfer.item)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Game(GameEntityTransfer transfer)
        { return new GameTransferLink(transfer.actor, GameTransfer.Game(transfer.item)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Payment(GameEntityTransfer transfer)
        { return new GameTransferLink(transfer.actor, GameTransfer.Payment(transfer.item)); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Compensation(GameEntityTransfer transfer)
        { return new GameTransferLink(transfer.actor, GameTransfer.Compensation(transfer.item)); }


        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Create(GameEntity receiver, GameEntity value, int quanity, GameTransferGenesis genesis)
        { return new GameTransferLink(receiver, value, quanity, genesis); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Create(GameEntity receiver, GameEntityCount value, GameTransferGenesis genesis)
        { return new GameTransferLink(receiver, value.entity, value.count, genesis); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink Create(GameEntity receiver, GameTransfer transfer)
        { return new GameTransferLink(receiver, transfer); }


        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink NoSubject(GameEntity value, int quanity, GameTransferGenesis genesis)
        { return new GameTransferLink(default(GameEntity), value, quanity, genesis); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink NoSubject(GameEntityCount value, GameTransferGenesis genesis)
        { return new GameTransferLink(default(GameEntity), value.entity, value.count, genesis); }

        /// <summary>
        /// Creates transfer of items of exact given genesis.
        /// </summary>
        /// 
        public static GameTransferLink NoSubject(GameTransfer transfer)
        { return new GameTransferLink(default(GameEntity), transfer); }


        // queries:

        public bool IsPlayerSubject
        { get { return subject.IsEmpty || subject.type == GameEntityType.Player; } }


        public void WriteTo(ITextWriter writer)
        {
            writer.Write("Subject: ");
            subject.WriteTo(writer);
            writer.WriteLine();

            // Writes one field per line so the text form can be read as a block.
            writer.WriteLine("Genesis: ", transfer.genesis.ToString());
            writer.Write("Entity: ");

            transfer.entity.WriteTo(writer);
            writer.WriteLine();

            writer.WriteLine("Quantity: ", transfer.quanity);

            return;
        }

        /// <summary>
        /// The writer is disposed when the using block ends, after its text has been read.
        /// </summary>
        public override string ToString()
        {
            using (var writer = MemoryWriter.Get())
            {
                WriteTo(writer);
                return writer.AsText();
            }
        }
    }
}
