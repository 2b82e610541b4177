/*
 * Pairs a callback object with a tag for its shape: Action, Action<IEvent>, ICommand or
 * IEventCommand. Execute can then switch on the tag and call it without testing the type again.
 * The object constructor picks the tag from the runtime type; the typed constructors set it
 * directly when the static type is known.
 */
using System;
using UnityEngine;

namespace Brineria.MVCS {

    public struct EventSubscriber {
        public readonly object instance;
        public readonly EventSubscriberType type;

        public EventSubscriber(object instance) {
            this.instance = instance;
            // The tests run in order, so an object that is both an ICommand and an IEventCommand
            // is tagged Command. Null becomes Empty, and any other shape becomes Unknown.
            if      (instance == null                ) type = EventSubscriberType.Empty;
            else if (instance is Action              ) type = EventSubscriberType.Action;
            else if (instance is Action<IEvent>      ) type = EventSubscriberType.EventAction;
            else if (instance is ICommand            ) type = EventSubscriberType.Command;
            else if (instance is IEventCommand       ) type = EventSubscriberType.EventCommand;
            else                                       type = EventSubscriberType.Unknown;
        }


        public EventSubscriber(Action             action) { instance = action; type = EventSubscriberType.Action;       }
        public EventSubscriber(Action<IEvent>     action) { instance = action; type = EventSubscriberType.EventAction; }
        public EventSubscriber(ICommand           action) { instance = action; type = EventSubscriberType.Command;      }
        public EventSubscriber(IEventCommand      action) { instance = action; type = EventSubscriberType.EventCommand; }

        /// <summary>
        /// Returns true when the callback ran. It returns false for Empty, or when a command's
        /// CanExecute refuses, and throws for Unknown.
        /// </summary>
        public bool Execute(IEvent e) {
            switch (type) {
                case EventSubscriberType.Empty:        return false;
                case EventSubscriberType.Action:       (instance as Action         ).Invoke(); return true;
                case EventSubscriberType.EventAction:  (instance as Action<IEvent> ).Invoke(e); return true;
                case EventSubscriberType.Command: {
                    var command = instance as ICommand;
                    if (!command.CanExecute()) return false;
                    command.Execute();
                    return true; }
                case EventSubscriberType.EventCommand: (instance as IEventCommand).Execute(e); return true;
                default:
                    throw new ArgumentOutOfRangeException("Unknown type of action: " + instance);
            }
        }
    }
}
