/*
 * Buffers events instead of delivering them. Dispatch and Execute append entries to a queue, and
 * Flush replays them in order onto a dispatcher passed in by the caller. While a flush runs, Event
 * reports that dispatcher's current event; outside a flush it is null. Subscribing listeners
 * throws, Remove always returns false and both Clear overloads do nothing, so the queue itself
 * never has listeners.
 */
using System;
using System.Runtime.InteropServices;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.MVCS {

    public class EventDispatchQueue : IEventCommand, IEventContainer, IEventDispatcher {

        #region Sub-types

        /// <summary>
        /// One deferred Dispatch call: its ID, payload and policy, replayed unchanged by Flush.
        /// </summary>
        protected struct QueueEntry {
            public EventID         eventID;
            public object          eventData;
            public DispatchPolicy  policy;

            public QueueEntry(EventID eventID, object eventData, DispatchPolicy policy) {
                this.eventID   = eventID;
                this.eventData = eventData;
                this.policy = policy;
            }
        }
        #endregion
        #region Properties

        public IEvent Event { get { return dispatcher != null ? dispatcher.Event : null; } }

        #endregion
        #region Fields

        protected IEventDispatcher       dispatcher;
        /// <summary>
        /// Created lazily by the first Dispatch or Execute; null until then.
        /// </summary>
        protected DynamicArray<QueueEntry> queue;

        #endregion
        #region Methods

        public EventDispatchQueue() { }

        #endregion
        #region Methods: Exposed

        public void Flush(IEventDispatcher proxy) {
            // An empty or never-used queue returns at once, before the proxy and re-entry checks,
            // so even a nested or null-proxy Flush is silently ignored then.
            if (queue == null || queue.size < 1) return;
            if (proxy == null) throw new ArgumentNullException("proxy");
            // A non-null dispatcher marks a flush in progress; a Flush call on this queue from
            // inside a handler throws.
            if (dispatcher != null) throw new InvalidOperationException("Can't flush events while another flush in process!");
            // The entries are copied and the queue cleared before replay, so events queued by
            // handlers during the flush stay queued for the next Flush. For example, with A and B
            // queued, a handler of A that dispatches C here leaves C waiting after this flush
            // returns.
            using (var copy = DynamicArray<QueueEntry>.Get()) {
                copy.AddRange(queue);
                queue.Clear();
                try {
                    dispatcher = proxy;
                    for (var i = 0; i < copy.size; i++) {
                        var request = copy.array[i];
                        proxy.Dispatch(request.eventID, request.eventData, request.policy);
                    }
                } finally {
                    dispatcher = null;
                }
            }
        }

        #endregion
        #region IEventDispatcher

        public void Dispatch(EventID eventID, object eventData, [Optional, DefaultParameterValue(DispatchPolicy.Hierarchy)] DispatchPolicy policy) {
            if (queue == null) queue = new DynamicArray<QueueEntry>();
            queue.Add(new QueueEntry(eventID, eventData, policy));
        }
        #endregion
        #region IEventCommand

        /// <summary>
        /// Queues the incoming event's ID and data always with the Hierarchy policy, whatever
        /// policy delivered it here.
        /// </summary>
        public void Execute(IEvent e) {
            if (queue == null) queue = new DynamicArray<QueueEntry>();
            queue.Add(new QueueEntry(e.ID, e.Data, DispatchPolicy.Hierarchy));
        }
        #endregion
        #region IEventContainer

        /// <summary>
        /// Every Submit overload throws, whatever the callback shape.
        /// </summary>
        public void Submit(EventSubscribeInfo info, Action                       action) { throw new InvalidOperationException("Subscription of listeners to event queue is restricted!"); }
        public void Submit(EventSubscribeInfo info, Action<IEvent>               action) { throw new InvalidOperationException("Subscription of listeners to event queue is restricted!"); }
        public void Submit(EventSubscribeInfo info, ICommand                     action) { throw new InvalidOperationException("Subscription of listeners to event queue is restricted!"); }
        public void Submit(EventSubscribeInfo info, IEventCommand                action) { throw new InvalidOperationException("Subscription of listeners to event queue is restricted!"); }
        public bool Remove(EventID eventID, object callback) { return false; }
        public void Clear(EventID eventID) { }
        public void Clear() { }

        #endregion
    }
}
