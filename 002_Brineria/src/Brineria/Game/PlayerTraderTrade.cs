/*
 * Links one trader trade to a player through its presence, resolving the trade entity lazily from
 * an ID. The player's actual trade is created on first read. That trade also carries the cooldown:
 * CooldownTimer, CooldownTimerID and IsOnCooldown read its skip timer. SetCooldownTimerID may
 * create a completed trade just to hold the timer.
 */
using System;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using Brineria.MVCS;
using BRARIMEX;
using UnityEngine;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerTraderTrade : IHavePlayer
	{
		protected PlayerTrade trade;
		protected TraderTradeEntity entity;
		protected int entityID;
		public ItemTradeType tradeType;

		public Player Player
		{
			get { return Trader.Player; }
		}

		public PlayerTrader Trader
		{
			get { return Presence.Trader; }
		}

		public PlayerTraderPresence Presence { get; set; }


		public TraderTradeEntity Entity
		{
			get
			{
				if(entity != null)
				{
					return entity;
				}

				if(entityID <= 0)
				{
					return null;
				}

				TraderEntity tr = Trader != null ? Trader.Entity : null;
				if(tr == null)
				{
					Debug.LogError("Can't get traderTrade's entity. TraderTrade ID: " + EntityID);
					return null;
				}

				return entity = tr.GetTradeByID(entityID);
			}
			set
			{
				entity = value;
				entityID = value != null ? value.ID : 0;
			}
		}

		public int EntityID
		{
			get { return entityID; }
			set
			{
				entity = null;
				entityID = value;
			}
		}

		public PlayerTrade PlayerTrade
		{
			get
			{
				if(trade != null)
				{
					return trade;
				}

				if(!IsOnCooldown || CooldownTimer.Data.IsReady)
				{
					// A resident trader gets a trade built from this trade's entity, while a
					// visiting trader gets one from the trade manager. A null result is not
					// cached, so the next read tries again.
					trade = Presence.LivesHere ? GenerateHomeTrade() : TradeManager.Mono.GenerateVisitTrade(this);
					if(trade != null)
					{
						trade.owner = this;
						trade.Assist = new QuestAssist(Trader.Entity.ProfEntity);
					}
				}

				return trade;
			}
			set
			{
				trade = value;
			}
		}

		public PlayerTrade GetRawPlayerTrade()
		{
			return trade;
		}

		private PlayerTrade GenerateHomeTrade()
		{
			if (Entity == null)
			{
				return null;
			}

			TradeItem item = Entity.GetTrade(Player, Trader);
			if (item.trade == null)
			{
				return null;
			}

			if(item.reputation > 0)
			{
				// The XP reward is at least 1: a reputation of 0.3 rounds to 0 and is raised to 1,
				// while 2.6 gives 3.
				int xp = BRARIMEXMath.Max(1, Mathf.RoundToInt(item.reputation));
				item.trade.reward.Add(new ProbableRewardItem {delivery = GameEntityTransfer.Actor(GameEntity.XP, xp, Trader.Entity.ProfEntity), strict = true});
			}

			tradeType = item.type;
			return new PlayerTrade{entity = item.trade, Player = Player, owner = this, time = item.tradeTime, IsNew = true};
		}

		public PlayerGameContract CooldownTimer
		{
			get { return trade != null ? trade.SkipTimer : null; }
			set { SetCooldownTimerID(value != null ? value.ID : 0); }
		}
		public void SetCooldownTimerID(int value)
		{
			// A positive ID marks the trade complete, creating a placeholder trade if none exists.
			// An ID of zero or less only reaches a trade that already exists.
			if(value > 0)
			{
				if(trade == null)
				{
					trade = new PlayerTrade {Player = Player, Assist = new QuestAssist(Trader.Entity.ProfEntity), owner = this, IsComplete = true, IsNew = true};
				}
				else
				{
					trade.IsComplete = true;
				}

				trade.SetSkipTimerID(value);
			} else if (trade != null)
			{
				trade.SetSkipTimerID(value);
			}
		}

		public bool IsOnCooldown
		{
			get { return CooldownTimer != null; }
		}
		
		public int CooldownTimerID
		{
			get { return trade != null ? trade.SkipTimerID : 0; }
		}

		public int GetTraderReputationReward()
		{
			if(trade == null)
			{
				return 0;
			}

			// Returns the count of the first reward that transfers XP to the trader's prof entity,
			// which is the kind of reward GenerateHomeTrade adds. Returns 0 when there is no trade
			// or no match.
			for(int i = 0; i < trade.Reward.size; i++)
			{
				GameEntityTransfer t = trade.Reward[i];
				if(t.actor.Equals(Trader.Entity.ProfEntity) && t.item.entity.Equals(GameEntity.XP))
				{
					return t.item.count;
				}
			}

			return 0;
		}
	}
}
