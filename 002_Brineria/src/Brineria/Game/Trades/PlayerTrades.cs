using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using Brineria.MVCS;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// The player's trades: the village orders on offer, the world market's traders, and the
	/// balance state the village generator keeps (difficulty scale, log of paid-for orders).
	/// </summary>
	public class PlayerTrades : Player.Component
	{
		protected readonly DynamicArray<PlayerTrade> villageTrades = new DynamicArray<PlayerTrade>();
		protected readonly DynamicArray<WorldTrade> worldTrades = new DynamicArray<WorldTrade>();

		/// <summary>
		/// IDs of the quests whose orders were on offer when the game was saved.
		/// </summary>
		public DynamicArray<int> tradeIds = new DynamicArray<int>();

		/// <summary>
		/// Time difficulty of each village order completed by paying for what was missing, since
		/// the last order was made.
		/// </summary>
		public DynamicArray<float> forcedTradesDifficulty = new DynamicArray<float>();

		public PlayerTrades(Player player)
			: base(player)
		{
		}

		public float DifficultyScale { get; set; }

		public int WorldTradesRefreshTimerID { get; protected set; }

		public void SetWorldTradesRefreshTimerID(int value)
		{
			WorldTradesRefreshTimerID = value;
		}

		public PlayerGameContract WorldTradesRefreshTimer
		{
			get { return WorldTradesRefreshTimerID > 0 && Player != null ? Player.Commerce.GetGameContractByID(WorldTradesRefreshTimerID) : null; }
			set { WorldTradesRefreshTimerID = value != null ? value.ID : 0; }
		}

		public DynamicArray<PlayerTrade> VillageTrades
		{
			get { return villageTrades; }
		}

		public DynamicArray<PlayerTrade> ActiveVillageTrades
		{
			get { return villageTrades; }
		}

		public DynamicArray<WorldTrade> WorldTrades
		{
			get { return worldTrades; }
		}

		public DynamicArray<WorldTrade> ActiveWorldTrades
		{
			get { return worldTrades; }
		}

		protected override void OnSwitchPlayer()
		{
			for (int i = 0; i < villageTrades.size; i++)
			{
				if (villageTrades.array[i] != null)
					villageTrades.array[i].Player = Player;
			}
			for (int i = 0; i < worldTrades.size; i++)
			{
				if (worldTrades.array[i] != null)
					worldTrades.array[i].SetPlayer(Player);
			}
		}

		public PlayerTrade GetActiveVillageTrade(int jobID)
		{
			for (int i = 0; i < villageTrades.size; i++)
			{
				var trade = villageTrades.array[i];
				if (trade != null && !trade.IsComplete && trade.entity != null && trade.ID == jobID)
					return trade;
			}
			return null;
		}

		public bool HasVillageTrade(int jobID)
		{
			return GetActiveVillageTrade(jobID) != null;
		}

		public void AddVillageTrade(PlayerTrade trade)
		{
			if (trade == null || villageTrades.Contains(trade)) return;
			trade.Player = Player;
			villageTrades.Add(trade);
			PlayerTrade.GIVEN.Emit(trade);
			GameEvents.PlayerActiveTradesUpdated.Emit();
		}

		/// <summary>
		/// The player's own open village orders of these kinds (quest orders are not counted).
		/// </summary>
		public void GetAvailableVillageTrades(PlayerTradeType type, DynamicArray<PlayerTrade> buffer)
		{
			for (int i = 0; i < villageTrades.size; i++)
			{
				var trade = villageTrades.array[i];
				if (trade != null && !trade.IsComplete && trade.OnPlayer && (trade.type & type) != 0)
					buffer.Add(trade);
			}
		}

		public void GetUsedItemsInVillageTrades(Dictionary<GameEntity, int> usedItems)
		{
			for (int i = 0; i < villageTrades.size; i++)
			{
				var trade = villageTrades.array[i];
				if (trade != null && !trade.IsComplete)
					GetUsedItemsInTrade(trade, usedItems);
			}
		}

		/// <summary>
		/// Adds how many of each item the order asks for.
		/// </summary>
		public void GetUsedItemsInTrade(PlayerTrade trade, Dictionary<GameEntity, int> usedItems)
		{
			var price = trade.Price;
			if (price == null) return;
			for (int i = 0; i < price.Count; i++)
			{
				int count;
				usedItems.TryGetValue(price[i].entity, out count);
				usedItems[price[i].entity] = count + price[i].count;
			}
		}

		/// <summary>
		/// 0 when the trade can be completed now; -1 when it is not one of the player's trades, -2
		/// when it is done already, -3 while it is skipped.
		/// </summary>
		public int IsCompletableTrade(PlayerTrade trade)
		{
			if (trade == null || !Owns(trade)) return -1;
			if (trade.IsComplete) return -2;
			if (trade.IsSkipped) return -3;
			return 0;
		}

		protected bool Owns(PlayerTrade trade)
		{
			if (trade.OnTrader || trade.OnChallenge) return true;
			if (villageTrades.Contains(trade)) return true;
			for (int i = 0; i < worldTrades.size; i++)
			{
				var worldTrade = worldTrades.array[i];
				if (worldTrade != null && worldTrade.Trades.Contains(trade)) return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the trade done. A village order leaves the list; one completed by paying for what
		/// was missing is logged with its time difficulty.
		/// </summary>
		public void CompleteTrade(PlayerTrade trade, bool paid, IPackObject install)
		{
			trade.IsComplete = true;

			if (trade.IsVillageTrade)
			{
				villageTrades.Remove(trade);
				if (paid)
					forcedTradesDifficulty.Add(trade.timeDifficulty);
			}

			var price = trade.Price;
			if (price != null)
			{
				for (int i = 0; i < price.Count; i++)
					PlayerTrade.DONE_PRICE_ITEM.Emit(trade, price[i]);
			}
			var reward = trade.Reward;
			for (int i = 0; i < reward.size; i++)
				PlayerTrade.DONE_REWARD_ITEM.Emit(trade, reward.array[i].item);

			PlayerTrade.SOLD.Emit(trade, install);
			if (trade.IsVillageTrade)
				GameEvents.PlayerActiveTradesUpdated.Emit();
		}

		/// <summary>
		/// Puts the trade aside for duration seconds. -1 when it cannot be skipped, -2 when it is
		/// skipped already, otherwise 0.
		/// </summary>
		public int Skip(PlayerTrade trade, int duration)
		{
			int availability = IsCompletableTrade(trade);
			if (availability == -3) return -2;
			if (availability < 0 || !trade.IsSkippable) return -1;

			var timer = Player.Commerce.CreateGameContract(GameTime.FromSeconds(duration));
			Player.Commerce.ValidateContract(timer);
			Player.Commerce.SaveContract(timer);
			timer.Start();
			trade.SkipTimer = timer;

			PlayerTrade.SKIP.Emit(trade);
			return 0;
		}

		/// <summary>
		/// Takes back a trade whose skip time ran out: the timer goes, and a village order leaves
		/// the list so a new one can be made.
		/// </summary>
		public void EndSkip(PlayerTrade trade)
		{
			var timer = trade.SkipTimer;
			if (timer != null)
				Player.Commerce.DeleteContract(timer);
			trade.SkipTimer = null;
			if (trade.IsVillageTrade && villageTrades.Remove(trade))
				GameEvents.PlayerActiveTradesUpdated.Emit();
		}

		public float GetAverageForcedTradesDifficulty()
		{
			if (forcedTradesDifficulty.size == 0) return 0f;
			float sum = 0f;
			for (int i = 0; i < forcedTradesDifficulty.size; i++)
				sum += forcedTradesDifficulty.array[i];
			return sum / forcedTradesDifficulty.size;
		}

		public void ClearForcedTradesLog()
		{
			forcedTradesDifficulty.Clear();
		}

		/// <summary>
		/// Each new order makes the next ones a step harder (balanceScale.min percent), up to the
		/// full range.
		/// </summary>
		public void AdvanceDifficultyScale()
		{
			var scale = GameData.DynamicConfig.villageTrades.balanceScale;
			float step = scale.min / 100f;
			float limit = 1f - scale.max / 100f;
			DifficultyScale = Math.Max(0f, Math.Min(DifficultyScale + step, limit));
		}
	}
}
