using BRARIMEX;
using BRARIMEX.Collections;
namespace Brineria.MVCS
{
    /// <summary>
    /// The container for any signals from emitter to receivers.
    /// </summary>
    public class SignalContainer : ISignalContainer
    {
        // For the custom types.
        protected const int UNKNOWN_TYPE = -1;
        // Reserved types.
        protected const int ACTION_TYPE = 1;
        // For custom project.
        protected const int MIN_CUSTOM_TYPE = 32;

        protected struct Entry
        {
            public readonly object instance;
            public readonly int type;
            public readonly int times;

            public Entry(object instance, int type, int times)
            {
                this.type = type;
                this.times = times;
                this.instance = instance;
            }
        }

        protected DynamicArray<Entry> callbacks;

        public SignalContainer()
        { }

        /// <summary>
        /// Times -1 is what the option-less Add stores for every callback.
        /// </summary>
        protected static readonly SignalOptions DefaultOptions = new SignalOptions()
        {
            times = -1,
        };

        /// <summary>
        /// It adds an action signal to this container with the default options. (<see cref="SignalOptions.times"/> is all.)
        /// It will have the same behavior with <see cref="Add(System.Action, SignalOptions)"/>.
        /// </summary>
        public bool Add(System.Action action)
        {
            return Submit(action, ACTION_TYPE, DefaultOptions);
        }

        /// <summary>
        /// It adds an action signal to this container with the specified <paramref name="options"/>.
        /// It will have the same behavior with <see cref="Add(System.Action)"/>.
        /// </summary>
        public bool Add(System.Action action, SignalOptions options)
        {
            return Submit(action, ACTION_TYPE, options);
        }

        /// <summary>
        /// If unknown type, it will return false.
        /// </summary>
        protected bool Submit(object action)
        {
            // UNKNOWN_TYPE and 0 are both rejected, so custom types must be positive.
            if (action == null) { return false; }
            var type = GetActionType(action);
            if (type <= 0) { return false; }
            return Submit(action, type, DefaultOptions);
        }

        /// <summary>
        /// If unknown type, it will return false.
        /// </summary>
        protected bool Submit(object action, SignalOptions options)
        {
            if (action == null) { return false; }
            var type = GetActionType(action);
            if (type <= 0) { return false; }
            return Submit(action, type, options);
        }

        /// <summary>
        /// The list is created on first use. A callback already present, compared by Equals, is
        /// refused, and for delegates that means the same target and method.
        /// </summary>
        protected bool Submit(object action, int type, SignalOptions options)
        {
            if (callbacks == null)
            {
                callbacks = new DynamicArray<Entry>();
            }
            else if (IndexOf(action) >= 0) { return false; }
            // Reserves one slot before writing straight into the array and bumping size.
            callbacks.EnsureFitMore(1);
            callbacks.array[callbacks.size++] = new Entry(action, type, options.times);
            return true;
        }

        /// <summary>
        /// It removes the signal from this container.
        /// </summary>
        public bool Remove(object action)
        {
            // On a container that was never used, IndexOf returns -1, so this returns false before
            // touching callbacks.
            var i = IndexOf(action);
            if (i < 0) { return false; }
            callbacks.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// It removes all the signals.
        /// </summary>
        public void Clear()
        {
            if (callbacks != null)
            {
                callbacks.Clear();
            }
        }

        /// <summary>
        /// Try to get type from the specified <paramref name="action"/> for <see cref="Submit(object)"/> or <see cref="Submit(object, SignalOptions)"/>.
        /// </summary>
        protected int GetActionType(object action)
        {
            // Plain Actions are recognised here first, so GetCustomActionType never receives them.
            if (action is System.Action) { return ACTION_TYPE; }
            return GetCustomActionType(action);
        }

        /// <summary>
        /// It returns custom action type.
        /// If not found, it will return -1 (<see cref="UNKNOWN_TYPE"/>) to indicate unknown.
        /// </summary>
        protected virtual int GetCustomActionType(object action)
        {
            return UNKNOWN_TYPE;
        }

        protected int IndexOf(object callback)
        {
            if (callbacks != null)
            {
                for (int i = 0; i < callbacks.size; i++)
                {
                    if (callbacks.array[i].instance.Equals(callback))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
