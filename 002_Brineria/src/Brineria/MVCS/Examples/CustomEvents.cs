/*
 * Sample command and event types for the example context. Each class that has a static constructor
 * registers a creation delegate with Factory there. A static constructor runs on the first use of
 * its type, so the registration exists only after that. The commands write the event they receive
 * to the Unity log. The event types carry a random value from 0 to 10.
 */
using UnityEngine;
using Brineria.MVCS;
using BRARIMEX;

namespace Brineria.MVCS.Examples {

    public class SingletonCommand : IEventCommand {
        static SingletonCommand() { Factory.Initialize(typeof(SingletonCommand), () => new SingletonCommand()); }
        public SingletonCommand() { Debug.Log("YOLO! SingletonCommand"); }
        public void Execute(IEvent evt) { Debug.Log("Singleton Command: "+ evt); }
    }

    public class BasicCommand : IEventCommand {
        static BasicCommand() { Factory.Initialize(typeof(BasicCommand), () => new BasicCommand()); }
        public BasicCommand() {  }
        public void Execute(IEvent evt) { Debug.Log("Basic Command: " + evt); }
    }

    /// <summary>
    /// Typed command: Execute receives the event together with its payload as a ValueTypeEvent.
    /// </summary>
    public class ValueTypeCommand : EventCommand<ValueTypeEvent> {
        public float value;
        static ValueTypeCommand() { Factory.Initialize(typeof(ValueTypeCommand), () => new ValueTypeCommand()); }
        public ValueTypeCommand() {  }
        public override string ToString() { return GetType() + ": " + value; }
        public override void Execute(IEvent evt, ValueTypeEvent data) { Debug.Log("Generic Value Type Command: " + data); }
    }

    public class BasicEvent {
        public float value;

        public BasicEvent() {
            value = UnityEngine.Random.value * 10;
        }

        public override string ToString() {  return GetType() + ": " + value; }
    }

    /// <summary>
    /// Both the event payload and its own command, so emitting an instance gives a handler for its
    /// own type.
    /// </summary>
    public class SelfExecutableEvent : EventCommand<SelfExecutableEvent> {
        public float value;
        static SelfExecutableEvent() { Factory.Initialize(typeof(SelfExecutableEvent), () => new SelfExecutableEvent()); }
        public SelfExecutableEvent() { value = value = UnityEngine.Random.value * 10; }
        public override void Execute(IEvent evt, SelfExecutableEvent data) { Debug.Log("Self-executable event! Event: " + evt + " Data: " + data); }
    }


    public struct ValueTypeEvent {
        /// <summary>
        /// Create gives a random value; new ValueTypeEvent() or default leaves value at 0.
        /// </summary>
        public static ValueTypeEvent Create() { return new ValueTypeEvent() {value = UnityEngine.Random.value * 10}; }
        public float value;
        public override string ToString() { return value.ToString() ;}
    }
}
