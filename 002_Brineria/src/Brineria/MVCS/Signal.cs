/*
 * Signals that keep listeners in the slot array inherited from SlotList, each slot tagged with a
 * type code. Dispatch walks the slots in index order and picks how to invoke each one from its
 * code. An exception from one listener is written to standard error and the loop goes on to the
 * next. The + and - operators let a null signal field take `+=` and `-=`: + creates the signal,
 * and - on null gives null back.
 */
using System;

namespace Brineria.MVCS {
    /// <summary>
    /// Simple signal
    /// </summary>
    public class Signal : SlotList, ISignal {
        /// <summary>
        /// Type code stored with each slot; Dispatch uses it to decide which delegate type to cast
        /// the slot to.
        /// </summary>
        protected const int ACTION_TYPE  = 1;

        #region Interface 

        /// <summary>
        /// SlotList.AddListener ignores null and already-present listeners; its bool result is
        /// dropped here.
        /// </summary>
        public void AddListener(Action listener) {
            AddListener(listener, ACTION_TYPE, DEFAULT_OPTIONS);
        }

        [Obsolete("Use .AddListener instead")]
        public void Add(Action listener) { AddListener(listener); }

        public void Dispatch() {
            for ( int i = 0; i < slots.size; i++ ) {
                try {
                    int type = slots.array[i].type;
                    switch (type) {
                        // Slots with any other type code reach the default branch and are skipped.
                        case ACTION_TYPE:
                            (slots.array[i].instance as Action).Invoke();
                            break;
                        default:
                            break;
                    }
                } catch ( Exception ex ) {
                    // Errors go to Console.Error rather than being rethrown, so later listeners
                    // still run.
                    Console.Error.WriteLine(ex);
                }
            }
        }
        
        #endregion

        #region static 

        /// <summary>
        /// The result must be assigned back: on a null signal a new Signal is created and returned.
        /// </summary>
        public static Signal operator +(Signal signal, Action listener) {
            if ( signal == null ) signal = new Signal();
            signal.AddListener(listener);
            return signal;
        }

        /// <summary>
        /// On a null signal nothing is created, and null is returned.
        /// </summary>
        public static Signal operator -(Signal signal, Action listener) {
            if ( signal == null ) return null;
            signal.RemoveListener(listener);
            return signal;
        }

        #endregion
    }
    
    /// <summary>
    /// Generic signal
    /// </summary>
    public class Signal<T> : SlotList, ISignal<T> {
        /// <summary>
        /// Codes 1 and 2 let parameterless and typed listeners share one slot list.
        /// </summary>
        protected const int ACTION_TYPE  = 1;
        protected const int GENERIC_ACTION_TYPE = 2;

        #region Interface

        public void AddListener(Action listener) {
            AddListener(listener, ACTION_TYPE, DEFAULT_OPTIONS);
        }

        public void AddListener(Action<T> listener) {
            AddListener(listener, GENERIC_ACTION_TYPE, DEFAULT_OPTIONS);
        }

        [Obsolete("Use .AddListener instead")]
        public void Add(Action<T> listener) { AddListener(listener); }

        /// <summary>
        /// An Action listener is called without the argument; an Action&lt;T&gt; listener receives
        /// `param`.
        /// </summary>
        public void Dispatch(T param) {
            for ( int i = 0; i < slots.size; i++ ) {
                try {
                    switch (slots.array[i].type) {
                        case ACTION_TYPE:
                            (slots.array[i].instance as Action).Invoke();
                            break;
                        case GENERIC_ACTION_TYPE:
                            (slots.array[i].instance as Action<T>).Invoke(param);
                            break;
                        default:
                            break;
                    }
                } catch ( Exception ex ) {
                    Console.Error.WriteLine(ex);
                }
            }
        }
        

        #endregion

        #region static 

        public static Signal<T> operator +(Signal<T> signal, Action listener) {
            if ( signal == null ) signal = new Signal<T>();
            signal.AddListener(listener);
            return signal;
        }

        public static Signal<T> operator -(Signal<T> signal, Action listener) {
            if ( signal == null ) return null;
            signal.RemoveListener(listener);
            return signal;
        }

        /// <summary>
        /// These operator overloads accept Action&lt;T&gt; listeners; the ones above accept
        /// parameterless Action listeners. Both can be added to the same signal.
        /// </summary>
        public static Signal<T> operator +(Signal<T> signal, Action<T> listener) {
            if ( signal == null ) signal = new Signal<T>();
            signal.AddListener(listener);
            return signal;
        }

        public static Signal<T> operator -(Signal<T> signal, Action<T> listener) {
            if ( signal == null ) return null;
            signal.RemoveListener(listener);
            return signal;
        }

        #endregion
    }

    /// <summary>
    /// Signal utility.
    /// </summary>
    public static class SignalUtils {

        /// <summary>
        /// Null-tolerant extension: emitting on a null signal does nothing.
        /// </summary>
        public static void Emit(this ISignal signal) {
            if ( signal != null ) signal.Dispatch();
        }
        
        public static void Emit<T>(this ISignal<T> signal, T param) {
            if ( signal != null ) signal.Dispatch(param);
        }
        
    }
}
