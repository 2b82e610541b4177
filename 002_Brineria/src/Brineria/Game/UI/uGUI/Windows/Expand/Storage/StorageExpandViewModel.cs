/*
 * Builds the price for enlarging one storage type, split into a list of item costs and a single
 * currency cost, and serves it as a commerce agent price. Initialize resets the state and then
 * asks the active player service for the full cost list, which ResolveCosts sorts into the two
 * parts.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Expand.Storage
{
  public class StorageExpandViewModel : ICommerceAgent
  {
    private readonly DynamicArray<GameEntityCount> _itemCost = new DynamicArray<GameEntityCount>();

    public StorageExpandViewModel()
    {
    }

    public int StorageType { get; private set; }
    public DynamicArray<GameEntityCount> ItemCost { get { return _itemCost; } }

    public GameEntityCount CurrencyCost { get; set; }

    public void Initialize(int storageType)
    {
      // Clearing first keeps repeated Initialize calls from stacking costs.
      _itemCost.Clear();
      CurrencyCost = GameEntityCount.Void;
      StorageType = storageType;

      ResolveCosts();
    }

    private void ResolveCosts()
    {
      var gameService = GameService.ActivePlayerService;

      // Pooled buffer, returned at the end of the method.
      var sumCost = DynamicArray<GameEntityCount>.Lazy.Get();

      gameService.ResizeStorageCost(StorageType, sumCost);

      for (var i = 0; i < sumCost.Count; i++)
      {
        var gameEntityCount = sumCost[i];
        var isItem = !IsCurrency(gameEntityCount.entity);

        if (isItem)
        {
          _itemCost.Add(gameEntityCount);
          continue;
        }

        // Each currency entry overwrites the one before, so only the last survives: [wood x5,
        // coins x10] gives ItemCost [wood x5] and CurrencyCost coins x10.
        CurrencyCost = gameEntityCount;
      }

      DynamicArray<GameEntityCount>.Lazy.Return(sumCost);
    }

    /// <summary>
    /// Only generic entities with the money or coins ID count as currency; every other entity is
    /// treated as an item.
    /// </summary>
    private static bool IsCurrency(GameEntity entity)
    {
      var entityType = entity.type;

      switch (entityType)
      {
        case GameEntity.GENERIC:
          var entityId = entity.ID;

          switch (entityId)
          {
            case GameEntity.MONEY_ID: return true;
            case GameEntity.COINS_ID: return true;
          }

          break;
      }

      return false;
    }

    public void GetPrice(DynamicArray<GameEntityCount> buffer)
    {
      buffer.AddRange(_itemCost);
      // Appended after all item entries, even when it is still Void.
      buffer.Add(CurrencyCost);
    }

    public void GetReward(DynamicArray<GameEntityTransfer> buffer)
    {
    }
  }
}
