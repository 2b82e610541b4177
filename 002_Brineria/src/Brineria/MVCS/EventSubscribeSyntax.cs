using System;
using UnityEngine;

namespace Brineria.MVCS {
    /// <summary>
    /// Intermediate object that allows you to subscribe to an event and manage subscriptions.
    /// Can be used to:<br/>
    /// - Subscribe to an event as anonymous action: <see cref="Action"/> or <see cref="Action{IEvent}"/>.<br/>
    /// - Subscribe to an event as command: <see cref="ICommand"/> or <see cref="IEventCommand"/>.<br/>
    /// - Unsubscribe from an event <see cref="EventActionRef"/>.<br/>
    /// </summary>
    public struct EventSubscribeSyntax {
        /// <summary>
        /// The struct is copied on every chained call; each builder method writes into the copy it
        /// returns, so the chain has to be kept by using the returned value.
        /// </summary>
        private EventActionRef _eventRef;

        public EventSubscribeSyntax(IEventContainer dispatcher) {
            _eventRef = new EventActionRef();
            _eventRef.dispatcher = dispatcher;
        }
        
        /// <summary>
        /// Subscribe to this event using identifier.<br/>
        /// Previously identifier is erased.<br/>
        /// </summary>
        /// <param name="identity">The identifier to be wrapped.</param>
        public EventSubscribeSyntax ByID(EventID identity) {
            // Replaces the whole identifier, dropping any type or name set earlier.
            _eventRef.info.eventID = identity;
            return this;
        }
        
        /// <summary>
        /// Subscribe to this event using name.<br/>
        /// </summary>
        /// <param name="eventName">The event name.</param>
        public EventSubscribeSyntax ByName(string eventName) {
            // Keeps the type already chosen and only swaps in the name.
            _eventRef.info.eventID = new EventID(_eventRef.info.eventID.type, eventName);
            return this;
        }
        
        /// <summary>
        /// Subscribe to this event using template.<br/>
        /// Previously possibly specified type over <see cref="OfType(System.Type)"/> is erased.
        /// </summary>
        /// <param name="template">The event template.</param>
        public EventSubscribeSyntax ByName(EventTemplate template) {
            // Takes the template key with its type cleared, so a type set earlier through OfType
            // is lost; call OfType afterwards to add one.
            _eventRef.info.eventID = template.key.WithType(null);
            return this;
        }
        
        /// <summary>
        /// Subscribe to this event type.<br/>
        /// Note that you can subscribe to as many actions as you need:
        /// by identifier over <see cref="ByID"/>, by name over <see cref="ByName(string)"/>
        /// or without any filters if you want to handle any types of an event (catch all).
        /// </summary>
        /// <param name="eventType">The event type you want to catch.</param>
        public EventSubscribeSyntax OfType(Type eventType) {
            // Keeps the name already chosen and only sets the type.
            _eventRef.info.eventID = new EventID(eventType, _eventRef.info.eventID.name);
            return this;
        }

        /// <summary>
        /// Lazy to action <see cref="ToAction(System.Action)"/>.
        /// </summary>
        public EventActionRef To(Action action) {
            // Every To/ToAction/ToCommand overload sets the receiver and subscribes at once,
            // returning the reference used to unsubscribe later.
            _eventRef.receiver = new EventSubscriber(action);
            _eventRef.Subscribe();
            return _eventRef;
        }
        
        /// <summary>
        /// Lazy to action <see cref="ToAction(System.Action{IEvent})"/>.
        /// </summary>
        public EventActionRef To(Action<IEvent> action) {
            _eventRef.receiver = new EventSubscriber(action);
            _eventRef.Subscribe();
            return _eventRef;
        }

        /// <summary>
        /// Lazy to command <see cref="ToCommand(ICommand)"/>.
        /// </summary>
        public EventActionRef To(ICommand command) {
            _eventRef.receiver = new EventSubscriber(command);
            _eventRef.Subscribe();
            return _eventRef;
        }

        /// <summary>
        /// Lazy to command <see cref="ToCommand(IEventCommand)"/>.
        /// </summary>
        public EventActionRef To(IEventCommand command) {
            _eventRef.receiver = new EventSubscriber(command);
            _eventRef.Subscribe();
            return _eventRef;
        }

        /// <summary>
        /// Subscribe to an event using an action.
        /// </summary>
        public EventActionRef ToAction(Action action) {
            _eventRef.receiver = new EventSubscriber(action);
            _eventRef.Subscribe();
            return _eventRef;
        }

        /// <summary>
        /// Subscribe to an event using an action.
        /// </summary>
        public EventActionRef ToAction(Action<IEvent> action) {
            _eventRef.receiver = new EventSubscriber(action);
            _eventRef.Subscribe();
            return _eventRef;
        }

        /// <summary>
        /// Subscribe to an event using a command.
        /// </summary>
        public EventActionRef ToCommand(ICommand command) {
            // Same as the matching To overload.
            _eventRef.receiver = new EventSubscriber(command);
            _eventRef.Subscribe();
            return _eventRef;
        }
        
        /// <summary>
        /// Subscribe to an event using a command.
        /// </summary>
        public EventActionRef ToCommand(IEventCommand command) {
            _eventRef.receiver = new EventSubscriber(command);
            _eventRef.Subscribe();
            return _eventRef;
        }
    }
}
