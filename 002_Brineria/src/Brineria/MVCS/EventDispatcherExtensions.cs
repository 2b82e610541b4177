/*
 * Provides extension methods that turn a type, a name, a runtime object or a typed value into an
 * EventID and pass it, with an optional payload, to IEventDispatcher.Dispatch under
 * DispatchPolicy.Hierarchy. The emit methods return false only when the dispatcher is null, or for
 * EmitObject when the data is null. They return true once Dispatch has been called, whether or not
 * anything handled the event. Subscribe overloads start an EventSubscribeSyntax chain. Tie
 * overloads build an EventActionRef from dispatcher, ID and receiver and subscribe it at once,
 * while TieType overloads configure an EventBinding instead. TrackEvents attaches a shared
 * delegate that logs each event to the Unity console.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX.ServiceLocation.Activation.Providers;

namespace Brineria.MVCS
{
	public static class EventDispatcherExtensions
	{
		/// <summary>
		/// Kept in one static field so that TrackEvents and TrackEventsOff hand Remove the very
		/// same delegate reference. It writes "EVENT:: " followed by the event's ToString through
		/// UnityEngine.Debug.Log.
		/// </summary>
		private static readonly Action<IEvent> eventTrackAction = (evt) =>
		{
			TextArrayWriter sb = TextArrayWriter.Create();
			sb.Write("EVENT:: ");
			sb.Write(evt.ToString());

			UnityEngine.Debug.Log(sb.AsText(true));
		};

		/// <summary>Emit the event with data object.</summary>
		public static bool Emit(this IEventDispatcher instance, EventID eventID, object eventData)
		{
			// True here means only that Dispatch was invoked, not that any receiver ran. Every
			// Emit, EmitID, EmitName, EmitType and EmitObject overload starts with this same null
			// guard.
			if (instance == null) return false;

			instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>
		/// Builds the ID from typeof(TEvent) and eventName together and sends a null payload, so
		/// the event carries identity only. A name containing '/' marks the ID as a route (see
		/// EventID.IsRoute).
		/// </summary>
		public static bool Emit<TEvent>(this IEventDispatcher instance, string eventName)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(TEvent), eventName);
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool Emit<TEvent>(this IEventDispatcher instance)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(TEvent));
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>
		/// The struct constraint lets the value go through Box&lt;TEvent&gt;.Get before dispatch.
		/// The ID uses the static type TEvent, not anything read from the value.
		/// </summary>
		public static bool Emit<TEvent>(this IEventDispatcher instance, TEvent eventData)
			where TEvent : struct
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(TEvent));
			object state = Box<TEvent>.Get(eventData);

			instance.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
			return true;
		}



		/// <summary>
		/// Same as the overload above, with the name added to the ID. For example, Emit(pos,
		/// "moved") with a Vector3 pos builds an ID that prints as &lt;Vector3&gt;:moved.
		/// </summary>
		public static bool Emit<TEvent>(this IEventDispatcher instance, TEvent eventData, string eventName)
			where TEvent : struct
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(TEvent), eventName);
			object state = Box<TEvent>.Get(eventData);

			instance.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>Emit the event with null data object.</summary>
		public static bool EmitID(this IEventDispatcher instance, EventID eventID)
		{
			if (instance == null) return false;

			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>Emit the event with data object.</summary>
		public static bool EmitID(this IEventDispatcher instance, EventID eventID, object eventData)
		{
			if (instance == null) return false;

			instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>
		/// This is a name-only ID whose typeKey stays 0, so EventID.GetHashCode gives 0 for every
		/// name and telling such IDs apart rests on Equals.
		/// </summary>
		public static bool EmitName(this IEventDispatcher instance, string eventName)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(eventName);
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool EmitName(this IEventDispatcher instance, string eventName, object eventData)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(eventName);
			instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool EmitType(this IEventDispatcher instance, Type eventType)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(eventType);
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool EmitType(this IEventDispatcher instance, Type eventType, object eventData)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(eventType);
			instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
			return true;
		}



		public static bool EmitType<T>(this IEventDispatcher instance)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(T));
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool EmitType<T>(this IEventDispatcher instance, string eventName)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(T), eventName);
			instance.Dispatch(eventID, null, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>
		/// Unlike Emit&lt;TEvent&gt;(TEvent), there is no struct constraint, so reference-type data
		/// also goes through Box&lt;T&gt;.Get. The ID uses T as declared at the call site.
		/// </summary>
		public static bool EmitType<T>(this IEventDispatcher instance, T eventData)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(T));
			object state = Box<T>.Get(eventData);
			instance.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
			return true;
		}

		public static bool EmitType<T>(this IEventDispatcher instance, T eventData, string eventName)
		{
			if (instance == null) return false;

			EventID eventID = new EventID(typeof(T), eventName);
			object state = Box<T>.Get(eventData);
			instance.Dispatch(eventID, state, DispatchPolicy.Hierarchy);
			return true;
		}

		/// <summary>
		/// The ID comes from the runtime type, so a Dog passed through an object or Animal variable
		/// still yields &lt;Dog&gt;. Null data returns false because no type can be read from it.
		/// The data is dispatched as is, without Box.
		/// </summary>
		public static bool EmitObject(this IEventDispatcher instance, object eventData)
		{
			if (instance == null) return false;
			if (eventData == null) return false;

            Type type = eventData.GetType();
			EventID eventID = new EventID(type);
            instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
            return true;
		}

		public static bool EmitObject(this IEventDispatcher instance, object eventData, string eventName)
		{
			if (instance == null) return false;
			if (eventData == null) return false;

            Type type = eventData.GetType();
            EventID eventID = new EventID(type, eventName);
			instance.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
            return true;
		}


		/// <summary>
		/// Each Subscribe overload only creates an EventSubscribeSyntax over the container,
		/// optionally narrowed by name, ID or type. The caller finishes the chain, for example with
		/// To as TrackEvents does.
		/// </summary>
		public static EventSubscribeSyntax Subscribe(this IEventContainer dispatcher)
		{
			return new EventSubscribeSyntax(dispatcher);
		}

		public static EventSubscribeSyntax Subscribe(this IEventContainer dispatcher, string eventName)
		{
			return new EventSubscribeSyntax(dispatcher).ByName(eventName);
		}

		public static EventSubscribeSyntax Subscribe(this IEventContainer dispatcher, EventID identity)
		{
			return new EventSubscribeSyntax(dispatcher).ByID(identity);
		}

		public static EventSubscribeSyntax Subscribe(this IEventContainer dispatcher, EventTemplate template)
		{
			return new EventSubscribeSyntax(dispatcher).ByID(template.key);
		}

		public static EventSubscribeSyntax Subscribe<TEvent>(this IEventContainer dispatcher)
		{
			return new EventSubscribeSyntax(dispatcher).OfType(typeof(TEvent));
		}

		/// <summary>
		/// Unlike Subscribe&lt;TEvent&gt;(), this narrows by a combined type-and-name EventID
		/// through ByID rather than by OfType.
		/// </summary>
		public static EventSubscribeSyntax Subscribe<TEvent>(this IEventContainer dispatcher, string eventName)
		{
			EventID identity = new EventID(typeof(TEvent), eventName);
			return new EventSubscribeSyntax(dispatcher).ByID(identity);
		}
		
		
		
		
		
		/// <summary>
		/// EventActionRef starts as default and has its fields set in place, so it is a value type.
		/// Subscribe runs on this local before it is returned, and the caller receives a copy that
		/// carries the dispatcher, ID and receiver.
		/// </summary>
		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			Action<TEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = new EventID(typeof(TEvent));

			// EventVariant.Get adapts the typed Action<TEvent> into the untyped IEventCommand that
			// EventSubscriber is given.
			IEventCommand variant = EventVariant.Get<TEvent>(action);
			eventActionRef.receiver = new EventSubscriber(variant);

			eventActionRef.Subscribe();
			return eventActionRef;
		}

		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			Action<TEvent, IEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = new EventID(typeof(TEvent));

			IEventCommand variant = EventVariant.Get<TEvent>(action);
			eventActionRef.receiver = new EventSubscriber(variant);

			eventActionRef.Subscribe();
			return eventActionRef;
		}

		/// <summary>
		/// Here the command goes to EventSubscriber directly, and the cast to object selects that
		/// constructor overload. The named overload further down wraps the command with
		/// EventVariant.Get first.
		/// </summary>
		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			IEventCommand<TEvent> command)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			
			eventActionRef.receiver = new EventSubscriber((object)command);

			eventActionRef.info.eventID = new EventID(typeof(TEvent));

			eventActionRef.Subscribe();
			return eventActionRef;
		}

        public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
            string eventName, Action<TEvent> action)
        {
            EventActionRef eventActionRef = default;
            eventActionRef.dispatcher = dispatcher;
            eventActionRef.info.eventID = new EventID(typeof(TEvent), eventName);

            IEventCommand variant = EventVariant.Get<TEvent>(action);
            eventActionRef.receiver = new EventSubscriber(variant);

            eventActionRef.Subscribe();
            return eventActionRef;
        }

		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			string eventName, Action<TEvent, IEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = new EventID(typeof(TEvent),eventName);

			IEventCommand variant = EventVariant.Get<TEvent>(action);
			eventActionRef.receiver = new EventSubscriber(variant);

			eventActionRef.Subscribe();
			return eventActionRef;
		}

		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			string eventName, IEventCommand<TEvent> command)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;

			IEventCommand variant = EventVariant.Get<TEvent>(command);
			eventActionRef.receiver = new EventSubscriber(variant);

			eventActionRef.info.eventID = new EventID(typeof(TEvent), eventName);

			eventActionRef.Subscribe();
			return eventActionRef;
		}

		/// <summary>
		/// Builds an EventBinding from TEvent to command type TType, marked AsSingleton unless
		/// singleton is false. Unlike Tie, this makes no Subscribe call. The returned ref carries
		/// binding.ID, read after OfType and ToType so that it reflects that configuration.
		/// </summary>
		public static EventActionRef TieType<TEvent, TType>(this IContext dispatcher, bool singleton = true)
			where TType : IEventCommand
		{
			EventBinding binding = new EventBinding(dispatcher);
			binding.OfType(typeof(TEvent)).ToType(typeof(TType));
			if (singleton) binding.AsSingleton();

			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.receiver = new EventSubscriber(binding);
			eventActionRef.info.eventID = binding.ID;
			return eventActionRef;
		}

		public static EventActionRef TieType<TEvent, TType>(this IContext dispatcher, EventTemplate template, bool singleton = true)
			where TType : IEventCommand
		{
			EventBinding binding = new EventBinding(dispatcher);
			// Only the name is taken from template.key; the type inside the key is replaced by
			// TEvent.
			binding.ByName(template.key.name).OfType(typeof(TEvent)).ToType(typeof(TType));
			if (singleton) binding.AsSingleton();

			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.receiver = new EventSubscriber(binding);
			eventActionRef.info.eventID = binding.ID;
			return eventActionRef;
		}

		public static EventActionRef TieType<TEvent, TType>(this IContext dispatcher, string eventName, bool singleton = true)
			where TType : IEventCommand
		{
			EventBinding binding = new EventBinding(dispatcher);
			binding.ByName(eventName).OfType(typeof(TEvent)).ToType(typeof(TType));
			if (singleton) binding.AsSingleton();

			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.receiver = new EventSubscriber(binding);
			eventActionRef.info.eventID = binding.ID;
			return eventActionRef;
		}

		/// <summary>
		/// A null container is ignored. Remove runs before the subscription, so a repeated
		/// TrackEvents call first asks the container to drop the earlier registration of the same
		/// delegate.
		/// </summary>
		public static void TrackEvents(this IEventContainer dispatcher)
		{
			if (dispatcher == null) return;

			// default(EventID) has no type and no name (IsEmpty is true), which matches the
			// unnarrowed Subscribe().To below.
			dispatcher.Remove(default(EventID), eventTrackAction);
			dispatcher.Subscribe().To(eventTrackAction);
		}

		public static void TrackEventsOff(this IEventContainer dispatcher)
		{
			if (dispatcher == null) return;

			dispatcher.Remove(default(EventID), eventTrackAction);
		}
		
		/// <summary>
		/// Unlike the Emit helpers, this has no null guard, and the provider is built from
		/// typeof(T) alone.
		/// </summary>
		public static void Injection<T>(this IContext context)
		{
            context.Injection(new EmptyProvider(typeof(T)));
		}

        /// <summary>
        /// Only identity.name is kept and its type is replaced by TEvent. For example, an identity
        /// &lt;A&gt;:x with TEvent B subscribes to &lt;B&gt;:x.
        /// </summary>
        [Obsolete("specify event name or use EventTemplate")]
		public static EventActionRef Tie<TEvent>(this IEventContainer dispatcher,
			EventID identity, Action<TEvent> action)
		{
			EventActionRef eventActionRef = default;
			eventActionRef.dispatcher = dispatcher;
			eventActionRef.info.eventID = new EventID(typeof(TEvent), identity.name);

			IEventCommand variant = EventVariant.Get<TEvent>(action);
			eventActionRef.receiver = new EventSubscriber(variant);

			eventActionRef.Subscribe();
			return eventActionRef;
		}
    }
}
