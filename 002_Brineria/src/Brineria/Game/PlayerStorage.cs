/*
 * Keeps a player's stock of game entities, with a capacity and a level, on top of a
 * GameEntityStock that holds the counts. Changes that actually alter the stock go through
 * NotifyItemsUpdate, which emits ITEMS_UPDATE_EVENT and a change of ITEMS_PROPERTY. Completed
 * transfers also emit a success link naming the player. Reads such as counts, fill and enumeration
 * go straight to the stock.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class PlayerStorage : Player.ReactiveComponent, IStockGateDirect<GameEntity>, IStockGate<GameTransfer>
    {
        public static readonly string ITEMS_PROPERTY = "items";

        public static readonly string LEVEL_PROPERTY = "Level";

        static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerStorage));

        public static EventTemplate<PlayerStorage> STORAGE_CREATING_EVENT = (EventTemplate<PlayerStorage>)events.Require("STORAGE_CREATING_EVENT");

        public static EventTemplate<PlayerStorage> ITEMS_UPDATE_EVENT = (EventTemplate<PlayerStorage>)events.Require("ITEMS_UPDATE_EVENT");

        public int type;

        protected readonly GameEntityStock stock;

        public readonly StorageStats stats;

        protected int level = 1;

        public PlayerStorage(Player player) : base(player)
        {
            stock = new GameEntityStock();
            stats = new StorageStats(this);
        }

        public int FreeSlots
        {
            // Clamped at 0: capacity 50 holding 53 gives 0, not -3.
            get { return BRARIMEXMath.Max(0, Capacity - TotalCount); }
        }

        public int Capacity
        {
            get { return stock.TotalCapacity; }
            set { stock.TotalCapacity = value; }
        }

        public int Level
        {
            get { return level; }
            // Values below 1 are raised to 1, so Level = 0 stores 1; the change is reported as
            // LEVEL_PROPERTY through SetProperty.
            set { SetProperty(ref level, BRARIMEXMath.Max(1, value), LEVEL_PROPERTY); }
        }

        public float Fill
        {
            get { return stock.Fill; }
        }

        public int this[GameEntity item]
        {
            get { return stock[item]; }
            set
            {
                // Nothing is notified when SetQuantity returns false.
                if (!stock.SetQuantity(item, value))
                {
                    return;
                }
                NotifyItemsUpdate();
            }
        }

        public int DistinctCount
        {
            get { return stock.DistinctCount; }
        }

        public int TotalCount
        {
            get { return stock.TotalCount; }
        }

        public int Count(GameEntity item)
        {
            return stock.Count(item);
        }

        /// <summary>
        /// Sets level directly, so neither the clamp nor LEVEL_PROPERTY applies. Capacity only
        /// grows, except that a negative config value is always taken: with capacity 100, config 80
        /// keeps 100, 120 sets 120 and -1 sets -1. A null config changes nothing.
        /// </summary>
        public void Initialize(StorageLevelEntity config)
        {
            if (config == null)
            {
                return;
            }
            level = config.level;
            if (config.capacity < 0 || stock.TotalCapacity < config.capacity)
            {
                stock.TotalCapacity = config.capacity;
            }
        }

        public void Clear()
        {
            // Notifies only when stock.Clear returns a positive value.
            if (stock.Clear() <= 0)
            {
                return;
            }
            NotifyItemsUpdate();
        }

        /// <summary>
        /// Appends to buffer without clearing it first.
        /// </summary>
        public void CopyTo(DynamicArray<GameEntityCount> buffer)
        {
            foreach (var keyValuePair in stock.Items)
            {
                buffer.Add(new GameEntityCount(keyValuePair.Key, keyValuePair.Value));
            }
        }

        [Obsolete("Better to use transfer function defined below!")]
        public bool Transfer(GameEntity item, int quantity, TransferOptions options, out object error, bool dryRun)
        {
            // Wraps the values in a GameTransfer and takes the transfer type from
            // Stock.AsTransferType(quantity).
            return Transfer(GameTransfer.Game(item, quantity), Stock.AsTransferType(quantity), options, out error, dryRun);
        }

        public bool Transfer(GameTransfer transfer, TransferType transferType, TransferOptions options, out object error, bool dryRun)
        {
            if (transferType == TransferType.Withdraw)
            {
                transfer.quanity = transfer.quanity * 1;
            }

            // On failure the error comes from the stock and nothing is notified. A dry run never
            // notifies, and neither does a zero quantity.
            if (!stock.Transfer(transfer.entity, transfer.quanity, options, out error, dryRun))
            {
                return false;
            }
            if (!dryRun && transfer.quanity != 0)
            {
                NotifyTransfer(transfer);
            }
            return true;
        }

        protected void NotifyItemsUpdate()
        {
            ITEMS_UPDATE_EVENT.Emit(this);
            OnPropertyChanged(ITEMS_PROPERTY);
        }

        protected void NotifyTransfer(GameTransfer transfer)
        {
            NotifyItemsUpdate();
            // The player is cast to GameEntity so it can be named in the link.
            GameTransferLink link = GameTransferLink.Create((GameEntity)player, transfer);
            GameTransferLink.SUCCESS.Emit(link);
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Collects only the entities, not their counts, in dictionary enumeration order.
        /// </summary>
        public GameEntity[] AsArray()
        {
            var len = 0;
            var enumer = GetEnumerator ();
            var list = new System.Collections.Generic.List<GameEntity>();
            while (enumer.MoveNext ()) {
                list.Add(enumer.entity);
                len++;
            }
            return list.ToArray();
        }

        /// <summary>
        /// Mutable struct over the stock's dictionary. Copying it copies its position, and changing
        /// the stock while enumerating makes the Dictionary enumerator throw.
        /// </summary>
        public struct Enumerator
        {
            public GameEntity entity;

            public int count;

            System.Collections.Generic.Dictionary<GameEntity, int>.Enumerator e;

            public Enumerator(PlayerStorage storage)
            {
                entity = default(GameEntity);
                count = 0;
                e = storage.stock.Items.GetEnumerator();
            }

            public bool MoveNext()
            {
                if (!e.MoveNext())
                {
                    // Resets entity and count at the end so stale values are not read after the
                    // last item.
                    entity = default(GameEntity);
                    count = 0;
                    return false;
                }
                entity = e.Current.Key;
                count = e.Current.Value;
                return true;
            }
        }
    }
}
