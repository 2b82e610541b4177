/*
 * Adapts typed callbacks into IEventCommand so they can sit in an event list. Each instance holds
 * the callback and an invoker that unpacks the event data into the callback's arguments. Invokers
 * are built once per callback type and cached in the static Invocations table, so all commands of
 * one type share one invoker. Value-type payloads are read through Unbox, reference-type ones by
 * casting the event data. The two-argument forms read their values from the #T1 and #T2 entries of
 * a pack object.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.MVCS
{
	public sealed class EventVariant : IEventCommand
	{
		static public readonly PackKey V1 = (PackKey)"#T1";
		static public readonly PackKey V2 = (PackKey)"#T2";

		static public readonly PackKey[] VTokens = new[] { V1, V2 };
		static public readonly Dictionary<HashKey, Action<object, IEvent>> Invocations =
			new Dictionary<HashKey, Action<object, IEvent>>(HashKey.Equality.Default);

		private readonly object action;
		/// <summary>
		/// Not readonly because the Get methods fill it through TryGetValue's out parameter after
		/// construction.
		/// </summary>
		private Action<object, IEvent> invocation;

		private EventVariant(object action) { this.action = action; }
		public EventVariant(object action, Action<object, IEvent> invocation)
		{
			this.action = action;
			this.invocation = invocation;
		}

		static public IEventCommand Get<TEvent>(Action<TEvent> action)
		{
			var command = new EventVariant(action);
			var key = new HashKey(typeof(Action<TEvent>));
			if (Invocations.TryGetValue(key, out command.invocation))
				return command;

			// The reference-type cast throws InvalidCastException when the event data is of
			// another type.
			command.invocation = typeof(TEvent).IsValueType
				? new Action<object, IEvent>((o, e) => (o as Action<TEvent>).Invoke(e.Unbox<TEvent>()))
				: new Action<object, IEvent>((o, e) => (o as Action<TEvent>).Invoke((TEvent) e.Data));

			Invocations.Add(key, command.invocation);
			return command;
		}

		static public IEventCommand Get<T1, T2>(Action<T1> action)
		{
			// Both two-argument overloads share the invoker cached for Action<T1, T2>, which is
			// why that invoker checks the callback's runtime type.
			return new EventVariant(action, GetInvoker<T1, T2>());
		}

		static public IEventCommand Get<T1, T2>(Action<T1, T2> action)
		{
			return new EventVariant(action, GetInvoker<T1, T2>());
		}

		static public IEventCommand Get<TEvent>(Action<TEvent, IEvent> action)
		{
			var command = new EventVariant(action);
			var key = new HashKey(typeof(Action<TEvent, IEvent>));
			if (Invocations.TryGetValue(key, out command.invocation))
				return command;

			command.invocation = typeof(TEvent).IsValueType
				? new Action<object, IEvent>((o, e) => (o as Action<TEvent, IEvent>).Invoke(e.Unbox<TEvent>(), e))
				: new Action<object, IEvent>((o, e) => (o as Action<TEvent, IEvent>).Invoke((TEvent) e.Data, e));

			Invocations.Add(key, command.invocation);
			return command;
		}

		static public IEventCommand Get<TEvent>(IEventCommand<TEvent> service)
		{
			// A service that is already an IEventCommand is returned as is, with no wrapper.
			if (service is IEventCommand)
				return (IEventCommand)service;

			var command = new EventVariant(service);
			var key = new HashKey(typeof(IEventCommand<TEvent>));
			if (Invocations.TryGetValue(key, out command.invocation))
				return command;

			command.invocation = typeof(TEvent).IsValueType
				? new Action<object, IEvent>((o, e) => (o as IEventCommand<TEvent>).Execute(e, e.Unbox<TEvent>()))
				: new Action<object, IEvent>((o, e) => (o as IEventCommand<TEvent>).Execute(e, (TEvent) e.Data));

			Invocations.Add(key, command.invocation);
			return command;
		}


		static private Action<object, IEvent> GetInvoker<T1, T2>()
		{
			Action<object, IEvent> invocation;

			var key = new HashKey(typeof(Action<T1, T2>));
			if (Invocations.TryGetValue(key, out invocation))
				return invocation;

			invocation = (o, e) =>
			{
				PackValue pack;
				T1 arg1 = default(T1);
				T2 arg2 = default(T2);
				var evt = e.Data as IPackObject;
				// Data that is not a pack object, or that lacks a key, leaves that argument at its
				// default; e.g. a pack with only #T1 set calls the callback with arg2 at its
				// default.
				if (evt != null)
				{
					if (evt.TryGetValue(V1, out pack))
						pack.As(out arg1);
					if (evt.TryGetValue(V2, out pack))
						pack.As(out arg2);
				}

				if (o is Action<T1, T2>)
				{
					(o as Action<T1, T2>).Invoke(arg1, arg2);
				}
				else if (o is Action<T1>)
				{
					(o as Action<T1>).Invoke(arg1);
				}
				else
				{
					Console.Error.Write("Unknown type of callback: " + o);
				}
			};
			Invocations.Add(key, invocation);
			return invocation;
		}


		#region IEventCommand

		public void Execute(IEvent evt)
		{
			invocation(action, evt);
		}

		#endregion

		#region Overrides of Object

		/// <summary>
		/// An instance equals its wrapped callback as well as itself, and hashes as that callback,
		/// so the callback used to subscribe can be matched again. Both comparisons are by
		/// reference.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj == this || obj == action;
		}

		public override int GetHashCode()
		{
			return action.GetHashCode();
		}

		#endregion
	}
}
