/*
 * Wraps execution in notifications. Execute is sealed, so subclasses supply DoExecute, and
 * subscribers are called with event id 1 before it and id 2 after it. Subscriptions are kept in
 * registration order in a lazily created array, and a subscription with id 0 receives both calls.
 * Each handler is dispatched by its runtime delegate type. The nested Anonymous class stores
 * delegates as Command.Anonymous does and runs its execute delegate as DoExecute.
 */
using System;
using BRARIMEX.Collections;


namespace Brineria
{
    public abstract class ReactiveCommand : Command, IReactiveCommand
    {
        /// <summary>
        /// Pairs an event id with its handler, stored as object so one array can hold all three
        /// supported delegate shapes.
        /// </summary>
        protected struct Event
        {
            public int eventID;
            public object action;

            public Event(int eventID, object action)
            {
                this.eventID = eventID;
                this.action = action;
            }
        }


        protected DynamicArray<Event> events;



        #region ICommand

        public sealed override void Execute()
        {
            // If a subscriber throws during notification 1, DoExecute does not run; if DoExecute
            // throws, notification 2 is not sent.
            Notify(1);
            DoExecute();
            Notify(2);
        }

        #endregion

        #region IReactiveCommand

        public void Subscribe(int eventType, object action)
        {
            // Null handlers are dropped, and a handler added twice is called once for each
            // registration.
            if (action == null) return;
            if (events == null)
            {
                events = new DynamicArray<Event>();
            }

            events.Add(new Event(eventType, action));
        }

        public void Unsubscribe(int eventType, object action)
        {
        }

        protected void Notify(int eventID)
        {
            if (events == null || events.size < 0) return;

            for (int i = 0; i < events.size; i += 1)
            {
                var current = events.array[i];
                // For subscriptions with ids 0, 1 and 2, notification 1 calls the first two and
                // notification 2 calls the first and third.
                if (current.eventID == 0 || current.eventID == eventID)
                {
                    ExecuteAction(eventID, current.action);
                }
            }
        }

        void ExecuteAction(int eventID, object action)
        {
            // Action<int> receives the notified id, so a handler subscribed under 0 can tell the
            // before call from the after call; an unsupported delegate type throws.
            if (action is Action)
            {
                (action as Action).Invoke();
            }
            else if (action is Action<int>)
            {
                (action as Action<int>).Invoke(eventID);
            }
            else if (action is Action<IReactiveCommand>)
            {
                (action as Action<IReactiveCommand>).Invoke(this);
            }
            else
            {
                throw new Exception("unknown event action: " + action);
            }
        }

        #endregion

        protected abstract void DoExecute();


        public sealed class Anonymous : ReactiveCommand
        {
            #region Fields

            /// <summary>
            /// Holds an Action or an Action&lt;ICommand&gt;; the latter receives this command,
            /// which DoExecute runs between the two notifications.
            /// </summary>
            public Delegate execute;
            public Delegate canExecute;

            #endregion

            public Anonymous()
            {
            }

            public Anonymous(Delegate execute, Delegate canExecute)
            {
                this.execute = execute;
                this.canExecute = canExecute;
            }

            public void SetExecute(Action action)
            {
                execute = action;
            }
            public void SetExecute(Action<ICommand> action)
            {
                execute = action;
            }
            public void SetCanExecute(Func<bool> action)
            {
                canExecute = action;
            }
            public void SetCanExecute(Func<ICommand, bool> action)
            {
                canExecute = action;
            }

            public void Clear()
            {
                execute = null;
                canExecute = null;
            }


            protected override void DoExecute()
            {
                if (execute == null) return;
                if (execute is Action)
                {
                    (execute as Action).Invoke();
                }
                else if (execute is Action<ICommand>)
                {
                    (execute as Action<ICommand>).Invoke(this);
                }
                else
                {
                    throw new Exception("Unknown type of action: " + execute);
                }
            }

            public override bool CanExecute()
            {
                // CanExecute sends no notifications and treats a missing predicate as executable.
                if (canExecute == null) return true;
                if (canExecute is Func<bool>)
                {
                    return (canExecute as Func<bool>).Invoke();
                }
                else if (canExecute is Func<ICommand, bool>)
                {
                    return (canExecute as Func<ICommand, bool>)
                        .Invoke(this);
                }
                else
                {
                    throw new Exception("Unknown type of function: " + canExecute);
                }
            }
        }
    }
}
