/*
 * Represents a trader's presence at one location for a player, resolving its location entity
 * lazily from an ID through the trader's data. Initialize builds or refreshes the
 * PlayerTraderTrade objects for trades offered in the location's city and links each one back to
 * this presence. The availability, presence and cooldown properties read that state.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Component = Brineria.Game.Player.Component;

namespace Brineria.Game
{
	public class PlayerTraderPresence : IHavePlayer
	{
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof (TaskData), "game/player/traders");
		public static readonly EventTemplate<PlayerTraderPresence> VISIT = (EventTemplate<PlayerTraderPresence>) routes.Require("/visit");
		public static readonly EventTemplate<PlayerTraderPresence> GIVEN = (EventTemplate<PlayerTraderPresence>) routes.Require("/given");
		public static readonly EventTemplate<PlayerTraderPresence> LEAVE = (EventTemplate<PlayerTraderPresence>) routes.Require("/leave");

		protected bool presence;
		protected TraderLocationEntity entity;
		protected int entityID;

		public Player Player
		{
			get { return Trader.Player; }
		}

		public PlayerTrader Trader { get; set; }
		public DynamicArray<PlayerTraderTrade> Trades { get; set; }

		public TraderLocationEntity Entity
		{
			get
			{
				// The resolved entity is cached, and EntityID's setter clears it. A lookup that
				// finds nothing leaves it null, so the next read tries again.
				if(entity != null)
				{
					return entity;
				}

				if(EntityID <= 0)
				{
					return null;
				}

				TraderEntity tr = Trader != null ? Trader.Entity : null;
				if(tr == null)
				{
					Debug.LogError("Can't get presence's trader. Presence ID: " + EntityID);
					return null;
				}

				return entity = tr.GetLocationByID(EntityID);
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
				entityID = value;
				entity = null;
			}
		}

		public bool IsAvailable
		{
			// A trader that does not live here is always available. A resident one needs a
			// resolved location whose city belongs to the player's country.
			get { return !LivesHere || Entity != null && Player.country.HasCity(Entity.cityID); }
		}

		public bool LivesHere
		{
			get { return Entity != null && Entity.LivesHere; }
		}

		public bool PresentHereNow
		{
			get { return LivesHere || presence; }
			set { presence = value; }
		}

		public int CooldownTimerID { get; protected set; }
		public PlayerGameContract CooldownTimer
		{
			get
			{
				// Only the timer ID is stored; the contract is looked up through the player's
				// commerce on every read.
				return CooldownTimerID > 0 ? Player.Commerce.GetGameContractByID(CooldownTimerID) : null;
			}
			set
			{
				CooldownTimerID = value != null ? value.ID : 0;
			}
		}
		public void SetCooldownTimerID(int value)
		{
			CooldownTimerID = value;
		}

		public bool IsOnCooldown
		{
			get { return CooldownTimer != null; }
		}

		public void Initialize()
		{
			if(Trades == null)
			{
				Trades = new DynamicArray<PlayerTraderTrade>();
			}
			else
			{
				// An existing list keeps its entries and only drops null slots, so repeated
				// initialization reuses earlier trade objects.
				Trades.RemoveNulls();
			}

			if(Entity == null)
			{
				Debug.LogError("Can't init trader's presence " + entityID);
				return;
			}

			DynamicArray<TraderTradeEntity> allTrades = Trader.Entity.trades;
			for(int i = 0; i < allTrades.size; i++)
			{
				TraderTradeEntity te = allTrades[i];
				if(!te.cities.Contains(Entity.cityID))
				{
					continue;
				}

				PlayerTraderTrade tr = GetTradeByEntity(te);
				if(tr == null)
				{
					tr = new PlayerTraderTrade {Entity = te};
					Trades.Add(tr);
				}

				tr.Presence = this;
				// Uses the raw trade so that initialization relinks an existing trade without
				// generating a new one.
				Brineria.Game.Trades.PlayerTrade pt = tr.GetRawPlayerTrade();
				if (pt != null)
				{
					pt.Player = Player;
				    pt.owner = tr;
				}
			}

			// A visiting trader with no matching trades still gets one placeholder trade with no
			// entity.
			if(!LivesHere && Trades.size <= 0)
			{
				PlayerTraderTrade pt = new PlayerTraderTrade {Entity = null, Presence = this};
				Trades.Add(pt);
			}
		}

		public PlayerTraderTrade GetTradeByEntity(TraderTradeEntity tradeEntity)
		{
			for(int i = 0; i < Trades.size; i++)
			{
				PlayerTraderTrade t = Trades[i];
				if(t.EntityID == tradeEntity.ID)
				{
					return t;
				}
			}

			return null;
		}

		public bool IsAllTradesComplete()
		{
			bool complete = true;
			for(int i = 0; complete && i < Trades.size; i++)
			{
				PlayerTraderTrade tr = Trades[i];
				// Reading PlayerTrade may generate a trade. The loop stops at the first incomplete
				// trade, and an empty list counts as complete.
				complete &= (tr.PlayerTrade != null && tr.PlayerTrade.IsComplete);
			}

			return complete;
		}
	}
}
