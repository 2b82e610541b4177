/*
 * Builds the display model for a storage window. UpdateData empties the item, upgrade-cost and
 * missing-resource lists, then refills them from the active player's storage chosen by
 * StorageType. Capacity and level figures come from that storage and from the PlayerStorageService
 * level configs. The upgrade figures are filled only when the player service reports a next level.
 * Inject must wire the storage service before UpdateData runs.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria;
using Brineria.MVCS;
using Brineria.Game.UI;

namespace Brineria.Game.UI.Data
{
    public class InventoryWindowData : PlayerDisplayData, IInjectable
    {
      protected PlayerStorageService storageService;
      public readonly DynamicArray<GameEntityCount> inventory = new DynamicArray<GameEntityCount>();
      public DynamicArray<GameEntityCount> upgradeCost = new DynamicArray<GameEntityCount>();
      public DynamicArray<GameEntityCount> missingResources = new DynamicArray<GameEntityCount>();

      public static readonly string TYPE_PROPERTY = "Type";

      public int Capacity { get; private set; }

      public int NextLevelCapacity { get; private set; }

      public int PrevLevelCapacity { get; private set; }

      public int ItemCount { get; private set; }

      public int MissingResourcesCost { get; private set; }

      public bool HasNextStorageLevel { get; private set; }

      /// <summary>
      /// True only when the last update found the player short of part of the upgrade cost.
      /// </summary>
      public bool HasMissingResources { get { return missingResources.Count > 0; } }

      /// <summary>
      /// StorageType lives in the view's keyed property store under TYPE_PROPERTY, not in a field.
      /// </summary>
      public int StorageType
      {
        get { return this.GetValue<int>(TYPE_PROPERTY); }
        set { this[TYPE_PROPERTY] = value; }
      }

      public void Inject(IContext context)
      {
        this.AutoWire<PlayerStorageService>(context, ref storageService);
      }

      public void UpdateData()
      {
        inventory.Clear();
        upgradeCost.Clear();
        missingResources.Clear();

        UpdateInventory();
      }

      private void UpdateInventory()
      {
        var player = this.GetPlayerUI();
        var storage = player.Inventory.GetStorage(this.StorageType);

        var items = storage.AsArray();
        foreach (var item in items)
        {
          var count = storage.Count(item);
          this.inventory.Add(new GameEntityCount(item, count));
        }

        this.Capacity = storage.Capacity;
        this.ItemCount = storage.TotalCount;

        // Looks up the config one level below the current one. When that lookup returns null, as
        // at the lowest level, the previous capacity is reported as 0.
        var prevLevelEntity = this.storageService.GetStorageLevelConfig(storage.type, storage.Level - 1);
        this.PrevLevelCapacity = prevLevelEntity != null ? prevLevelEntity.capacity : 0;

        this.HasNextStorageLevel = this.PlayerService.HasNextStorageLevel(this.StorageType);

        // With no next level the method stops here. upgradeCost and missingResources stay empty,
        // and NextLevelCapacity and MissingResourcesCost keep whatever an earlier update left.
        if (!this.HasNextStorageLevel)
        {
          return;
        }
        this.storageService.ResizeStorageCost(storage.type, upgradeCost);

        var storageLevelEntity = this.storageService.GetStorageLevelConfig(storage.type, storage.Level + 1);
        this.NextLevelCapacity = storageLevelEntity.capacity;

        // Compares the upgrade cost with the active player's holdings to fill missingResources,
        // then prices that shortfall in coins.
        GameService.ActivePlayerService.GetMissedResources(upgradeCost, missingResources);
        this.MissingResourcesCost = GameBalance.Mono.ExchangeResourcesToCoins(missingResources);
      }
    }
}
