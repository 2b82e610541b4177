/*
 * Tracks a player's active discounts and counts how often each discount was applied per start
 * date. The CanActivateDiscount and CanApplyMore checks return 0 or a positive value when allowed
 * and a negative code for the failed rule. ActivateDiscount adds a discount with a commerce
 * contract that times its end, and DeactivateDiscount removes both. The XML converters save
 * statistics and active discounts as child elements.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.Xml;
using System.Xml.Linq;

namespace Brineria.Game
{
/// <summary>
/// One record per discount ID and start date, counting completed applications.
/// </summary>
public class PlayerDiscountStatistics
{
	public Int32 discountID;
	public TimeSpan startDate;
	public Int32 completeCount;
}



public class PlayerDiscounts : Player.Component
{
	public DynamicArray<PlayerDiscount> ActiveDiscounts;
	public DynamicArray<PlayerDiscountStatistics> Statistics;

	public PlayerDiscounts(Player player) : base(player)
	{
		ActiveDiscounts = new DynamicArray<PlayerDiscount>();
		Statistics = new DynamicArray<PlayerDiscountStatistics>();
	}

	#region Factory
	/// <summary>
	/// Extends the entity checks: -10 when the date does not accept the current time, then the
	/// usage limit from CanApplyMore.
	/// </summary>
	public Int32 CanActivateDiscount(DiscountEntity entity, DiscountDateEntity startDate)
	{
		var error = CanActivateDiscount(entity);
		if (error < 0) return error;
		
		if (!startDate.SatisfyDate(GameTime.UnixTime())) return -10;

		return CanApplyMore(entity, startDate);
	}

	/// <summary>
	/// Returns -1 when this entity is already active and -2 when it is disabled. Returns -3 when
	/// another discount of the same type is active and the entity does not allow several, and -4
	/// when the player fails its conditions. Otherwise returns 0.
	/// </summary>
	public Int32 CanActivateDiscount(DiscountEntity entity)
	{
		if (HasActiveDiscount(entity)) return -1;
		if (entity.enabled == false) return -2;

		if (entity.AllowMultipleDiscounts == false && HasActiveDiscount(entity.type))
		{
			return -3;
		}

		if (!entity.conditions.SatisfyAll(this.Player)) return -4;

		return 0;
	}

	public Int32 CanApplyMore(PlayerDiscount discount)
	{
		return CanApplyMore(discount.Entity, discount.Date);
	}

	/// <summary>
	/// A negative maxCount gives -2, and zero gives 1 without checking statistics. Otherwise a
	/// missing record counts as no uses; with maxCount 3, a count of 2 gives 0 and a count of 3
	/// gives -3.
	/// </summary>
	public Int32 CanApplyMore(DiscountEntity entity, DiscountDateEntity startDate)
	{
		if (entity.maxCount < 0) return -2;
		if (entity.maxCount == 0) return 1;
		
		var stat = GetStatistics(entity, startDate);
		if (stat == null) return 0;
		
		return stat.completeCount < entity.maxCount ? 0 : -3;
	}
#endregion

	public Boolean HasActiveDiscount(DiscountType type)
	{
		for (var i = 0; i < this.ActiveDiscounts.size; i++)
		{
			var discount = this.ActiveDiscounts.array[i];
			if (discount.Type != type) continue;
			return true;
		}
		return false;
	}

	public Boolean HasActiveDiscount(DiscountEntity entity)
	{
		for (int i = 0; i < this.ActiveDiscounts.size; i++)
		{
			var discount = this.ActiveDiscounts.array[i];
			if (discount.Entity == entity) return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first match in activation order.
	/// </summary>
	public PlayerDiscount GetActiveDiscount(DiscountType type)
	{
		for (var i = 0; i < this.ActiveDiscounts.size; i++)
		{
			var discount = this.ActiveDiscounts.array[i];
			if (discount.Type == type) return discount;
		}
		return null;
	}
	
	/// <summary>
	/// Entity and date are compared by reference.
	/// </summary>
	public PlayerDiscount GetActiveDiscount(DiscountEntity entity,DiscountDateEntity date)
	{
		for (int i = 0; i < this.ActiveDiscounts.size; i++)
		{
			var discount = this.ActiveDiscounts.array[i];
			if (discount.Entity == entity && discount.Date == date) return discount;
		}
		return null;
	}

	/// <summary>
	/// Runs no eligibility checks itself. The cooldown contract lasts from now until the date's
	/// end, so an end 3600 seconds away gives a 3600-second contract. The contract is saved and
	/// started before START is emitted.
	/// </summary>
	public void ActivateDiscount(DiscountEntity entity, DiscountDateEntity date)
	{
		var activeDiscount = new PlayerDiscount(this.Player)
		{
			Entity = entity,
			Date = date
		};
		ActiveDiscounts.Add(activeDiscount);
		
		var contract = this.Player.Commerce.CreateGameContract(date.endDate - GameTime.UnixTime());
		this.Player.Commerce.ValidateContract(contract);
		this.Player.Commerce.SaveContract(contract);
		activeDiscount.CooldownTimer = contract;
		contract.Start();

		PlayerDiscount.START.Emit(activeDiscount);
	}

	/// <summary>
	/// Returns -1 when the discount is not active. Otherwise it deletes the cooldown contract and
	/// emits EXPIRE or DONE depending on expired.
	/// </summary>
	public Int32 DeactivateDiscount(PlayerDiscount discount, Boolean expired = false)
	{
		if (ActiveDiscounts.Remove(discount) == false) return -1;
		if (discount.CooldownTimer != null)
		{
			Player.Commerce.DeleteContract(discount.CooldownTimer);
			discount.CooldownTimer = null;
		}

		if (expired)
		{
			PlayerDiscount.EXPIRE.Emit(discount);
		}
		else
		{
			PlayerDiscount.DONE.Emit(discount);
		}
		return 0;
	}

	public PlayerDiscountStatistics GetStatistics(PlayerDiscount discount, Boolean safe = false)
	{
		return GetStatistics(discount.Entity, discount.Date, safe);
	}
	/// <summary>
	/// Returns the record matching the entity's ID and the date's start. With safe set, a missing
	/// record is created and stored. A null entity or date gives null even with safe set.
	/// </summary>
	protected PlayerDiscountStatistics GetStatistics(DiscountEntity discount, DiscountDateEntity date, Boolean safe = false)
	{
		if (discount == null || date == null) return null;
		for (var i = 0; i < this.Statistics.Count; i++)
		{
			var stat = this.Statistics[i];
			if (stat.discountID != discount.ID || stat.startDate != date.startDate) continue;
			return stat;
		}

		if (safe)
		{
			var stats = new PlayerDiscountStatistics {discountID = discount.ID, startDate = date.startDate};
			this.Statistics.Add(stats);
			return stats;
		}
		return null;
	}

	protected override void OnSwitchPlayer()
	{
		base.OnSwitchPlayer();
		for (int i = 0; i < ActiveDiscounts.size; i++)
		{
			ActiveDiscounts.array[i].SetPlayer(this.Player);
		}
	}

	/// <summary>
	/// Creates the record if it is missing, so the first use starts the count, then emits APPLY.
	/// </summary>
	public void DiscountApplied(PlayerDiscount playerDiscount, int count)
	{
		var stats = GetStatistics(playerDiscount, true);
		if (stats != null) stats.completeCount += count;

		PlayerDiscount.APPLY.Emit(playerDiscount);
	}
}

public class PlayerDiscountsXml : XConverter<PlayerDiscounts>
{
	public PlayerDiscountsXml() : this("Discounts") {}

	public PlayerDiscountsXml(XName name) : base(name)
	{
	}

	/// <summary>
	/// The loaded component has no player, and a null result from either converter is replaced by
	/// an empty list.
	/// </summary>
	public override PlayerDiscounts ToObject(XElement xml)
	{
		return new PlayerDiscounts(null)
		{
			Statistics = PlayerDiscountStatisticsXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerDiscountStatistics>(),
			ActiveDiscounts = PlayerDiscountXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerDiscount>()
		};
	}

	public override XElement ToXml(PlayerDiscounts value)
	{
		var xml = new XElement(XName);
		PlayerDiscountStatisticsXml.Default.SerializeTo(xml, value.Statistics);
		PlayerDiscountXml.Default.SerializeTo(xml, value.ActiveDiscounts);
		return xml;
	}
}

public class PlayerDiscountXml : XConverter<PlayerDiscount>
{
	protected static PlayerDiscountXml defaultConverter;

	public PlayerDiscountXml() : this("Discount") { }

	public XName xID = "id";
	public XName xCooldownTimer = "cooldown";
	public XName xStartDate = "start";

	public PlayerDiscountXml(XName name) : base(name){}

	/// <summary>
	/// Created on first access and reused after that.
	/// </summary>
	public static PlayerDiscountXml Default { get { return defaultConverter ?? (defaultConverter = new PlayerDiscountXml()); } }

	/// <summary>
	/// Restores only raw IDs and the start time; entity and date resolve on first access, and
	/// missing attributes give 0.
	/// </summary>
	public override PlayerDiscount ToObject(XElement xml)
	{
		var value = new PlayerDiscount(null);
		value.EntityID = xml.Attribute(xID).AsInt() ?? 0;
		value.StartDate = TimeSpan.FromSeconds((Int64?)xml.Attribute(xStartDate) ?? 0L);
		value.SetCooldownTimerID(xml.Attribute(xCooldownTimer).AsInt() ?? 0);

		return value;
	}

	public override XElement ToXml(PlayerDiscount value)
	{
		var xml = new XElement(XName);

		// Prefers the loaded entity's ID and falls back to the stored ID.
		xml.Add(new XAttribute(xID, value.Entity != null ? value.Entity.ID : value.EntityID));
		// Uses the date object's start when one is set. The cast drops fractions, so 90.7 seconds
		// is written as 90.
		xml.Add(new XAttribute(xStartDate, (Int64)(value.Date != null ? value.Date.startDate.TotalSeconds : value.StartDate.TotalSeconds)));
		// Written only when set; a missing attribute loads back as 0.
		if (value.CooldownTimerID > 0) xml.Add(new XAttribute(xCooldownTimer, value.CooldownTimerID));

		return xml;
	}
}

}
