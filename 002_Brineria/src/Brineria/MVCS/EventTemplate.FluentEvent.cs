/*
 * Dispatches events that carry their own name, building the ID from the event's type together with
 * e.Name. The interface overloads use the runtime type and pass e itself as the payload. The
 * struct overloads use typeof(TEvent) and pass the value through Box<TEvent>.Get. Without a
 * dispatcher argument, Domain.App receives the event.
 */
using System;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS
{
	public static class FluentEventExtensions
	{
		public static void Emit(this IFluentEvent e)
		{
			if (e == null) throw new ArgumentNullException(nameof(e));

			EventID eventID = new EventID(e.GetType(), e.Name);
			Domain.App.Dispatch(eventID, e, DispatchPolicy.Hierarchy);
		}

		public static void Emit(this IFluentEvent e, IEventDispatcher dispatcher)
		{
			if (e == null) throw new ArgumentNullException(nameof(e));

			EventID eventID = new EventID(e.GetType(), e.Name);
			dispatcher.Dispatch(eventID, e, DispatchPolicy.Hierarchy);
		}
	}

	public static class FluentEvent
	{
		public static void Emit<TEvent>(TEvent e)
			where TEvent : struct, IFluentEvent
		{
			EventID eventID = new EventID(typeof(TEvent), e.Name);
			object state = Box<TEvent>.Get(e);
			Domain.App.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
		}

		public static void Emit<TEvent>(TEvent e, IEventDispatcher dispatcher)
			where TEvent : struct, IFluentEvent
		{
			EventID eventID = new EventID(typeof(TEvent), e.Name);
			object state = Box<TEvent>.Get(e);
			dispatcher.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
		}
	}
}
