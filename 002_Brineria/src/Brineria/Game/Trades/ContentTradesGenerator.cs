/*
 * Generates village trades and one-off visit trades for the player. Update walks a fixed list of
 * five generator contexts, built once by FillContexts. It fills each context with the current item
 * pool and order settings, runs GenerateTrades, and moves the new trades into the player's trades
 * while recording the items they use, so later contexts see those items as taken. GenerateTrades
 * picks items by tier weight under several per-trade limits and uses BalanceTradeTime to size
 * quantities to a delivery-time range before building the job, rewards and difficulty.
 * GetVisitTrade clones one context, asks for a single trade, then rescales its rewards.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using Brineria.Game;
using UnityEngine;
using System;
using System.Linq;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.DialogActions;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine.UI;


#pragma warning disable 0618

namespace Brineria.Game.Trades
{
  /// <summary>
  /// The contexts array is built lazily and reused by both Update and GetVisitTrade, so all per-run
  /// data placed in a context must be cleared again by Cleanup.
  /// </summary>
  public class ContentTradesGenerator : TradesGenerator, IVisitTradeGenerator
  {
    #region Types

    /// <summary>
    /// One slot of a trade being built: the chosen filtered item, how many units BalanceTradeTime
    /// has assigned to it, and the cap it may not exceed. Being a struct, any change to it must be
    /// written back into its array.
    /// </summary>
    internal struct TradeSlotItem
    {
      public VillageTradeTools.FilteredVillageTradeItem item;
      public int count;
      /// <summary>
      /// Upper bound for count, taken from the tier cap for the player's level and possibly lowered
      /// for super-fast trades in GenerateTrades.
      /// </summary>
      public int maxCountByTier;

      /// <summary>
      /// Pairs the item with the assigned count, for use as one entry of the trade price.
      /// </summary>
      public GameEntityCount Price
      {
        get
        {
          return new GameEntityCount(item.TradeItem.item, count);
        }
      }
    }

    /// <summary>
    /// Settings and per-run buffers for one kind of generated trade. The configured part (the two
    /// types, filter and probability) persists in the shared contexts array. Init, then the field
    /// assignments made by the caller, must come before GenerateTrades, and Cleanup afterwards.
    /// </summary>
    internal class VillageTradeGeneratorContext : ICloneable, ICanCopy<VillageTradeGeneratorContext>, ICloneable<VillageTradeGeneratorContext>
    {
      /// <summary>
      /// Kind of trade produced; selects the order config, the level range and the Motivated
      /// fix-up.
      /// </summary>
      public PlayerTradeType type;
      /// <summary>
      /// Flags of existing trades that count against this context's quota when
      /// GetAvailableVillageTrades fills availableTrades.
      /// </summary>
      public PlayerTradeType playerTradeType;
      /// <summary>
      /// Only read by Update, and only for Fast contexts, where it is compared against one shared
      /// random roll.
      /// </summary>
      public float probability = 1;
      public VillageTradeTools.VillageTradeItemsFilter itemsFilter;
      public DynamicArray<PlayerTrade> availableTrades;
      /// <summary>
      /// Shared with the caller and mutated by it between contexts; maps an item to how many
      /// existing trades already use it.
      /// </summary>
      public Dictionary<GameEntity, int> usedItems;
      public DynamicArray<PlayerTrade> trades;

      public VillageTradesSlotConfig slotsConfig;
      public DynamicArray<VillageTradeTools.VillageTradeItem> items;
      public Player player;
      public VillageTradeOrderConfig orderConfig;

      public VillageTradeGeneratorContext(PlayerTradeType type, PlayerTradeType playerTradeType)
      {
        this.type = type;
        this.playerTradeType = playerTradeType;
      }

      public VillageTradeGeneratorContext()
      {
      }

      object ICloneable.Clone()
      {
        return Clone();
      }

      /// <summary>
      /// Takes pooled arrays; every Init must be matched by Cleanup, or the arrays are not given
      /// back to the pool.
      /// </summary>
      public void Init()
      {
        availableTrades = DynamicArray<PlayerTrade>.Lazy.Get();
        trades = DynamicArray<PlayerTrade>.Lazy.Get();
      }

      /// <summary>
      /// Returns the pooled arrays and drops the references to caller-owned data such as the item
      /// list, so the long-lived context keeps nothing from the finished run.
      /// </summary>
      public void Cleanup()
      {
        DynamicArray<PlayerTrade>.Lazy.Return(ref availableTrades);
        DynamicArray<PlayerTrade>.Lazy.Return(ref trades);
        slotsConfig = default(VillageTradesSlotConfig);
        items = null;
        player = null;
        usedItems = null;
        orderConfig = default(VillageTradeOrderConfig);
      }

      /// <summary>
      /// Carries over only the types and the item filter. Probability and the per-run buffers are
      /// not copied, so a clone needs its own Init before use.
      /// </summary>
      public void Copy(VillageTradeGeneratorContext other)
      {
        type = other.type;
        playerTradeType = other.playerTradeType;
        itemsFilter = other.itemsFilter;
      }

      public VillageTradeGeneratorContext Clone()
      {
        return this.CreateCopy();
      }
    }

    #endregion

    private VillageTradeGeneratorContext[] contexts = null;

    public VillageTradesConfig VillageTradesConfig
    {
      get
      {
        return GameData.VillageTradesConfig;
      }
    }

    public DynamicConfig DynamicConfig
    {
      get
      {
        return GameData.DynamicConfig;
      }
    }

    /// <summary>
    /// Runs once. The probabilities are read from the dynamic config at that moment, so later
    /// changes to the super-fast probability do not reach existing contexts.
    /// </summary>
    private void FillContexts()
    {
      if (contexts != null)
      {
        return;
      }

      // The two Fast contexts split one roll between a super-fast variant, which uses in-storage
      // items and the configured probability p, and an in-city variant with probability 1 - p.
      // Normal, Motivated and Hard contexts have no probability gate.
      contexts = new VillageTradeGeneratorContext[] {
        new VillageTradeGeneratorContext(PlayerTradeType.Fast, PlayerTradeType.Fast) {
          itemsFilter = new VillageTradeTools.VillageTradeItemsFilter {
            countFromInventory = true,
            availability = VillageTradeTools.VillageTradeItemAvailability.InStorage
          },
          probability = GameData.DynamicConfig.villageTrades.villageSuperFastProbability.Clamp01()
        },
        new VillageTradeGeneratorContext(PlayerTradeType.Fast, PlayerTradeType.Fast | PlayerTradeType.Normal) {
          itemsFilter = new VillageTradeTools.VillageTradeItemsFilter {
            countFromInventory = true,
            availability = VillageTradeTools.VillageTradeItemAvailability.InCity
          },
          probability = (1 - GameData.DynamicConfig.villageTrades.villageSuperFastProbability).Clamp01()
        },
        new VillageTradeGeneratorContext(PlayerTradeType.Normal, PlayerTradeType.Fast | PlayerTradeType.Normal) {
          itemsFilter = new VillageTradeTools.VillageTradeItemsFilter {
            countFromInventory = false,
            availability = VillageTradeTools.VillageTradeItemAvailability.InCity
          }
        },
        new VillageTradeGeneratorContext(PlayerTradeType.Motivated, PlayerTradeType.Motivated | PlayerTradeType.Hard) {
          itemsFilter = new VillageTradeTools.VillageTradeItemsFilter {
            countFromInventory = false,
            availability =
              VillageTradeTools.VillageTradeItemAvailability.InCity |
              VillageTradeTools.VillageTradeItemAvailability.InStorage
          }
        },
        new VillageTradeGeneratorContext(PlayerTradeType.Hard, PlayerTradeType.Motivated | PlayerTradeType.Hard) {
          itemsFilter = new VillageTradeTools.VillageTradeItemsFilter {
            countFromInventory = false,
            availability = VillageTradeTools.VillageTradeItemAvailability.InCity
          }
        },
      };
    }

    /// <summary>
    /// Rebuilds the shared item pool each call and then fills every eligible context up to its
    /// order count. New trades are added immediately, so their items count as used for the contexts
    /// that follow.
    /// </summary>
    public override void Update()
    {
      if (!CanGenerateVillageTrades())
      {
        return;
      }

      FillContexts();

      var maxLevel = Player.Level;
      var tradesConfig = this.VillageTradesConfig.GetTradesConfig(Player.Level);

      // Готовим список доступных товаров
      var availableItemsRequest = new AvailableItemsRequest {
        maxLevel = maxLevel,
        player = Player,
        gen = ItemGenType.Village,
        checkRecept = true
      };

      var slotsConfig = this.VillageTradesConfig.GetSlotsConfig(maxLevel);

      // Генерация предметов для продажи.
      var items = DynamicArray<ItemEntity>.Lazy.Get();
      CollectionItemTools.Mono.GetAvailableItems(availableItemsRequest, items);

      // Формируем список потенциально доступных товаров
      var availableItems = DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Get();
      VillageTradeTools.Mono.GetVillageTradeItems(
        Player,
        items,
        availableItems
      );
      DynamicArray<ItemEntity>.Lazy.Return(ref items);

      // Nothing can be offered at this level; the pooled list is returned before leaving so it is
      // not lost from the pool.
      if (availableItems.size <= 0)
      {
        DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Return(ref availableItems);
        Debug.LogWarning("VTrade: no available items for level " + Player.Level);
        return;
      }

      // Filled once from all current village trades, then extended after each context, so item
      // usage caps apply across contexts in the same update.
      var usedItems = new Dictionary<GameEntity, int>();
      PlayerTrades.GetUsedItemsInVillageTrades(usedItems);

      // One roll shared by the Fast contexts. Example with p = 0.3 and roll 0.2: the super-fast
      // context runs because 0.3 is not below 0.2, contextProb becomes 1, and the in-city Fast
      // context (0.7) is then skipped because 0.7 < 1.
      var contextProb = UnityEngine.Random.value;
      for (var i = 0; i < contexts.Length; ++i)
      {
        var context = contexts[i];
        if (context.type == PlayerTradeType.Fast && context.probability < contextProb)
        {
          continue;
        }
        // Reached by every context that runs. Afterwards a later Fast context passes only if its
        // probability is 1.
        contextProb = 1;

        context.Init();
        PlayerTrades.GetAvailableVillageTrades(
          context.playerTradeType,
          context.availableTrades
        );
        context.orderConfig = tradesConfig.GetOrder(context.type);
        context.slotsConfig = slotsConfig;
        context.items = availableItems;
        context.player = Player;
        context.usedItems = usedItems;
        // Level range for this trade type, with 0 used when the config has no entry for it.
        context.itemsFilter.levelRange =
          this.VillageTradesConfig.levelRanges.TryGet(
            context.type,
            0
          );
        GenerateTrades(context);

        // Переносим новосгенерированные трейды
        for (var j = 0; j < context.trades.size; ++j)
        {
          var trade = context.trades.array[j];
          PlayerTrades.AddVillageTrade(
            trade
          );
          // Records the new trade's items in usedItems so the next context's item picking respects
          // the per-item trade cap.
          PlayerTrades.GetUsedItemsInTrade(
            trade,
            usedItems
          );
        }

        context.Cleanup();
      }

      DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Return(ref availableItems);
    }

    /// <summary>
    /// Produces up to orderConfig.count minus the existing matching trades. Example: count 3 with 1
    /// existing trade gives needToGenerate 2 and at most 4 outer attempts. Each attempt tries up to
    /// three shuffles of the slot-count options. A slot set is accepted when BalanceTradeTime lands
    /// inside the time range; otherwise a fallback price of at least one unit per slot is used.
    /// </summary>
    private void GenerateTrades(
      VillageTradeGeneratorContext context
    )
    {
      // Генерим нужное количество трейдов
      // Для каждого трейда:
      // * выбираем количество ячеек в наборе
      // * выбираем кол-во разных товаров кратное количеству ячеек (вообще - случайное)
      // * выбираем случайно товары из доступного списка
      // * распределяем ячейки между намеченными товрами по случайному закону
      // * выбираем рандомное время сделки
      // * определяем своевременно ли сделка выполнится и подбираем нужное время
      // * добавляем в список + игровая дата

      var losCount = context.availableTrades != null ? context.availableTrades.size : 0;

      var count = context.orderConfig.count;
      var needToGenerate = count - losCount;
      if (needToGenerate <= 0)
      {
        return;
      }

      var filteredItems = DynamicArray<VillageTradeTools.FilteredVillageTradeItem>.Lazy.Get();
      VillageTradeTools.Mono.FilterVillageTradeItems(
        context.player, context.itemsFilter, context.items, filteredItems
      );
      if (filteredItems.size <= 0)
      {
        DynamicArray<VillageTradeTools.FilteredVillageTradeItem>.Lazy.Return(ref filteredItems);
        Debug.LogWarning("VTrade: no available items for trade " + context.playerTradeType);
        return;
      }

      // slots count variants
      var slotsCount = context.slotsConfig.count;
      var slotCounts = DynamicArray<int>.Lazy.Get();
      // Inclusive range of allowed slot counts; for example min 2 and max 4 yields [2, 3, 4],
      // which is shuffled before each attempt.
      for (var i = slotsCount.min; i <= slotsCount.max; ++i)
      {
        slotCounts.Add(i);
      }

      // delivery time config
      var time = context.orderConfig.time;
      // Both ends go through the trade timer adjustment and are rounded up. Each end is then
      // raised to at least 60.
      time.min = Mathf.CeilToInt(GameBalance.Mono.RuntimeConfig.TimersConfig.FixValue(GameBalanceTimersConfig.TimersType.Trade, time.min));
      time.max = Mathf.CeilToInt(GameBalance.Mono.RuntimeConfig.TimersConfig.FixValue(GameBalanceTimersConfig.TimersType.Trade, time.max));
      if (time.min < 60)
      {
        time.min = 60;
      }
      if (time.max < 60)
      {
        time.max = 60;
      }
      // fix trade time with forced trades stats
      if (Player.Trades.forcedTradesDifficulty.size >= GameData.DynamicConfig.villageTrades.villageForcedMaxCount)
      {
        // last trades all forced, make new very easy trade for balance
        float difficulty = Player.Trades.GetAverageForcedTradesDifficulty();
        float difficultyMulti = GameData.DynamicConfig.villageTrades.villageForcedDifficultyScale;
        // Places the new range using the average forced difficulty. Example: difficulty 0.5, scale
        // 0.4 and a range of 60 with width 300 give 0.5 * 0.4 * 300 + 60 = 120, so the range
        // becomes 120..180.
        float newTime = difficulty * difficultyMulti * time.Width + time.min;
        float newMaxTime = newTime * 1.5f;
        time = new RangeInt32(Mathf.CeilToInt(newTime), Mathf.CeilToInt(newMaxTime));
      }

      // Tiers weight
      var maxItemTier = filteredItems.GetMax(it => it.TradeItem.item.Tier);
      var weightSum = 0.0f;
      var weightBuffer = DynamicArray<float>.Lazy.Get();
      for (var i = 0; i < DynamicConfig.villageTrades.tierWeight.size; ++i)
      {
        if (i > maxItemTier)
        {
          continue;
        }
        var val = DynamicConfig.villageTrades.tierWeight.array[i];
        weightSum += val;
        weightBuffer.Add(val);
      }
      // The roll reads only the filled weights, not what an earlier user left past them.
      var tierWeights = weightBuffer.ToArray();

      var generatedCount = 0;
      // Two attempts per trade still needed; failed attempts consume them too, so fewer trades may
      // be produced than requested.
      var quantitySlotGenTries = needToGenerate * 2;
      var buffer = DynamicArray<GameEntityCount>.Lazy.Get();
      HashSet<GameEntity> itemsBuffer = HashSetPool<GameEntity>.Lazy.Get();
      DynamicArray<GameEntity> subItemsBuffer = DynamicArray<GameEntity>.Lazy.Get();
      DynamicArray<int> productionBuffer = DynamicArray<int>.Lazy.Get();
      // local trade generation buffer
      DynamicArray<TradeSlotItem> slotItems = DynamicArray<TradeSlotItem>.Lazy.Get();
      // Counts, per sub-item, how many items in the current trade already contain it.
      var tradeSubItemCounts = new Dictionary<GameEntity, int>();
      var subItemTradesLimit = GameData.DynamicConfig.villageTrades.villageSubItemsLimit;
      // Per-level cap on how many trades may use the same item, read at index level minus one.
      var maxItemInTradesTotal = GameData.DynamicConfig.villageTrades.VillageItemInTrades.GetClamped(Player.Level - 1);
      while (quantitySlotGenTries-- > 0 && generatedCount < needToGenerate)
      {
        buffer.Clear();
        var t = 0;
        var time_quantity_tries = 3;
        // Retries the whole slot-count sweep until a balanced time t falls inside the range, at
        // most three times; t starts at 0 so the loop is entered.
        while (time_quantity_tries-- > 0 && !time.Contains(t))
        {
          slotCounts.Shuffle();
          for (int q = 0; q < slotCounts.size; q++)
          {
            var quantity = slotCounts.array[q];
            slotItems.Clear();
            itemsBuffer.Clear();
            productionBuffer.Clear();
            tradeSubItemCounts.Clear();
            // trade items count
            var uniqueItemsCount = BRARIMEXMath.Min(filteredItems.size, quantity);

            // Bounds random picks at twice the pool size so repeated rejections cannot loop
            // forever; the loop also stops once every filtered item has been tried.
            var tolerance = filteredItems.size * 2;
            t = 0;
            while (slotItems.size < uniqueItemsCount && tolerance-- > 0 && itemsBuffer.Count < filteredItems.size)
            {
              // slot item
              var tier = GameBalanceTools.GetRandomIndex(tierWeights);
              var filteredItem = filteredItems.GetRandom(it => it.TradeItem.item.Tier == tier);
              var tradeItem = filteredItem.TradeItem;
              var item = tradeItem.item;
              // prevent to sell player subitems
              if (context.usedItems != null)
              {
                // Items already in as many trades as the level cap allows are skipped.
                if (context.usedItems.TryGetValue(item, out var usedLevel) && usedLevel >= maxItemInTradesTotal)
                {
                  continue;
                }
              }

              if (item == null || itemsBuffer.Contains(item))
              {
                continue;
              }

              var building = CollectionItemTools.Mono.GetBuildingWithContractJob(item.produceJobID);
              // At most one item per producing building in a single trade.
              if (building != null && productionBuffer.Contains(building.ID))
              {
                continue;
              }

              // limit sub items count by trade
              subItemsBuffer.Clear();
              tradeItem.GetSubItems(subItemsBuffer);
              bool lock_item = false;
              for (var si = 0; si < subItemsBuffer.size; ++si)
              {
                var subItem = subItemsBuffer.array[si];
                // Rejects the item if adding it would bring any of its sub-items to the limit.
                // Example: with a limit of 2, a sub-item already counted once gives 1 + 1 >= 2, so
                // only one item per sub-item fits in a trade.
                if (tradeSubItemCounts.TryGetValue(subItem, out var subItemCount) && (subItemCount + 1) >= subItemTradesLimit)
                {
                  lock_item = true;
                }
              }
              if (lock_item)
              {
                continue;
              }

              // The accepted item is recorded in all three per-trade trackers before its slot is
              // added.
              itemsBuffer.Add(item);
              if (building != null)
              {
                productionBuffer.Add(building.ID);
              }

              for (var si = 0; si < subItemsBuffer.size; ++si)
              {
                var subItem = subItemsBuffer.array[si];
                if (tradeSubItemCounts.TryGetValue(subItem, out var subItemCount))
                {
                  tradeSubItemCounts[subItem] = subItemCount + 1;
                }
                else
                {
                  tradeSubItemCounts[subItem] = 1;
                }
              }
              var price = new TradeSlotItem();
              price.item = filteredItem;
              // The count starts at zero and is filled in by BalanceTradeTime.
              price.count = 0;
              price.maxCountByTier = GameData.VillageTradesConfig.GetMaxTierCount(item.Tier, context.player.Level);
              // Only the context whose flags are exactly Fast applies this. When stock meets the
              // tier cap, the cap becomes a scaled share of stock. Example: stock 10 with scale
              // 0.3 gives a cap of 3, never less than 1.
              if (context.playerTradeType == PlayerTradeType.Fast)
              {
                if (filteredItem.count >= price.maxCountByTier)
                {
                  price.maxCountByTier = Mathf.CeilToInt(filteredItem.count * GameData.DynamicConfig.villageTrades.villageSuperFastItemsScale);
                  if (price.maxCountByTier < 1)
                  {
                    price.maxCountByTier = 1;
                  }
                }
              }
              slotItems.Add(price);
            }

            if (slotItems.size <= 0)
            {
              continue;
            }

            // Motivated trades must include at least one in-storage item; FixMotivatedTrade may
            // swap the first slot to ensure that.
            switch (context.type)
            {
              case PlayerTradeType.Motivated:
                FixMotivatedTrade(filteredItems, slotItems, Player);
                break;
            }

            t = BalanceTradeTime(time, slotItems);
            if (time.Contains(t))
            {
              break;
            }
          }
        }

        // The balanced counts are used as the price, and slots that received no units are left
        // out.
        if (time.Contains(t))
        {
          // PRICE
          for (int pi = 0; pi < slotItems.size; ++pi)
          {
            var slot = slotItems.array[pi];
            if (slot.count > 0)
            {
              buffer.Add(slot.Price);
            }
          }
        }
        else
        {
          // Fallback when balancing never hit the range: one unit minimum per slot, and tier-0
          // items are dropped whenever a higher-tier item is present.
          var needTier = ListUtils.Any(slotItems, it => it.item.TradeItem.item.Tier > 0);
          // Try minimize by less tiered items
          t = 0;
          for (int pi = slotItems.size - 1; pi >= 0; --pi)
          {
            var slot = slotItems.array[pi];
            if (needTier)
            {
              var tradeItem = slot.item.TradeItem;
              if (tradeItem.item.Tier <= 0)
              {
                continue;
              }
            }
            var itemCount = BRARIMEXMath.Max(slot.count, 1);
            buffer.Add(new GameEntityCount(slot.item.TradeItem.item, itemCount));
            t += slot.item.TradeItem.produceTime * itemCount;
          }
        }

        // Формируем конкретный трейд
        if (buffer.size > 0)
        {
          // The trader is a random eligible staff member; its item entity supplies descriptions
          // and receives the reputation reward.
          var profEntity = GameEntity.Item(
            GetRandomVillageTraderProfID()
          );
          var traderEntity = profEntity.AsItem();

          var jobEntity = new JobEntity {
            ID = 0,
            conditionEntities = new List<IGameConditionEntity> {
              PlayerCondition.Level(
                context.player.Level
              ),
            },
            reward = new List<ProbableRewardItem>(),
            price = buffer.ToList(),
            descriptions = traderEntity?.GetVillagersTradeDescription(),
          };

          var trade = CreateTrade(
            jobEntity,
            Player
          );
          trade.Assist = new QuestAssist(
            traderEntity
          );
          trade.FixAssist();
          trade.type = context.type;

          // Money, XP, reputation and trade time are computed from the final price and the trade
          // type, using the filtered pool.
          var reward = VillageTradeTools.Mono.GetVillageTradeReward(
            buffer,
            trade.type,
            filteredItems
          );

          jobEntity.reward.Add(
            ProbableRewardItem.Player(
              reward.moneyReward,
              true
            )
          );

          jobEntity.reward.Add(
            ProbableRewardItem.Player(
              reward.xpReward,
              true
            )
          );

          if (traderEntity != null)
          {
            jobEntity.reward.Add(new ProbableRewardItem {
              delivery = GameEntityTransfer.Actor(reward.reputationReward, traderEntity),
              strict = true
            });
          }

          // The trade duration comes from the reward calculation, not from the balanced time t.
          trade.time = reward.tradeTime;
          trade.difficulty = VillageTradeTools.Mono.CalculateDifficulty(
            trade, Player.Level
          );
          trade.timeDifficulty = VillageTradeTools.Mono.CalculateTimeDifficulty(
            trade, Player.Level
          );

          context.trades.Add(trade);
          ++generatedCount;
          // Each generated trade resets the forced-trade log and advances the difficulty scale,
          // which BalanceTradeTime reads on the next trade.
          Player.Trades.ClearForcedTradesLog();
          Player.Trades.AdvanceDifficultyScale();
        }

      }

      HashSetPool<GameEntity>.Lazy.Return(ref itemsBuffer);
      DynamicArray<int>.Lazy.Return(ref productionBuffer);

      DynamicArray<float>.Lazy.Return(ref weightBuffer);
      DynamicArray<GameEntityCount>.Lazy.Return(ref buffer);
      DynamicArray<GameEntity>.Lazy.Return(ref subItemsBuffer);
      DynamicArray<VillageTradeTools.FilteredVillageTradeItem>.Lazy.Return(ref filteredItems);

      DynamicArray<int>.Lazy.Return(ref slotCounts);
      DynamicArray<TradeSlotItem>.Lazy.Return(ref slotItems);
    }

    /// <summary>
    /// Hands out units round-robin, one per slot per pass, keeping the summed production time under
    /// a moving ceiling. It returns that sum. The first ceiling is a target lerped across the range
    /// by the difficulty scale, clamped to 0..1. Once the sum passes the range minimum, a new
    /// ceiling is rolled between the sum and that target, and filling continues until every slot is
    /// capped or would overshoot. Example for range 60..300, scale 0.5 and slots of 40 and 50:
    /// target 180; pass 1 reaches 90; ceiling with roll 0.5 becomes 135; pass 2 reaches 130; pass 3
    /// adds nothing and the result is 130.
    /// </summary>
    private int BalanceTradeTime(RangeInt32 timeConfig, DynamicArray<TradeSlotItem> items)
    {
      var itemsDone = 0;

      // Hard limit of 50 passes over the slots.
      var tolerance = 50;
      var maxGenTime = timeConfig.min;
      float difficultyScale = GameData.DynamicConfig.villageTrades.balanceScale.max / 100.0f + Player.Trades.DifficultyScale;
      var fixedIterGenTime = BRARIMEXMath.Lerp(timeConfig.min, timeConfig.max, difficultyScale.Clamp01());
      var noMoreItems = false;

      while (tolerance-- > 0)
      {
        // возможно ли продолжать накидывать
        var allSlotsDone = 0;

        for (var pi = 0; pi < items.size; ++pi)
        {
          var slot = items.array[pi];
          if (slot.count >= slot.maxCountByTier)
          {
            ++allSlotsDone;
            continue;
          }
          var tradeItem = slot.item.TradeItem;
          var itemProduceTime = tradeItem.produceTime;
          // Before the range minimum is passed, only the difficulty target bounds the sum; after
          // that, the rolled ceiling does.
          var maxTime = noMoreItems ? maxGenTime : fixedIterGenTime;
          if (itemsDone + itemProduceTime > maxTime)
          {
            ++allSlotsDone;
          }
          else
          {
            ++slot.count;
            // The slot is a struct copy, so the new count must be stored back for the caller to
            // see it.
            items.array[pi] = slot;
            itemsDone += itemProduceTime;
          }
        }


        if (!noMoreItems)
        {
          if (itemsDone > maxGenTime)
          {
            noMoreItems = true;
            // Guarantees at least two more passes under the new ceiling.
            if (tolerance < 2)
            {
              tolerance = 2;
            }
            maxGenTime = BRARIMEXMath.Lerp(itemsDone, fixedIterGenTime, UnityEngine.Random.value);
          }
        }
        else if (allSlotsDone >= items.size)
        {
          break;
        }
      }

      return itemsDone;
    }

    /// <param name="availableItems">use only for enumerating</param>
    private bool FixMotivatedTrade(
      DynamicArray<VillageTradeTools.FilteredVillageTradeItem> availableItems,
      DynamicArray<TradeSlotItem> buffer,
      Player player
    )
    {
      for (var i = 0; i < buffer.size; ++i)
      {
        if (buffer.array[i].item.availability == VillageTradeTools.VillageTradeItemAvailability.InStorage)
        {
          // already exists
          return true;
        }
      }

      // Picks a random in-storage item from the whole filtered pool, not limited to items already
      // chosen for this trade.
      var item = availableItems.GetRandom(
        it => it.availability == VillageTradeTools.VillageTradeItemAvailability.InStorage
      );
      // no more items available
      if (item.TradeItem.item == null)
      {
        return false;
      }

      // Replaces the first slot's item and recomputes its tier cap; the count is left as it was,
      // which is zero at the point where GenerateTrades calls this.
      buffer.array[0].item = item;
      buffer.array[0].maxCountByTier = GameData.VillageTradesConfig.GetMaxTierCount(item.TradeItem.item.Tier, player.Level);

      return true;
    }

    private int GetRandomVillageTraderProfID()
    {
      // A staff profession qualifies only if it exists, is enabled for village trades, is
      // introduced when introduction is required, and meets all its conditions for the player.
      var prof = Player.Staff.Profs.GetRandom(
        it =>
        {
          if (it == null)
          {
            return false;
          }
          var entity = it.Entity;
          if (entity == null)
          {
            return false;
          }
          if (!entity.genVillageTrade)
          {
            return false;
          }

          if (it.NeedsIntroduction && !it.Introduced)
          {
            return false;
          }

          if (!entity.conditions.SatisfyAll(Player))
          {
            return false;
          }

          return true;
        }
      );

      // A fixed ID is used when no profession qualifies.
      return prof != null ? prof.ProfId : 421;
    }

    /// <returns>True if need to generate village trades</returns>
    private bool CanGenerateVillageTrades()
    {
      // Prevent generation.
      if (Player.Tutorial.IsPrimaryTutorial())
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Builds a single trade for a visiting trader. A random visit config sets the difficulty,
    /// which maps to a trade type. The matching context is cloned so the shared contexts stay
    /// untouched, and then only rewards are adjusted. Returns null if the item pool is empty.
    /// </summary>
    public PlayerTrade GetVisitTrade(PlayerTraderTrade playerTraderTrade)
    {
      FillContexts();

      var config = GameData.VisitTradersConfig;
      var visitTradeConfig = config.trades.GetRandomValue();
      var visitTradeLevelConfig = config.GetLevelConfig(visitTradeConfig.difficulty, Player.Level);

      var maxLevel = Player.Level;

      // Готовим список доступных товаров
      var availableItemsRequest = new AvailableItemsRequest {
        maxLevel = maxLevel,
        player = Player,
        gen = ItemGenType.Village
      };

      // Генерация предметов для продажи.
      var items = DynamicArray<ItemEntity>.Lazy.Get();
      CollectionItemTools.Mono.GetAvailableItems(availableItemsRequest, items);

      // Формируем список потенциально доступных товаров
      var availableItems = DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Get();
      VillageTradeTools.Mono.GetVillageTradeItems(
        Player,
        items,
        availableItems
      );
      DynamicArray<ItemEntity>.Lazy.Return(ref items);

      if (availableItems.size <= 0)
      {
        DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Return(ref availableItems);
        Debug.LogWarning("VisitTrade: no available items for level " + Player.Level);
        return null;
      }

      var playerTradeType = VisitTraderConfig.DifficultyToPlayerType(visitTradeConfig.difficulty);
      VillageTradeGeneratorContext context = null;
      // Takes the first context whose type matches; if none matches, a clone of the first context
      // is used.
      for (var i = 0; i < contexts.Length; ++i)
      {
        var needContext = contexts[i];
        if (needContext.type != playerTradeType)
        {
          continue;
        }

        context = needContext.Clone();
        break;
      }
      if (context == null)
      {
        context = contexts[0].Clone();
      }

      context.Init();
      context.player = Player;
      context.items = availableItems;
      context.itemsFilter.levelRange = visitTradeConfig.levelRange;
      context.slotsConfig = new VillageTradesSlotConfig {
        count = visitTradeLevelConfig.slots,
        level = visitTradeLevelConfig.level
      };
      var level0Config = config.GetLevelConfig(visitTradeConfig.difficulty, 0);
      // A random time bonus between the level-0 bonus and the current level's bonus is added to
      // both ends of the time range.
      var timeBonus = new RangeInt32(level0Config.timeBonus, visitTradeLevelConfig.timeBonus).Lerp(
        UnityEngine.Random.value
      );
      // A count of 1 requests one trade; no existing trades were loaded into this context, so
      // nothing reduces that count.
      context.orderConfig = new VillageTradeOrderConfig {
        count = 1,
        type = playerTradeType,
        time = new RangeInt32(level0Config.time + timeBonus, visitTradeLevelConfig.time + timeBonus),
        level = visitTradeLevelConfig.level,
      };

      GenerateTrades(context);

      var trade = context.trades.Get(0);
      context.Cleanup();
      DynamicArray<VillageTradeTools.VillageTradeItem>.Lazy.Return(ref availableItems);
      if (trade != null)
      {
        var reward = trade.Reward;
        var rewardBonus = GameData.DynamicConfig.villageTrades.visitRewardBonus.TryGet(playerTradeType, 1.0f);
        // Scales each reward count by the type's visit bonus, rounding up with at least 1. The
        // first entry that is XP but not player-directed is removed, and the loop stops there.
        for (var i = 0; i < reward.size; ++i)
        {
          var item = reward.array[i];
          item.item.count = Mathf.CeilToInt(BRARIMEXMath.Max(1, item.item.count * rewardBonus));
          reward.array[i] = item;
          if (!item.IsPlayerActor && item.item.entity == GameEntity.XP)
          {
            reward.RemoveAt(i);
            break;
          }
        }

        var rewardConfig = config.rewards.GetExactValue(visitTradeConfig.difficulty);
        if (rewardConfig == null)
        {
          Debug.LogError("Can't find reward config for visit trade " + visitTradeConfig.difficulty);
        }
        else
        {
          var item = VisitTradeTools.Mono.CalculateReward(rewardConfig, Player, config);
          // A computed reward that is empty is not added.
          if (!item.item.IsVoid)
          {
            if (item.item.entity == GameEntity.Coins)
            {
              // For coins the count is replaced by sqrt(level) raised to a random power from the
              // config range, rounded down, with 1 as the minimum. Example: level 16 with power
              // 1.5 gives 4^1.5 = 8.
              var power = visitTradeConfig.coinsScale.Lerp(UnityEngine.Random.value);
              item.item.count = Mathf.FloorToInt(
                Mathf.Pow(
                  Mathf.Sqrt(Player.Level), power
                )
              );
              if (item.item.count < 1)
              {
                item.item.count = 1;
              }

            }
            reward.Add(item);
          }
        }
      }

      return trade;
    }
  }
}
