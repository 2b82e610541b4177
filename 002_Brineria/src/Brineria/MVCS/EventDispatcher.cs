/*
 * Delivers an event at once: it wraps the ID, the payload and this dispatcher in an EventContext
 * from EventContext.Get, runs it through the inherited Execute with the given policy, and disposes
 * the context afterwards.
 */
using System.Runtime.InteropServices;

namespace Brineria.MVCS {

    public class EventDispatcher : EventExecuter, IEventCommand, IEventContainer, IEventDispatcher {

        public void Dispatch(EventID eventID, object eventData, [Optional, DefaultParameterValue(DispatchPolicy.Hierarchy)] DispatchPolicy policy) {
            using (var context = EventContext.Get(eventID, eventData, this)) {
                Execute(context, policy);
            }
        }

        #region IEventDispatcher interface

        IEvent IEventDispatcher.Event { get { return Event; } }

        #endregion
    }
}
