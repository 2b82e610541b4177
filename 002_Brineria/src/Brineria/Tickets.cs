/*
 * Counts how many tickets from one source are active and raises a HasActive property change
 * whenever that count moves between zero and nonzero. Tickets are tracked through weak references,
 * so an abandoned ticket can still be collected. Disposing a ticket, on either path, takes it out
 * of the count if it was active. Ticket keeps its active flag in a bit of objectState and reports
 * each change to its source's Activation, while Ticket.Lazy waits to create a ticket until it is
 * first activated.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;

using BRARIMEX;
using BRARIMEX.Reactive;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria
{
	/// <summary>
	/// An object that creates or holds tickets, and changes its value to true if there are active tickets.
	/// </summary>
	public class Tickets:ReactiveObject
	{
		public static readonly string HasActiveProperty = "HasActive";

		protected bool canPrint;
		/// <summary>
		/// Number of active tickets; Activation increments it and never lets it fall below zero.
		/// </summary>
		protected int activeCount;
		/// <summary>
		/// Slots may be null or hold dead references, and AddTicket reuses them before the list
		/// grows.
		/// </summary>
		protected List<BRARIMEXWeakReference> weakTickets;

		public int ActiveCount
		{
			get
			{
				return activeCount;
			}
		}

		public bool CanPrint
		{
			get
			{
				return canPrint;
			}
			set
			{
				canPrint = value;
			}
		}

		public bool HasActive()
		{
			return activeCount > 0;
		}

		public Ticket Create()
		{
			return Create(true, null);
		}

		public Ticket Create(object context)
		{
			return Create(true, context);
		}

		/// <summary>
		/// An inactive ticket is registered but leaves the count alone. An active one raises the
		/// count, so HasActive becomes true when this is the first active ticket.
		/// </summary>
		public Ticket Create(bool active, object context)
		{
			Ticket ticket = new Ticket(this, active);
			if(context != null)
			{
				ticket.Context = context;
			}

			AddTicket(ticket);

			if(active == false)
			{
				return ticket;
			}

			Activation(true);
			if(CanPrint == true)
			{
				PrintActivation(true, ticket);
			}

			return ticket;
		}

		public Ticket.Lazy GetLazy()
		{
			return new Ticket.Lazy(this);
		}

		/// <summary>
		/// Setting each live ticket inactive goes through its setter, which decrements the count
		/// one by one and raises the change if the count reaches zero. The count is then forced to
		/// zero whatever those steps left.
		/// </summary>
		public void Deactivate()
		{
			if(weakTickets == null)
			{
				return;
			}

			for(int index = weakTickets.Count - 1; index >= 0; index--)
			{
				BRARIMEXWeakReference weakTicket = weakTickets[index];
				if(weakTicket == null || weakTicket.IsAlive == false)
				{
					continue;
				}

				ITicket ticket = weakTicket.GetObject() as ITicket;
				if(ticket != null)
				{
					ticket.IsActive = false;
				}
			}

			activeCount = 0;
		}

		public void NotifyHasActiveModification()
		{
			OnHasActiveChanged();
		}

		protected List<BRARIMEXWeakReference> LazyTickets
		{
			get
			{
				return weakTickets ?? (weakTickets = new List<BRARIMEXWeakReference>());
			}
		}

		/// <summary>
		/// Scans from the end and reuses the first null slot or dead reference it meets; only when
		/// none exists is a new weak reference appended. Reading LazyTickets creates the list, so
		/// weakTickets is non-null afterwards.
		/// </summary>
		protected void AddTicket(ITicket ticket)
		{
			if(ticket == null)
			{
				return;
			}

			// Check dead pointers
			for(int index = LazyTickets.Count - 1; index >= 0; index--)
			{
				BRARIMEXWeakReference weakTicket = weakTickets[index];
				if(weakTicket == null)
				{
					weakTickets[index] = new BRARIMEXWeakReference(ticket);
					return;
				}
				else if(weakTicket.IsAlive == false)
				{
					weakTicket.SetObject(ticket);
					return;
				}
			}

			weakTickets.Add(new BRARIMEXWeakReference(ticket));
		}

		/// <summary>
		/// Clears every weak reference that points at the ticket but keeps the slot, so AddTicket
		/// can reuse it.
		/// </summary>
		protected void RemoveTicket(ITicket ticket)
		{
			if(weakTickets == null || ticket == null)
			{
				return;
			}

			for(int index = weakTickets.Count - 1; index >= 0; index--)
			{
				BRARIMEXWeakReference weakTicket = weakTickets[index];
				if(weakTicket == null || weakTicket.IsAlive == false)
				{
					continue;
				}

				if(weakTicket.GetObject() == ticket)
				{
					weakTicket.SetObject(null); // Remove ticket reference.
				}
			}
		}

		protected virtual void OnHasActiveChanged()
		{
			OnPropertyChanged(HasActiveProperty);
		}

		/// <summary>
		/// The change event fires only when HasActive flips. Going from 0 to 1 or from 1 to 0
		/// raises it; going from 1 to 2 or from 2 to 1 does not; a decrement at 0 does nothing.
		/// </summary>
		private void Activation(bool activate)
		{
			bool oldValue = HasActive();

			if(activate == true)
			{
				activeCount++;
			}
			else if(activeCount > 0)
			{
				activeCount--;
			}

			if(oldValue != HasActive())
			{
				OnHasActiveChanged();
			}
		}

		static private void Print(string text)
		{
			Debug.Log(text);
		}

		/// <summary>
		/// The number logged is the source's activeCount at that moment, not an id; after Create
		/// activates a third ticket it reads #3.
		/// </summary>
		static private void PrintActivation(bool isActive, ITicket ticket)
		{
			Tickets tickets = ticket is Ticket ? ((Ticket)ticket).Source : null;

			var builder = StringBuilderPool.Lazy.Get();
			builder.Append(isActive == true ? "Activate" : "Deactivate");	// Activate/Deactivate
			builder.Append(" Ticket #");									// Activate/Deactivate Ticket #

			if(tickets != null)
			{
				builder.Append(tickets.activeCount);						// Activate/Deactivate ticket #999
			}
			else
			{
				builder.Append('?');										// Activate/Deactivate ticket #?
			}

			builder.Append(": ");											// Activate/Deactivate ticket #999: 
			builder.Append(ticket);											// Activate/Deactivate ticket #999: Context...

			Print(ObjectPoolCollections.LazyTextReturn(builder));
		}

		/// <summary>
		/// Reports a ticket disposed with disposing false. When the ticket's context is null or a
		/// UnityEngine.Object, it logs the source instead of the context.
		/// </summary>
		static private void PrintDeactivationGC(ITicket ticket)
		{
			Ticket from = ticket as Ticket;
			Tickets tickets = from != null ? from.Source : null;

			var builder = StringBuilderPool.Lazy.Get();
			builder.Append("GC: Ticket #");									// GC: Ticket #

			if(tickets != null)
			{
				builder.Append(tickets.activeCount);						// GC: Ticket #999
			}
			else
			{
				builder.Append('?');										// GC: Ticket #?
			}

			builder.Append(": ");											// GC: Ticket #999: 
			if(from == null)
			{
				builder.Append(ticket);										
			}
			else if(from.Context is UnityEngine.Object || from.Context == null)
			{
				if(from.Source != null)										// GC: Ticket #999: {Source: }
				{
					builder.Append("Source: ");
					builder.Append(from.Source);
				}
			}
			else
			{
				builder.Append("Context: ");								// GC: Ticket #999: {Context: }
				builder.Append(from.Context);
			}

			Print(ObjectPoolCollections.LazyTextReturn(builder));
		}

		public override string ToString()
		{
			return string.Format(
				"{0}: Active/Alive = {1}/{2}  Count/Capacity = {3}/{4}",
				base.ToString(),
				activeCount,
				weakTickets != null ? weakTickets.GetCount(x => x != null && x.IsAlive) : 0,
				weakTickets.TryGetCount(),
				weakTickets != null ? weakTickets.Capacity : 0);
		}

		/// <summary>
		/// A ticket is also an active status.
		/// </summary>
		public class Ticket:TinyNotifyDisposableObject, IDisposable, ITicket
		{
			// The bit positions of fields
			private const int IS_ACTIVE_KEY = 7;

			private object _context;
			private Tickets _source;

			/// <summary>
			/// The constructor sets the flag but neither registers the ticket nor changes the
			/// count; Tickets.Create does both.
			/// </summary>
			public Ticket(Tickets source, bool active)
			{
				_source = source;
				objectState[IS_ACTIVE_KEY] = active;
			}

			/// <summary>
			/// A disposed ticket reads as inactive and ignores sets. Setting the value it already
			/// has returns early, so one ticket never raises the count twice.
			/// </summary>
			public bool IsActive
			{
				get
				{
					return objectState[IS_ACTIVE_KEY] == true && IsDisposed == false;
				}
				set
				{
					if(IsDisposed == true)
					{
						return;
					}

					if(objectState[IS_ACTIVE_KEY] == value)
					{
						return;
					}

					Source.Activation(objectState[IS_ACTIVE_KEY] = value);
					if(_source != null && _source.CanPrint == true)
					{
						PrintActivation(value, this);
					}
				}
			}

			public Tickets Source
			{
				get
				{
					return _source;
				}
			}

			public object Context
			{
				get
				{
					return _context;
				}
				set
				{
					_context = value;
				}
			}

			/// <summary>
			/// On both paths the count drops by one only if the ticket was still active;
			/// Activation only keeps it from going below zero. RemoveTicket runs only on explicit
			/// disposal.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				if(_source == null)
				{
					return;
				}

				if(objectState[IS_ACTIVE_KEY] == true)
				{
					_source.Activation(false);
				}
				objectState[IS_ACTIVE_KEY] = false;

				if(disposing == true)
				{
					_source.RemoveTicket(this);
				}

				if(_source.CanPrint == true)
				{
					if(disposing == true)
					{
						PrintActivation(false, this);
					}
					else
					{
						PrintDeactivationGC(this);
					}
				}

				// Clearing the source makes any later Dispose return at the null check, so the
				// count is not decremented twice.
				_source = null;
				_context = null;
			}

			/// <summary>
			/// Context wins over source; after disposal both are null and neither is appended.
			/// </summary>
			public override string ToString()
			{
				var builder = StringBuilderPool.Lazy.Get();

				if(_context != null)
				{
					builder.Append("Context: ");
					builder.Append(_context);
				}
				else if(_source != null)
				{
					builder.Append("Source: ");
					builder.Append(_source);
				}
				return ObjectPoolCollections.LazyTextReturn(builder);
			}

			/// <summary>
			/// Being a struct, each copy keeps its own _ticket. Activating a copy therefore creates
			/// a separate ticket that the original never sees or disposes.
			/// </summary>
			public struct Lazy
			{
				private Ticket _ticket;
				private readonly Tickets _tickets;

				public Lazy(Tickets tickets)
				{
					_ticket = null;
					_tickets = tickets;
				}

				public Ticket Ticket
				{
					get
					{
						return _ticket;
					}
				}

				public bool IsEmpty
				{
					get
					{
						return _tickets == null;
					}
				}

				public bool IsActive
				{
					get
					{
						return _ticket != null && _ticket.IsActive;
					}
					set
					{
						if(value == true)
						{
							if(_ticket != null)
							{
								_ticket.IsActive = true;
							}
							else if(_tickets != null)
							{
								// Passing this boxes a copy of the struct, with _ticket still
								// null, as the ticket's context.
								_ticket = _tickets.Create(true, this);
							}
						}
						else if(_ticket != null)
						{
							_ticket.IsActive = false;
						}
					}
				}

				/// <summary>
				/// Disposing the ticket takes it out of the count if it was active. The field is
				/// then cleared, so a later set to true creates a new ticket.
				/// </summary>
				public void Dispose()
				{
					if(_ticket == null){ return; }

					_ticket.Dispose();
					_ticket = null;
				}
			}
		}
	}

	/// <summary>
	/// Null-safe wrappers: a null Tickets gives a null ticket, and TryCreateLazy gives a Lazy whose
	/// IsEmpty is true.
	/// </summary>
	public static class TicketsExtensions
	{
		public static Tickets.Ticket TryCreate(this Tickets instance)
		{
			return instance != null ? instance.Create(true, null) : null;
		}

		public static Tickets.Ticket TryCreate(this Tickets instance, object context)
		{
			return instance != null ? instance.Create(true, context) : null;
		}

		public static Tickets.Ticket TryCreate(this Tickets instance, bool active, object context)
		{
			return instance != null ? instance.Create(active, context) : null;
		}

		public static Tickets.Ticket.Lazy TryCreateLazy(this Tickets instance)
		{
			return new Tickets.Ticket.Lazy(instance);
		}

		public static PropertyWatch HasActiveWatch(this Tickets instance, PropertyChangedEventHandler action, bool autoRefresh = false)
		{
			return new PropertyWatch(Tickets.HasActiveProperty, instance, autoRefresh, action);
		}
	}
}
