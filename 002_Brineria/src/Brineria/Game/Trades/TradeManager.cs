using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// Keeps the player's trades going: makes quest and village orders, tops up the world market,
	/// and brings back skipped trades when their time runs out. Changes are collected and handled
	/// once per frame.
	/// </summary>
	[RequireEditor(typeof(TradeManager))]
	public class TradeManager : MonoBehaviour
	{
		/// <summary>
		/// Skipped trades and trader cooldowns last at least this long, in seconds.
		/// </summary>
		public const int MinSkipDuration = 60;

		protected const int VILLAGE_TRADES_DIRTY = 0x01;
		protected const int WORLD_TRADES_DIRTY = 0x02;

		protected static TradeManager mono;

		protected BRARIMEX.Bit8 flags;
		protected bool initialized;

		protected readonly QuestsTradesGenerator questsTrades = new QuestsTradesGenerator();
		protected readonly ContentTradesGenerator villageTrades = new ContentTradesGenerator();
		protected readonly ContentWorldTradesGenerator worldTrades = new ContentWorldTradesGenerator();

		public static TradeManager Mono
		{
			get { if (mono == null) { mono = BRARIMEX.ServiceLocation.Services.Get<TradeManager>(); } return mono; }
		}

		public Player Player
		{
			get { return GameService.ActivePlayerService.Player; }
		}

		protected void Awake()
		{
			BRARIMEX.ServiceLocation.Services.Bind<TradeManager>().ToConstant(this);
		}

		void LateUpdate()
		{
			if (flags.value != 0)
				Validate();
		}

		public void Initialize()
		{
			if (!BRARIMEX.Property.Set(ref initialized, true)) return;
			Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, OnTradeSold);
			Context.Game.Tie<PlayerTrade>(PlayerTrade.SKIP, OnTradeSkipped);
			Context.Game.Tie<Player>(Brineria.Game.Player.LEVEL_UP, OnPlayerLevelUp);
		}

		/// <summary>
		/// After a load: the trades get their player back, running skips are watched again, and
		/// missing orders and world traders are made.
		/// </summary>
		public void InitializeTrades()
		{
			var player = Player;
			if (player == null) return;
			var trades = player.Trades;
			trades.SetPlayer(player);

			var village = trades.ActiveVillageTrades;
			for (int i = village.size - 1; i >= 0; i--)
			{
				var trade = village.array[i];
				if (trade == null) continue;
				if (trade.owner == null) trade.owner = player;
				WatchSkip(trade);
			}

			ValidateVillageTrades();
			ValidateWorldTrades();
		}

		public void InvalidateVillageTrades()
		{
			flags[VILLAGE_TRADES_DIRTY] = true;
		}

		public void ForceValidateVillageTradesNowInstantNoAlloc()
		{
			ValidateVillageTrades();
		}

		public PlayerTrade GenerateVisitTrade(PlayerTraderTrade traderTrade)
		{
			villageTrades.Player = Player;
			var trade = villageTrades.GetVisitTrade(traderTrade);
			if (trade != null)
				trade.Player = Player;
			return trade;
		}

		protected void Validate()
		{
			if (flags[VILLAGE_TRADES_DIRTY])
				ValidateVillageTrades();
			if (flags[WORLD_TRADES_DIRTY])
				ValidateWorldTrades();
		}

		protected void ValidateVillageTrades()
		{
			flags[VILLAGE_TRADES_DIRTY] = false;
			var player = Player;
			if (player == null) return;

			questsTrades.Player = player;
			villageTrades.Player = player;
			questsTrades.Update();
			villageTrades.Update();
			GameEvents.PlayerActiveTradesUpdated.Emit();
		}

		/// <summary>
		/// World traders whose offers are all done leave; the market is then filled up again.
		/// </summary>
		protected void ValidateWorldTrades()
		{
			flags[WORLD_TRADES_DIRTY] = false;
			var player = Player;
			if (player == null) return;

			var world = player.Trades.WorldTrades;
			for (int i = world.size - 1; i >= 0; i--)
			{
				var worldTrade = world.array[i];
				if (worldTrade == null || AllComplete(worldTrade))
					world.RemoveAt(i);
			}

			worldTrades.Player = player;
			worldTrades.Update();
			GameEvents.PlayerActiveWorldTradesUpdated.Emit();
		}

		static bool AllComplete(WorldTrade worldTrade)
		{
			for (int i = 0; i < worldTrade.Trades.size; i++)
			{
				var trade = worldTrade.Trades.array[i];
				if (trade != null && !trade.IsComplete) return false;
			}
			return true;
		}

		protected void OnTradeSold(PlayerTrade trade, IPackObject install)
		{
			if (trade.IsVillageTrade)
				flags[VILLAGE_TRADES_DIRTY] = true;
			else if (trade.IsWorldTrade)
				flags[WORLD_TRADES_DIRTY] = true;
		}

		protected void OnTradeSkipped(PlayerTrade trade)
		{
			if (trade.IsVillageTrade)
				WatchSkip(trade);
		}

		protected void OnPlayerLevelUp(Player player)
		{
			flags[VILLAGE_TRADES_DIRTY] = true;
		}

		/// <summary>
		/// When a skipped village order's time is up it leaves, and a new order is made.
		/// </summary>
		protected void WatchSkip(PlayerTrade trade)
		{
			var timer = trade.SkipTimer;
			if (timer == null) return;
			timer.IsReady((sender, args) =>
			{
				var player = Player;
				if (player == null || trade.SkipTimer == null) return;
				player.Trades.EndSkip(trade);
				flags[VILLAGE_TRADES_DIRTY] = true;
			});
		}

		/// <summary>
		/// How long a skipped trade stays away: as long as the trade takes, but at least a minute.
		/// </summary>
		public static int GetSkipDuration(PlayerTrade trade)
		{
			return Math.Max(trade != null ? trade.time : 0, MinSkipDuration);
		}

		/// <summary>
		/// Prices a trade job as a village order: coins and XP worth what is asked, scaled by
		/// factor, and reputation for the assisting trader.
		/// </summary>
		public static void FillVillageJobEntityReward(JobEntity job, float factor, QuestAssist assist)
		{
			if (job == null || job.price == null) return;
			GameEntity assistant = assist != null ? assist.Entity : GameEntity.Void;
			var reward = VillageTradeTools.Mono.GetVillageTradeReward(null, job.price, assistant, PlayerTradeType.Regular);

			job.reward = new List<ProbableRewardItem>();
			job.reward.Add(ProbableRewardItem.Player(GameEntity.Money, Math.Max(1, (int)Math.Ceiling(reward.moneyReward.count * factor)), true));
			job.reward.Add(ProbableRewardItem.Player(GameEntity.XP, Math.Max(1, (int)Math.Ceiling(reward.xpReward.count * factor)), true));

			ItemEntity trader;
			if (assistant.AsItem(out trader))
				job.reward.Add(ProbableRewardItem.Transfer(GameEntityTransfer.Actor(reward.reputationReward, trader), true));
		}
	}
}
