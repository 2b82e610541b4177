/*
 * Keeps a global registry of automation units, ordered by ascending priority, and provides a base
 * unit type. SubmitUnit inserts each entry at its binary-search position, so the list stays sorted
 * without re-sorting. RemoveUnit drops every entry for an instance, and GetUnits walks the list in
 * order, so a lower priority value is offered first. AutomationUnit acts as its own behavior and
 * reports availability through a flag, and its Anonymous subclass builds a unit from delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Brineria.Automation
{
	using BRARIMEX.Collections;


	public static class AutomationSystem
	{
		//---------------------------------------------------------------

		private struct UnitEntry : IComparable<UnitEntry>
		{
			public readonly int priority;

			public readonly IAutomationUnit instance;

			//---------------------------------------------------------------

			public UnitEntry(IAutomationUnit instance, int priority)
			{
				this.priority = priority;
				this.instance = instance;
			}

			//---------------------------------------------------------------

			public int CompareTo(UnitEntry other)
			{
				// Only priority is compared, so two entries with the same priority compare equal
				// whatever their instance.
				return priority.CompareTo(other.priority);
			}
		}

		//---------------------------------------------------------------

		private static readonly List<UnitEntry> registry = new List<UnitEntry>();

		//---------------------------------------------------------------

		public static void UpdatePriority(IAutomationUnit instance, Enum priority)
		{
			// Removing first keeps a re-prioritized instance from appearing twice in the registry.
			RemoveUnit(instance);
			SubmitUnit(instance, priority);
		}

		//---------------------------------------------------------------

		public static void UpdatePriority(IAutomationUnit instance, int priority)
		{
			RemoveUnit(instance);
			SubmitUnit(instance, priority);
		}

		//---------------------------------------------------------------

		public static void SubmitUnit(IAutomationUnit instance, Enum priority)
		{
			// Unboxing to int only succeeds for enums whose underlying type is int; any other
			// underlying type throws InvalidCastException.
			SubmitUnit(instance, (int)(object) priority);
		}

		//---------------------------------------------------------------

		public static void SubmitUnit(IAutomationUnit instance, int priority = 0)
		{
			var entry = new UnitEntry(instance, priority);
			BRARIMEX.Extensions.ListExtensions.EnsureCapacity(registry, registry.Count+1);
			
			// A negative result is the complement of the insertion point: with priorities [0, 5],
			// a new priority 3 gives ~1, so the entry goes to index 1. With an equal priority, the
			// entry is placed at whichever equal entry the search finds.
			int index = ArrayTools.BinarySearch(registry, entry);
			if (index < 0)
				index = ~index;
			registry.Insert(index, entry);
		}

		//---------------------------------------------------------------

		public static void RemoveUnit(IAutomationUnit instance)
		{
			// Compares by reference and removes every matching entry, so an instance submitted
			// twice is fully removed.
			registry.RemoveAll(x => x.instance == instance);
		}

		//---------------------------------------------------------------

		public static IEnumerable<IAutomationUnit> GetUnits()
		{
			// Reads the live list by index at each step, so changes made while iterating are seen
			// instead of throwing.
			for (int i = 0; i < registry.Count; i++)
			{
				yield return registry[i].instance;
			}
		}
	}

	//---------------------------------------------------------------

	public abstract class AutomationUnit : IAutomationUnit, IAutomationBehavior
	{
		protected bool     isAvailable;
		protected object   context;

		//---------------------------------------------------------------

		protected AutomationUnit()
		{
			isAvailable = true;
		}

		//---------------------------------------------------------------

		public abstract IUnitAction Resolve(IAutomationActor actor);

		//---------------------------------------------------------------

		public virtual bool IsAvailable
		{
			get { return isAvailable; }
		}

		//---------------------------------------------------------------

		public IAutomationBehavior Behavior
		{
			get { return this; }
		}

		//---------------------------------------------------------------

		public string StackTrace
		{
			get { return null; }
		}

		//---------------------------------------------------------------

		public object Context
		{
			get { return context; }
			set { context = value; }
		}

		//---------------------------------------------------------------

		public override string ToString()
		{
			string stackTrace = StackTrace;
			return stackTrace != null
					   ? string.Format("{0}:\nContext:{1}\nStackTrace:{2}", GetType(), context, stackTrace)
					   : string.Format("{0}: {1}", base.ToString(), context);
		}

		//---------------------------------------------------------------

		public class Anonymous : AutomationUnit
		{
			protected Func<bool> availability;
			protected Func<IAutomationActor, IUnitAction> resolve;

			

			public Anonymous(Func<IAutomationActor, IUnitAction> resolve, Func<bool> availability)
			{
				this.resolve = resolve;
				this.availability = availability;
				// Without a resolve delegate the unit is permanently unavailable.
				isAvailable = resolve != null;
			}

			

			public override bool IsAvailable
			{
				// A null availability delegate counts as always available.
				get { return base.IsAvailable && (availability == null || availability()); }
			}

			

			public override IUnitAction Resolve(IAutomationActor actor)
			{
				return resolve != null ? resolve(actor) : null;
			}
		}
	}
}
