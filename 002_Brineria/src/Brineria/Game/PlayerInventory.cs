using System.Collections.Generic;
using Brineria;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;

namespace Brineria.Game
{
    /// <summary>
    ///     Instance of this class contain all player inventory.
    /// </summary>
    public class PlayerInventory : Player.Component, IStatsNode, IStockGateDirect<GameEntity>, IStockGate<GameTransfer>
    {
        /// <summary>
        ///     List of player bins(storages).
        /// </summary>
        public readonly DynamicArray<PlayerStorage> storages;

        /// <summary>
        /// Event routes are built once per type and shared by every inventory instance.
        /// </summary>
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerInventory));
        private static readonly IEventScope routes = events.Prefix("game/player/inventory");
        public static readonly EventTemplate<PlayerInventory, GameEntityCount> BUY_PRICE_ITEM = (EventTemplate<PlayerInventory, GameEntityCount>)routes.Require("/buy/price/item");
        public static readonly EventTemplate<PlayerInventory, GameEntityCount> BUY_COLLECT_ITEM = (EventTemplate<PlayerInventory, GameEntityCount>)routes.Require("/buy/collect/item");

        /// <summary>
        ///     Inventory Constructor
        /// </summary>
        /// <param name="player">PLayer connected with inventory</param>
        public PlayerInventory(Player player) : base(player)
        {
            storages = new DynamicArray<PlayerStorage>();
        }

        /// <summary>
        ///     Amount of other storage (different items) in the inventory.
        /// </summary>
        public int DistinctCount
        {
            get
            {
                int result = 0;
                for (int i = 0, n = storages.size; i < n; i++)
                {
                    // Sums distinct entries per bin, so an item held in two bins would count
                    // twice.
                    result += storages.array[i].DistinctCount;
                }
                return result;
            }
        }

        /// <summary>
        ///     The amount of all items in the inventory.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int result = 0;
                for (int i = 0, n = storages.size; i < n; i++)
                {
                    result += storages.array[i].TotalCount;
                }
                return result;
            }
        }

        /// <summary>
        ///     Total capacity in the inventory.
        /// </summary>
        public int TotalCapacity
        {
            get
            {
                int result = 0;
                for (int i = 0, n = storages.size; i < n; i++)
                {
                    // Bins with zero or negative capacity add nothing to the total.
                    int capacity = storages.array[i].Capacity;
                    if (capacity > 0)
                    {
                        result += capacity;
                    }
                }
                return result;
            }
        }

        /// <summary>
        ///     Bin fill factor.
        /// </summary>
        public float TotalFill =>
            TotalCapacity is var total && total > 0 ? (float)TotalCount / total : 0f;

        /// <summary>
        ///     Access to the item in the inventory.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>The amount in the inventory of a particular item.</returns>
        public int this[GameEntity key]
        {
            get { return Count(key); }
            set
            {
                // Setting a count creates the bin on demand, while reading it never does.
                var storage = RequireStorage(key);
                storage[key] = value;
            }
        }

        /// <summary>
        ///     Amount in the inventory of the item.
        /// </summary>
        /// <param name="entity">Item</param>
        public int Count(GameEntity entity)
        {
            var storage = GetStorage(entity);
            return storage?.Count(entity) ?? 0;
        }

        /// <summary>
        ///     Get item from storage bin.
        /// </summary>
        public int Withdraw(GameEntityCount value)
        {
            object error;
            var storage = GetStorage(value.entity);
            if (storage == null)
            {
                // -1 means the item has no bin, -2 means the bin refused the withdrawal.
                return -1;
            }

            if (!StockGateDirectExtensions.Withdraw<GameEntity>(storage, value.entity, value.count, out error))
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        ///     Get item from storage bin.
        /// </summary>
        public int Withdraw(GameEntity item, int count)
        {
            object error;
            var storage = GetStorage(item);
            if (storage == null)
            {
                return -1;
            }

            if (!StockGateDirectExtensions.Withdraw<GameEntity>(storage, item, count, out error))
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        ///     Store item to storage bin.
        /// </summary>
        /// <param name="item">Game entity item. </param>
        /// <param name="count">Amount of items for storing.</param>
        /// <returns>Error code. 0 means no error.</returns>
        public int Deposit(GameEntity item, int count)
        {
            object error;
            var storage = GetStorage(item);
            if (storage == null)
            {
                // Deposit never creates a bin, so an item whose bin does not exist yet fails with
                // -1.
                return -1;
            }

            if (!StockGateDirectExtensions.Deposit<GameEntity>(storage, item, count, out error))
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        ///     Getting the storage by type.
        /// </summary>
        public PlayerStorage GetStorage(GameEntity entity)
        {
            // Entities that are not storage items have no bin and give null.
            var storableItem = entity.AsObject() as IStorageItem;
            return storableItem != null ? GetStorage(storableItem.StorageID) : null;
        }

        /// <summary>
        ///     Check storage type for existing, or create if an item is not found.
        /// </summary>
        /// <param name="entity">Game entity item.</param>
        /// <returns>Storage bin.</returns>
        public PlayerStorage RequireStorage(GameEntity entity)
        {
            var storableItem = entity.AsObject() as IStorageItem;
            // Non-storage entities fall back to bin type 0 instead of failing.
            return RequireStorage(storableItem?.StorageID ?? 0);
        }

        /// <summary>
        ///     Get a storage by storage type.
        /// </summary>
        /// <param name="type">Storage type</param>
        public PlayerStorage GetStorage(int type)
        {
            for (var i = 0; i < storages.size; i++)
            {
                // Linear scan; bin types are expected to be unique, and the first match wins.
                if (storages.array[i].type == type)
                {
                    return storages.array[i];
                }
            }
            return null;
        }

        /// <summary>
        ///     Check storage storage type for existing, or create if one was not found.
        /// </summary>
        /// <param name="type">Type of the storage. </param>
        /// <returns>Storage bin.</returns>
        public PlayerStorage RequireStorage(int type)
        {
            var storage = GetStorage(type);
            if (storage != null)
            {
                return storage;
            }
            storage = new PlayerStorage(player)
            {
                type = type
            };
            storages.Add(storage);
            // The creation event fires after the bin is in the list, so listeners can already find
            // it.
            PlayerStorage.STORAGE_CREATING_EVENT.Emit(storage);
            return storage;
        }

        /// <summary>
        ///     Transfer item to storage.
        /// </summary>
        public bool Transfer(GameEntity item, int quantity, TransferOptions options, out object error, bool dryRun)
        {
            return Transfer(GameTransfer.Game(item, quantity), Stock.AsTransferType(quantity), options, out error, dryRun);
        }

        public bool Transfer(GameTransfer transfer, TransferType transferType, TransferOptions options, out object error,
            bool dryRun)
        {
            // RequireStorage creates a bin when needed, so even a dry run can add an empty bin.
            var storage = RequireStorage(transfer.entity);
            if (storage == null)
            {
                error = "Can't resolve storage for specified item!";
                return false;
            }
            return storage.Transfer(transfer, transferType, options, out error, dryRun);
        }

        /// <summary>
        ///     Organize inventory, minify the amount of memory allocated to each item.
        /// </summary>
        private void Relocate()
        {
            // Pooled buffer; it must be returned at the end or the pool loses it.
            var buffer = DynamicArray<GameEntityCount>.Lazy.Get();
            for (var i = 0; i < storages.size; i++)
            {
                storages[i].CopyTo(buffer);
            }

            // Bins are cleared but kept, so bin objects and their types stay the same after
            // relocation.
            RemoveAll();

            // Merges the collected entries before they are written back into the bins.
            GameEntityTools.Minify(buffer, true);

            for (var i = 0; i < buffer.size; i++)
            {
                var entry = buffer.array[i];
                var storage = RequireStorage(entry.entity);
                // Each entry goes back to the bin its entity names, which may differ from where it
                // was.
                storage[entry.entity] = entry.count;
            }
            DynamicArray<GameEntityCount>.Lazy.Return(ref buffer);
        }

        /// <summary>
        ///     Remove all items from all storage.
        /// </summary>
        private void RemoveAll()
        {
            for (int i = 0; i < storages.size; i++)
            {
                storages.array[i].Clear();
            }
        }

        public void CollectStats(IList<IStats> buffer)
        {
            // Bins without stats are skipped, so the buffer may receive fewer entries than there
            // are bins.
            if (storages == null)
            {
                return;
            }

            var n = storages.size;
            for (var i = 0; i < n; i++)
            {
                var playerStorageStats = storages.array[i].stats;
                if (playerStorageStats != null)
                {
                    buffer.Add(playerStorageStats);
                }
            }
        }

        #region Enumerators

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Walks every bin in order without allocation; the public fields hold the current entry
        /// after MoveNext returns true.
        /// </summary>
        public struct Enumerator
        {
            private int index;
            private PlayerStorage.Enumerator e;
            private readonly DynamicArray<PlayerStorage> storages;

            public PlayerStorage storage;
            public GameEntity entity;
            public int count;

            public Enumerator(PlayerInventory inventory)
            {
                index = 0;
                storage = null;
                count = 0;
                entity = new GameEntity();
                e = new PlayerStorage.Enumerator();
                storages = inventory?.storages;
            }

            public bool MoveNext()
            {
                if (storages == null)
                {
                    return false;
                }

                while (index < storages.size)
                {
                    if (storage == null)
                    {
                        storage = storages.array[index];
                        // Empty bins are skipped without starting an inner enumerator.
                        if (storage.DistinctCount > 0)
                        {
                            e = storage.GetEnumerator();
                        }
                        else
                        {
                            storage = null;
                            index++;
                            continue;
                        }
                    }

                    if (e.MoveNext())
                    {
                        entity = e.entity;
                        count = e.count;
                        return true;
                    }
                    storage = null;
                    index++;
                }

                // After the end the public fields are reset, so stale values are never exposed.
                storage = null;
                count = 0;
                entity = new GameEntity();
                e = new PlayerStorage.Enumerator();
                return false;
            }
        }

        /// <summary>
        ///     When changing the player need to update all the storage.
        /// </summary>
        protected override void OnSwitchPlayer()
        {
            base.OnSwitchPlayer();
            // Each bin holds its own player reference and must follow a player switch.
            for (var index = 0; index < storages.size; index++)
            {
                storages.array[index].SetPlayer(player);
            }
        }
        #endregion
    }
}
