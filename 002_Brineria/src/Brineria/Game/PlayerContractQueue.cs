/*
 * Keeps a building's ordered queue of player contracts, runs them one after another, and handles
 * slot unlocking and saving. Enqueue, Dequeue and Initialize each end in UpdateContracts.
 * UpdateContracts starts waiting contracts, chains their completion times and points the single
 * ready watch at the first unfinished contract. When that contract turns ready, the watch calls
 * OnContractReady, which reschedules the queue and emits the ready event. Capacity counts unlocked
 * slots and grows through UnlockNext, which charges the price that UnlockNextPrice builds from the
 * building's job queue info.
 */
using Brineria.MVCS;
using Brineria.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using UnityEngine;

namespace Brineria.Game
{
public class PlayerContractQueue : ReactiveObject, IHavePlayer
{
	public static readonly Int32 DEFAULT_CAPACITY = 2;
	public static readonly String CAPACITY = "Capacity";
	public static readonly String PEEK_CONTRACT = "PeekContact";
	public static readonly String CONTRACT_READY = "ContractReady";
	
	private static readonly IEventScope route = EventScopeFactory.OfType(typeof(PlayerContract), "game/buildings/contracts/{contract_type}");
	public static readonly EventTemplate <PlayerContract> EVENT_CONTRACT_READY = route.Require("/ready");
	public static readonly EventTemplate <PlayerContract> EVENT_CONTRACT_ENQUEUE = route.Require("/enqueue");
	public static readonly EventTemplate <PlayerContract> EVENT_CONTRACT_START = route.Require("/start");
	public static readonly EventTemplate <PlayerContract, GameEntityCount> EVENT_CONTRACT_START_PRICE_ITEM = route.Require("/start/price/item");
	public static readonly EventTemplate <PlayerContract> EVENT_CONTRACT_SPEEDUP = route.Require("/speedup");
	public static readonly EventTemplate <PlayerContract, GameEntityCount> EVENT_CONTRACT_SPEEDUP_PRICE_ITEM = route.Require("/speedup/price/item");
	public static readonly EventTemplate <PlayerContract> EVENT_CONTRACT_COLLECT = route.Require("/collect");
	public static readonly EventTemplate <PlayerContract, GameEntityCount> EVENT_CONTRACT_COLLECT_ITEM = route.Require("/collect/item");
	
	
	/// <summary>
	/// Number of unlocked slots. The setter skips the price and events of UnlockNext and raises no
	/// change notification.
	/// </summary>
	public Int32 Capacity
	{
		get { return this.capacity; }
		set { this.capacity = value; }
	}
	
	/// <summary>
	/// Without a building the maximum is 0, so HasMaxCapacity then holds for any non-negative
	/// Capacity.
	/// </summary>
	public Int32 MaxCapacity
	{
		get{return this.construction != null ? this.construction.JobQueueMaxSize : 0;}
	}
	public Player Player {get {return this.construction != null ? this.construction.Player : null;}}
	public IList<PlayerContract> Contracts {get {return this.contracts;} }
	
	
	public Boolean HasMaxCapacity
	{ get{return this.Capacity >= this.MaxCapacity;} }
	
	public Int32 FreeSlots {get{return this.capacity - this.contracts.size;}}

	public Boolean IsEmpty {get { return contracts.size < 1;} }

	public Boolean IsFull {get {return contracts.size >= Capacity; }}

	/// <summary>
	/// True when the last UpdateContracts counted no ready contracts but at least one contract is
	/// still unfinished.
	/// </summary>
	public Boolean IsStartOfQueue
	{
		get
		{
			return this.numOfContractsInRow == 0 && this.GetActiveContract() != null;
		}
	}
	
	public Int32 NumOfContractsInRow{get {return this.numOfContractsInRow;}}
	
	/// <summary>
	/// Element 0 is the head, and Dequeue removes this entry.
	/// </summary>
	public PlayerContract PeekContact
	{
		get {return this.contracts.Get(0);}
	}
	
	[HideInInspector]
	public readonly PlayerBuilding construction;
	
	protected Int32 capacity;
	protected Int32 numOfContractsInRow;
	protected readonly DynamicArray<PlayerContract> contracts;
	
	private PropertyWatch _isReadyWatch;
	
	public PlayerContractQueue(PlayerBuilding construction)
	{
		this.construction = construction;
		this.contracts = new DynamicArray<PlayerContract>();
		
		// The watch starts with no subject. UpdateContracts later points it at the first
		// unfinished contract's view, and clears it when there is none.
		this._isReadyWatch = TimeContractExtensions.IsReady(null, this.OnContractReady, false);
		
		// A fresh instance has capacity 0 here, so the starting slot count comes from the
		// building's free slots when a building is given.
		if (capacity == 0 && construction != null)
		{
			this.capacity = construction.GetNumFreeSlots();
		}
	}

	
	public	PlayerContract this[Int32 index] { get		{return contracts.Get(index);} }
	
	/// <summary>
	/// Only the head counts, so a ready contract behind an unfinished one does not make this true.
	/// </summary>
	public Boolean HasReadyContract()
	{
		var first = this.PeekContact;
		return first != null && first.view.Data.IsReady;
	}
	
	/// <summary>
	/// Scans from the head for the first contract whose view is not marked ready. Returns null when
	/// the queue is empty or every view is ready.
	/// </summary>
	public PlayerContract GetActiveContract()
	{
		for (Int32 i = 0; i < contracts.size; i++)
		{
			var contract = contracts.array[i];
			if (contract.view.IsReadyView) continue;
			return contract;
		}
		
		return null;
	}
	
	/// <summary>
	/// Needs a queue built with a building, because the building's ID is copied onto the contract;
	/// the index is the tail position the contract takes. A contract that is already ready goes
	/// through OnContractReady so the ready event fires. Otherwise UpdateContracts starts it after
	/// the contracts ahead of it.
	/// </summary>
	public void Enqueue(PlayerContract contract)
	{
		contract.ConstructionID = this.construction.ID;
		contract.index = this.contracts.size;
		this.contracts.Add(contract);
		EVENT_CONTRACT_ENQUEUE.Emit(contract);
		
		if (contract.view.DataState == ContractState.Ready)
		{
			OnContractReady(contract.view);
		}
		else
		{
			UpdateContracts();
		}
	}
	
	/// <summary>
	/// Returns null on an empty queue. Otherwise it takes the head, renumbers the rest from 0,
	/// deletes the contract from the owning commerce, and emits the collect event and then one
	/// collect-item event per reward in its outcome.
	/// </summary>
	public PlayerContract Dequeue()
	{
		if (contracts.size < 1) return null;
		
		var contract = contracts.Dequeue();
		for (Int32 i = 0; i < contracts.size; i++)
		{
			contracts.array[i].index = i;
		}
		
		this.OnContractDequeue(contract);
		
		OnPropertyChanged(PEEK_CONTRACT);
		
		EVENT_CONTRACT_COLLECT.Emit(contract);
		using(var rewards = DynamicArray<GameEntityTransfer>.Get())
		{
			contract.GetOutcome(rewards);
			for (var i = 0; i < rewards.size; i++)
			{
				EVENT_CONTRACT_COLLECT_ITEM.Emit(contract, rewards.array[i].item);
			}
		}
		
		// If the removed contract had forced expiration, the new head is also rescheduled from now
		// instead of keeping its running completion time.
		this.UpdateContracts(contract.view.Data.HasForceExpiration);
		
		return contract;
	}
	/// <summary>
	/// Each Dequeue removes one contract, so the loop ends once the queue is empty.
	/// </summary>
	public void DequeueAll()
	{
		while(contracts.size > 0)
		{
			Dequeue();
		}
	}
	
	/// <summary>
	/// Returns 0 on success and -11 when Capacity already reaches MaxCapacity. Returns -12 when no
	/// price exists for the next slot, and passes on any negative withdrawal code unchanged. In
	/// every failure case Capacity stays as it was.
	/// </summary>
	public Int32 UnlockNext()
	{
		var capacity = this.capacity;
		if (capacity >= this.MaxCapacity) return -11;
		
		using (var price = DynamicArray<GameEntityCount>.Get())
		{
			UnlockNextPrice(price);
			if (price.size < 1) return -12;
			
			var error = GameService.ActivePlayerService.Withdraw(price);
			if (error < 0) return error;
			
			this.capacity = capacity + 1;
			OnPropertyChanged(CAPACITY);
			
			// The event carries the new slot count (3 when capacity goes from 2 to 3) and the
			// price actually charged.
			var evt = new ContractSlotEvent(this, capacity + 1, price);
			ContractSlotEvent.BUY.Emit(evt);
			for (int i = 0, count = price.Count; i < count; i++)
			{
				ContractSlotEvent.BUY_PRICE_ITEM.Emit(evt, price[i]);
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Appends to buffer the price of the job queue entry at index Capacity, so Capacity 2 uses the
	/// third entry. If there is no entry at that index, nothing is appended. An active factory-slot
	/// discount rewrites the counts through ApplyBonus.
	/// </summary>
	public void UnlockNextPrice(IList<GameEntityCount> buffer)
	{
		var jobs = this.construction.Building.jobQueueInfo;
		if (jobs.size <= this.capacity) return;
		
		var price = jobs[this.capacity].price;
		var discount = this.Player.Discounts.GetActiveDiscount(DiscountType.FactorySlots);
		if (discount != null)
		{
			discount.ApplyBonus(price, buffer);
		}
		else
		{
			buffer.AddRange(price);
		}
	}

	/// <summary>
	/// Builds a new list on each call.
	/// </summary>
	public IList<GameEntityCount> GetUnlockCost()
	{
		var price = new DynamicArray<GameEntityCount>();
		this.UnlockNextPrice(price);
		return price;
	}
	
	/// <summary>
	/// Prepares a loaded queue by dropping nulls, sorting, and renumbering indexes to the new
	/// order. Then it runs ready handling for each ready contract and finally reschedules.
	/// </summary>
	public void Initialize()
	{
		this.contracts.RemoveNulls();
		this.contracts.Sort(SortComparer.Default);
		for (int i = 0; i < contracts.size; i++)
		{
			contracts.array[i].index = i;
		}
		
		for (int i = 0; i < contracts.size; i++)
		{
			if (this.contracts[i].DataState == ContractState.Ready)
			{
				OnContractReady(this.contracts[i].view);
			}
		}
		
		this.UpdateContracts();
	}
	
	/// <summary>
	/// Walks the queue from the head, with timeStart as the earliest moment the next contract may
	/// start. timeStart begins at now and becomes each unfinished contract's completion time. A
	/// contract not yet running is started to finish its duration after timeStart, with start and
	/// price events. For example, if the head runs until 130 and the next contract has duration 20,
	/// the next one gets 150.
	/// </summary>
	private void UpdateContracts(Boolean removedFirstForcibly = false)
	{
		this.numOfContractsInRow = 0;
		PlayerContract firstActive = null;
		TimeSpan timeStart = GameTime.UnixTime();
		
		for (int i = 0; i < contracts.size; i++)
		{
			var contract = contracts.array[i];
			if (contract == null)
			{
				contracts.Dequeue();
				continue;
			}
			if (contract.view.Data.IsReady == false)
			{
				if (contract.view.Data.IsRunning)
				{
					// firstActive is still null while the first unfinished contract is checked, so
					// that contract is moved only when removedFirstForcibly is set. Later running
					// contracts are always rechained.
					if (removedFirstForcibly || (firstActive != null && firstActive != contract))
					{
						contract.view.CompleteByTime(contract.view.duration + timeStart);
					}
				}
				else
				{
					contract.view.CompleteByTime(contract.view.duration + timeStart);
					EVENT_CONTRACT_START.Emit(contract);
					using(var price = DynamicArray<GameEntityCount>.Get())
					{
						contract.GetPrice(price);
						for (var j = 0; j < price.size; j++)
						{
							EVENT_CONTRACT_START_PRICE_ITEM.Emit(contract, price.array[j]);
						}
					}
				}
				timeStart = contract.view.Data.CompleteTime;
			}
			
			if (contract.view.Data.IsReady)
			{
				// Counts every ready contract in the queue, not only those at the head.
				numOfContractsInRow++;
			}
			else if (firstActive == null)
			{
				firstActive = contract;
				_isReadyWatch.SetSubject(contract.view, false);
			}
		}
		// With no unfinished contract left, the watch stops following any view.
		if (firstActive == null) _isReadyWatch.Subject = null;
		
		OnPropertyChanged(PEEK_CONTRACT);
	}
	
	/// <summary>
	/// Extern contracts are deleted from the executer's and the creator's commerce. If no creator
	/// object is set, they are deleted from the active player's commerce, but only when that
	/// player's ID matches the creator ID. All other contracts are deleted from their own player's
	/// commerce.
	/// </summary>
	private void OnContractDequeue(PlayerContract contract)
	{
		if (contract.IsExtern())
		{
			if (contract.Executer != null) contract.Executer.Commerce.DeleteContract(contract);
			if (contract.Creator != null)
			{
				contract.Creator.Commerce.DeleteContract(contract);
			}
			else
			{
				var player = GameService.Active.Player;
				if (player.HasSameID(contract.CreatorID))
				{
					player.Commerce.DeleteContract(contract);
				}
			}
		}
		else
		{
			contract.Player.Commerce.DeleteContract(contract);
		}
	}
	
	/// <summary>
	/// Finds the queued contract whose view is the given object, by reference, and returns null
	/// when none owns it.
	/// </summary>
	private PlayerContract GetPlayerContract(System.Object view)
	{
		for (int i = 0; i < this.contracts.size; i++)
		{
			var contract = this.contracts.array[i];
			if (contract == null) continue;
			if (contract.view != view) continue;
			return contract;
		}
		return null;
	}
	
	/// <summary>
	/// Handler given to the watch; the sender is the view that turned ready.
	/// </summary>
	private void OnContractReady(System.Object x, PropertyChangedEventArgs e)
	{
		this.OnContractReady(x as GameContract);
	}
	
	/// <summary>
	/// Reschedules first, so forced expiration of the finished contract makes the later contracts
	/// start from now. Then it emits ready with the matching queue entry.
	/// </summary>
	private void OnContractReady(GameContract contract)
	{
		this.UpdateContracts(contract!=null && contract.Data.HasForceExpiration);
		
		var playerContract = GetPlayerContract(contract);
		EVENT_CONTRACT_READY.Emit(playerContract);
	}
	
	/// <summary>
	/// Disposes and drops the ready watch after the base cleanup.
	/// </summary>
	protected override void Dispose(Boolean disposing)
	{
		base.Dispose(disposing);
		
		this._isReadyWatch.TryDispose();
		this._isReadyWatch = null;
	}
	
	
	#region Xml
	/// <summary>
	/// ToXml writes only the capacity attribute, and skips it when capacity is 0. A missing
	/// attribute loads as 0 again.
	/// </summary>
	public class XML : XConverter<PlayerContractQueue>
	{
		public static readonly XML Default = new XML();
		
		public XConverter<PlayerContract> contractXml;
		
		public XML(): this("ContractQueue"){}
		
		public XName xCapacity = "capacity";
		
		public XML(XName name) : base(name)
		{
			this.contractXml = new Xml.PlayerContractXml("Contract");
		}
		
		public override PlayerContractQueue ToObject(XElement xml)
		{
			// The construction is null here; contracts are not read from this element.
			var value = new PlayerContractQueue(null);
			if (xml == null) return value;
			
			value.capacity = (Int32?)xml.Attribute(this.xCapacity) ?? value.capacity;
			return value;
		}
		
		public override XElement ToXml(PlayerContractQueue value)
		{
			var xml = new XElement(this.XName);
			if (value == null) return xml;
			
			if (value.capacity > 0) xml.Add(new XAttribute(xCapacity, value.capacity));
			
			return xml;
		}
		
	}
	#endregion
	
	#region Sorting
	/// <summary>
	/// Sorts running contracts first (-result flips the bool order so true comes first), then
	/// earlier completion time, then lower stored index.
	/// </summary>
	private class SortComparer : IComparer<PlayerContract>
	{
		public static readonly SortComparer Default = new SortComparer();
		public Int32 Compare(PlayerContract x, PlayerContract y)
		{
			if (x == null) return y == null ? 0 : 1;
			if (y == null) return 1;
			
			Int32 result;
			var tx = x.view.Data;
			var ty = y.view.Data;
			
			result = tx.IsRunning.CompareTo(ty.IsRunning);
			if (result != 0) return -result;
			
			result = tx.CompleteTime.CompareTo(ty.CompleteTime);
			if (result != 0) return result;

			result = x.index.CompareTo(y.index);
			if (result != 0) return result;
			
			return 0;
		}
	}
	#endregion
}
}
