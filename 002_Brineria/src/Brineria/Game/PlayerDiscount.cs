/*
 * Models one active player discount and the listeners that report its uses. The entity and date
 * are kept as an ID and a start time and turned into objects lazily, so a discount can be loaded
 * before game data is looked up. Setting either the object form or the raw form keeps the two in
 * step. ApplyBonus turns a price into the discounted price.
 */
using Brineria.MVCS;
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;
using Brineria.Game.Routing;

namespace Brineria.Game
{
public class PlayerDiscount : Player.Component
{
	private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerDiscount));
	private static readonly IEventScope routes = events.Prefix(String.Concat("game/player/discount/{", GameTokens.DISCOUNT_TYPE ,"}"));
	public static readonly EventTemplate<PlayerDiscount> START = routes.Require("/start");
	public static readonly EventTemplate<PlayerDiscount> DONE = routes.Require("/done");
	public static readonly EventTemplate<PlayerDiscount> EXPIRE = routes.Require("/expire");
	public static readonly EventTemplate<PlayerDiscount> SESSTION_START = routes.Require("/session_start");
	public static readonly EventTemplate<PlayerDiscount> APPLY = routes.Require("/apply");
	
	private Int32 entityID;
	private DiscountEntity entity;

	private TimeSpan _startDate;
	private DiscountDateEntity _date;
	
	public PlayerDiscount(Player player) : base(player){
		
	}

	public DiscountType Type
	{
		get { return this.Entity != null ? this.Entity.type : DiscountType.None; }
	}

	public Int32 CooldownTimerID
	{
		get; protected set;
	}

	/// <summary>
	/// Stored only as a contract ID and looked up in the player's commerce on each read; 0 means no
	/// timer.
	/// </summary>
	public PlayerGameContract CooldownTimer
	{
		get { return CooldownTimerID > 0 ? this.Player.Commerce.GetGameContractByID(CooldownTimerID) : null; }
		set { CooldownTimerID = value != null ? value.ID : 0; }
	}

	/// <summary>
	/// Loaded from game data on first read when only an ID is known; ID 0 means no entity.
	/// </summary>
	public DiscountEntity Entity
	{
		get
		{
			if (entity == null && entityID > 0)
			{
				entity = GameData.Discounts.GetByID(entityID);
			}
			return entity;
		}
		set
		{
			entity = value;
			entityID = value != null ? value.ID : 0;
		}
	}

	/// <summary>
	/// Setting the ID drops the cached entity, so the next Entity read looks it up again.
	/// </summary>
	public Int32 EntityID
	{
		get { return entityID; }
		set
		{
			entityID = value;
			entity = null;
		}
	}

	/// <summary>
	/// Resolved from the start date through Entity; a zero start date or a missing entity gives
	/// null.
	/// </summary>
	public DiscountDateEntity Date
	{
		get
		{
			if (_date == null && _startDate != TimeSpan.Zero && Entity != null)
			{
				_date = Entity.GetDateByStartDate(_startDate);
			}
			return _date;
		}
		set
		{
			_date = value;
			_startDate = value != null ? value.startDate : TimeSpan.Zero;
		}
	}
	public TimeSpan StartDate
	{
		get { return _startDate; }
		set
		{
			_startDate = value;
			_date = null;
		}
	}

	public void SetCooldownTimerID(Int32 value)
	{
		CooldownTimerID = value;
	}

	/// <summary>
	/// Needs an Entity. For each value it appends an entry to buffer whose count is raised by bonus
	/// percent, rounded up, with a minimum of 1. Bonus -25 on 10 gives 10 + ceil(-2.5) = 8, and
	/// bonus -100 on 3 gives 0, which is raised to 1.
	/// </summary>
	public void ApplyBonus(IList<GameEntityCount> values, IList<GameEntityCount> buffer)
	{
		var factor = Entity.bonus / 100f;
		for (int i = 0; i < values.Count; i++)
		{
			var value = values[i];
			var count = value.count;

			var addition = Mathf.CeilToInt(count * factor);
			count += addition;
			if (count < 1) count = 1;
			value.count = count;
			
			buffer.Add(value);
		}
	}
}

public static class PlayerDiscountListener
{
	/// <summary>
	/// Subscribes a discount to the game event that counts as one use, and returns the subscription
	/// from Context.Game.Tie. The event is a successful payment flagged IsIAP for coin discounts,
	/// and each slot purchase for factory-slot discounts. For lucky amulet discounts it is any
	/// storage update while the active player holds one. Other types throw.
	/// </summary>
	public static IDisposable ListenActivity(PlayerDiscount discount, Action<PlayerDiscount, Int32> trigger)
	{
		switch (discount.Type)
		{
			case DiscountType.Coins:
			return Context.Game.Tie<PaymentEvent>(PaymentEvent.PAYMENT_SUCCESS, (data, event1) =>
			{
				if (!data.IsIAP) return;
				if (trigger != null) trigger(discount, 1);
			});
			
			case DiscountType.FactorySlots:
			return Context.Game.Tie<ContractSlotEvent>(ContractSlotEvent.BUY, (data, event1) =>
			{
				if (trigger != null) trigger(discount, 1);
			});
			
			case DiscountType.LuckyAmulet:
			return Context.Game.Tie<PlayerStorage>(PlayerStorage.ITEMS_UPDATE_EVENT, (storage) =>
			{
				if (GameService.ActivePlayer.Inventory.Count(GameConstants.LUCKY_AMULET) > 0)
				{
					if (trigger != null) trigger(discount, 1);
				}
			});

			default:
			throw new ArgumentOutOfRangeException("dicountType", discount.Type, null);
		}
	}
}



}
