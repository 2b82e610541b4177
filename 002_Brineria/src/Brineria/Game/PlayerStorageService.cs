/*
 * Manages storage capacity levels: it reads level configs for each storage type, prices the next
 * level, and on upgrade withdraws that price through the payment service before raising capacity
 * and level. Storages get their level config applied when the creation event fires and again for
 * every storage when the player changes.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using Brineria.MVCS;

namespace Brineria.Game
{
    public class PlayerStorageService : PlayerAwareService
    {
        protected PlayerPaymentService payments;
        public override void Inject(IContext context)
        {
            // payments must be wired before base injection, since upgrades withdraw through it.
            context.AutoWire(ref payments);
            base.Inject(context);
        }

        public override void InjectEvents(IEventDispatcher dispatcher)
        {
            base.InjectEvents(dispatcher);
            dispatcher.Tie<PlayerStorage>(PlayerStorage.STORAGE_CREATING_EVENT, this.InitializeStorage);
        }

        public bool CanResizeStorage(int storageType)
        {
            var cost = DynamicArray<GameEntityCount>.Lazy.Get();
            ResizeStorageCost(storageType, cost);
            // Cost is collected into a pooled array; a CanWithdraw result of 0 counts as
            // affordable.
            var availability = player.CanWithdraw(cost);
            DynamicArray<GameEntityCount>.Lazy.Return(ref cost);
            return availability == 0;
        }

        public void ResizeStorageCost(int storageType, DynamicArray<GameEntityCount> buffer)
        {
            var storage = player.Inventory.GetStorage(storageType);
            if (storage == null)
            {
                return;
            }
            // The next level is Level + 1; a missing storage, config or price adds nothing to the
            // buffer.
            var levelEntity = GetStorageLevelConfig(storageType, storage.Level + 1);
            var price = levelEntity == null ? null : levelEntity.price;
            if (price == null)
            {
                return;
            }
            foreach (var item in price)
            {
                buffer.Add(item);
            }
        }

        public bool HasNextStorageLevel(int storageType)
        {
            var storage = player.Inventory.GetStorage(storageType);
            if (storage == null)
            {
                return false;
            }
            var levelEntity = GetStorageLevelConfig(storageType, storage.Level + 1);
            return levelEntity != null;
        }

        /// <summary>
        /// Returns -1 when the storage, next-level config or price is missing, or the negative
        /// payment code when withdrawal fails.
        /// </summary>
        public int ResizeStorage(int storageType, IPackObject context)
        {
            var storage = player.Inventory.GetStorage(storageType);
            if (storage == null)
            {
                return -1;
            }
            var levelEntity = GetStorageLevelConfig(storageType, storage.Level + 1);
            if (levelEntity == null)
            {
                return -1;
            }
            var result = 0;
            var price = levelEntity.price;
            if (price == null)
            {
                return -1;
            }

            result = payments.Withdraw(price);
            if (result < 0)
            {
                return result;
            }
            // Capacity is set from the new level's config before Level is incremented.
            storage.Capacity = levelEntity.capacity;
            storage.Level++;

            QuestService.Advance(InventoryAdvanceData.UpgradeStorage(new GameEntity(5, storageType)));

            StorageEvent.UPGRADE.Emit(storage, context);
            for (int i = 0; i < price.size; i++)
            {
                StorageEvent.UPGRADE_PRICE_ITEM.Emit(storage, price.array[i]);
            }
            return result;
        }

        public void InitializeStorage(PlayerStorage storage)
        {
            var storageLevel = storage.Level;
            // Levels below 1 use the level 1 config, e.g. a new storage at level 0.
            if (storageLevel < 1)
            {
                storageLevel = 1;
            }
            var levelEntity = GetStorageLevelConfig(storage.type, storageLevel);
            storage.Initialize(levelEntity);
        }

        public StorageLevelEntity GetStorageLevelConfig(int storageType, int level)
        {
            // Falls back to the default config for the type when GameData has none, returning null
            // if neither exists.
            var config = GameData.StorageConfig.GetByKey2(storageType) ?? StorageConfigEntity.GetDefault(storageType);
            return config != null ? config.levels.GetLevel(level) : null;
        }

        protected override void OnPlayerSwitch(Player value)
        {
            base.OnPlayerSwitch(value);
            var inventory = value.Inventory;
            var storages = inventory.storages;
            for (int i = 0, count = storages.Count; i < count; i++)
            {
                InitializeStorage(inventory.storages[i]);
            }
        }
    }
}
