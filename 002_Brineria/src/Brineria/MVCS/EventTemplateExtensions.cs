/*
 * Emits and subscribes through EventTemplate keys, sending to Domain.App or to a given dispatcher
 * with DispatchPolicy.Hierarchy unless a policy is supplied. Emit returns without doing anything
 * when its target is null. A single value is wrapped with Box<T>.Get, while two-value templates
 * put their values under EventVariant.V1 and V2 in an IPackObject from PackFactory.Get. TieRef
 * builds an EventActionRef that is not yet subscribed, and Tie calls TieRef and then Subscribe.
 * TieType and BindEvent start EventBinding chains for the template key.
 */
using System;
using BRARIMEX;
using BRARIMEX.ServiceLocation.Syntax;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS
{
	public static class EventTemplateExtensions
	{
		// Zero arg
		public static void Emit(this EventTemplate template, IEventDispatcher dispatcher)
		{
			if (dispatcher == null) return;
			dispatcher.Dispatch(template.key, null, DispatchPolicy.Hierarchy);
		}

		public static void Emit(this EventTemplate template)
		{
			// Domain.App is read once into a local, so the null check and the Dispatch call use
			// the same instance.
			var domain = Domain.App;
			if (domain == null) return;
			domain.Dispatch(template.key, null, DispatchPolicy.Hierarchy);
		}

		// Single arg
		public static void Emit<T>(this EventTemplate<T> template)
		{
			var domain = Domain.App;
			if (domain == null) return;
			// This sends a null payload even though the template declares a T, so a receiver
			// calling Unbox gets false and a default value.
			domain.Dispatch(template.key, null, DispatchPolicy.Hierarchy);
		}

		public static void Emit<T>(this EventTemplate<T> template, T x)
		{
			var domain = Domain.App;
			if (domain == null) return;
            domain.Dispatch(template.key, Box<T>.Get(x), DispatchPolicy.Hierarchy);
		}

		public static void Emit<T>(this EventTemplate<T> template, IEventDispatcher dispatcher)
		{
			if (dispatcher == null) return;
			dispatcher.Dispatch(template.key, null, DispatchPolicy.Hierarchy);
		}

		public static void Emit<T>(this EventTemplate<T> template, T x, IEventDispatcher dispatcher)
		{
			if (dispatcher == null) return;
			dispatcher.Dispatch(template.key, Box<T>.Get(x), DispatchPolicy.Hierarchy);
		}

		/// <summary>
		/// A null policy falls back to DispatchPolicy.Hierarchy, matching the other overloads.
		/// </summary>
		public static void Emit<T>(this EventTemplate<T> template, T x, IEventDispatcher dispatcher, DispatchPolicy? policy)
		{
			if (dispatcher == null) return;
			dispatcher.Dispatch(template.key, Box<T>.Get(x), policy ?? DispatchPolicy.Hierarchy);
		}

		// Two arg
		public static void Emit<T1, T2>(this EventTemplate<T1, T2> template)
		{
			var domain = Domain.App;
			if (domain == null) return;
			domain.Dispatch(template.key, null, DispatchPolicy.Hierarchy);
		}

		/// <summary>
		/// Only V1 is set here, so the pack carries no V2 entry.
		/// </summary>
		public static void Emit<T1, T2>(this EventTemplate<T1, T2> template, T1 v1)
		{
			var domain = Domain.App;
			if (domain == null) return;
			// Dispatch runs inside the using block, so the pack is disposed as soon as Dispatch
			// returns. Receivers should read V1 during the call rather than keep the pack.
			using (BRARIMEX.Serialization.IPackObject dict = BRARIMEX.Runtime.Serialization.PackFactory.Get(1))
			{
				dict[EventVariant.V1] = BRARIMEX.Runtime.Serialization.PackValue.Generic<T1>(v1);
				domain.Dispatch(template.key, dict, DispatchPolicy.Hierarchy);
			}
		}

		public static void Emit<T1, T2>(this EventTemplate<T1, T2> template, T1 v1, T2 v2)
		{
			var domain = Domain.App;
			if (domain == null) return;
			// Both values are written before Dispatch, and each goes through PackValue.Generic
			// with its own type argument.
			using (BRARIMEX.Serialization.IPackObject dict = BRARIMEX.Runtime.Serialization.PackFactory.Get(2))
			{
				dict[EventVariant.V1] = BRARIMEX.Runtime.Serialization.PackValue.Generic<T1>(v1);
				dict[EventVariant.V2] = BRARIMEX.Runtime.Serialization.PackValue.Generic<T2>(v2);
				domain.Dispatch(template.key, dict, DispatchPolicy.Hierarchy);
			}
		}

		public static void Emit<T1, T2>(this EventTemplate<T1, T2> template, T1 v1, T2 v2, IEventDispatcher dispatcher)
		{
			if (dispatcher == null) return;
			using (BRARIMEX.Serialization.IPackObject dict = BRARIMEX.Runtime.Serialization.PackFactory.Get(2))
			{
				dict[EventVariant.V1] = BRARIMEX.Runtime.Serialization.PackValue.Generic<T1>(v1);
				dict[EventVariant.V2] = BRARIMEX.Runtime.Serialization.PackValue.Generic<T2>(v2);
				dispatcher.Dispatch(template.key, dict, DispatchPolicy.Hierarchy);
			}
		}

		/// <summary>
		/// Tie is TieRef followed by an immediate Subscribe; use TieRef instead to hold an
		/// unsubscribed ref and subscribe later.
		/// </summary>
		public static EventActionRef Tie(this IEventContainer dispatcher, EventTemplate template, Action action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();
			return eventHandler;
		}

		public static EventActionRef Tie(this IEventContainer dispatcher, EventTemplate template, Action<IEvent> action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();

			return eventHandler;
		}

		public static EventActionRef Tie<T>(this IEventContainer dispatcher, EventTemplate<T> template, Action<T> action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();
			return eventHandler;
		}

		public static EventActionRef Tie<T>(this IEventContainer dispatcher, EventTemplate<T> template, Action<T, IEvent> action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();
			return eventHandler;
		}

		public static EventActionRef Tie<T1, T2>(this IEventContainer dispatcher, EventTemplate<T1, T2> template, Action<T1> action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();
			return eventHandler;
		}

		public static EventActionRef Tie<T1, T2>(this IEventContainer dispatcher, EventTemplate<T1, T2> template, Action<T1, T2> action)
		{
			EventActionRef eventHandler = TieRef(dispatcher, template, action);
			eventHandler.Subscribe();
			return eventHandler;
		}

		/// <summary>
		/// Binds the template's full key to command type TType, AsSingleton by default. As with the
		/// TieType overloads in EventDispatcherExtensions, no Subscribe is called.
		/// </summary>
		public static EventActionRef TieType<TType>(this IContext dispatcher, EventTemplate template, bool singleton = true)
			where TType : IEventCommand
		{
			EventBinding binding = new EventBinding(dispatcher);
			binding.ByEvent(template.key).ToType(typeof(TType));
			if (singleton) binding.AsSingleton();

			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.receiver = new EventSubscriber(binding);
			eventActionRef.info.eventID = binding.ID;
			return eventActionRef;
		}

		/// <summary>
		/// A plain Action or Action&lt;IEvent&gt; goes to EventSubscriber unchanged, while the
		/// typed overloads below wrap the action with EventVariant.Get first.
		/// </summary>
		public static EventActionRef TieRef(this IEventContainer dispatcher, EventTemplate template, Action action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(action);
			return eventActionRef;
		}

		public static EventActionRef TieRef(this IEventContainer dispatcher, EventTemplate template, Action<IEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(action);
			return eventActionRef;
		}

		/// <summary>
		/// The ID is the template's key as is, so it equals the key that Emit on the same template
		/// dispatches.
		/// </summary>
		public static EventActionRef TieRef<T>(
			this IEventContainer dispatcher, EventTemplate<T> template, Action<T> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(EventVariant.Get<T>(action));
			return eventActionRef;
		}

		public static EventActionRef TieRef<T>(
			this IEventContainer dispatcher, EventTemplate<T> template, Action<T, IEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(EventVariant.Get<T>(action));
			return eventActionRef;
		}

		/// <summary>
		/// The action for a two-value template is adapted through EventVariant.Get&lt;T1, T2&gt;,
		/// the helper whose V1 and V2 keys the Emit overloads write.
		/// </summary>
		public static EventActionRef TieRef<T1, T2>(
			this IEventContainer dispatcher, EventTemplate<T1, T2> template, Action<T1> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(EventVariant.Get<T1, T2>(action));
			return eventActionRef;
		}

		public static EventActionRef TieRef<T1, T2>(
			this IEventContainer dispatcher, EventTemplate<T1, T2> template, Action<T1, T2> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = template.key;
			eventActionRef.receiver = new EventSubscriber(EventVariant.Get<T1, T2>(action));
			return eventActionRef;
		}

		// IBindingToSyntax

		public static IBindingToSyntax BindEvent(this IContext dispatcher, EventTemplate template)
		{
			// Returns the binding right after ByEvent, so the caller chooses the target and
			// nothing else is configured here.
			EventBinding binding = new EventBinding(dispatcher);
			return binding.ByEvent(template.key);
		}
	}
}
