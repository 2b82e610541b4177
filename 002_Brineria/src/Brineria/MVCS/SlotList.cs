/*
 * Stores listener objects in an array with a separate size counter, with each entry holding a type
 * code and a times count. Adding rejects null and any listener already present by Equals. Removing
 * finds the first equal entry and removes it at that index. Subclasses decide what the type codes
 * mean and how to dispatch.
 */
using System;
using BRARIMEX;

namespace Brineria.MVCS {

    /// <summary>
    /// Container for delegates and related options
    /// </summary>
    public class SlotList : IDisposable, ISlotList {
        /// <summary>
        /// Only the first `slots.size` entries of `slots.array` are live.
        /// </summary>
        protected ArraySize<Entry> slots;

        #region protected 

        /// <summary>
        /// A times value of -1 is stored into every entry added with these options; this class does
        /// not read times.
        /// </summary>
        protected static readonly SignalOptions DEFAULT_OPTIONS = new SignalOptions {times = -1};

        protected bool AddListener(object instance, int type, SignalOptions options) {
            if ( instance == null ) return false;
            // The duplicate check uses Equals, and delegates are equal when their target and
            // method match, so adding the same handler twice returns false.
            if ( IndexOf(instance) >= 0 ) return false;
            var slot = new Entry(instance, type, options.times);
            Arrays.Add(ref slots.array, ref slots.size, slot);
            return true;
        }

        public bool RemoveListener(object listener) {
            int index = IndexOf(listener);
            if ( index < 0 ) return false;
            Arrays.RemoveAt(slots.array, ref slots.size, index);
            return true;
        }

        public int ListenersCount {
            get { return slots.size; }
        }

        /// <summary>
        /// Returns how many listeners there were before clearing.
        /// </summary>
        public int RemoveAll() {
            int removed = slots.size;
            Arrays.Clear(slots.array, ref slots.size);
            return removed;
        }

        public void Dispose() {
            Arrays.Clear(slots.array, ref slots.size);
        }

        protected int IndexOf(object listener) {
            for (int i = 0; i < slots.size; i++) {
                // `instance` is never null here, because AddListener rejects null.
                if ( slots.array[i].instance.Equals(listener) ) return i;
            }
            return -1;
        }

        #endregion

        #region Inner 

        protected struct Entry {
            public int times;
            public object instance;
            public readonly int type;

            public Entry(object instance, int type, int times) {
                this.type = type;
                this.times = times;
                this.instance = instance;
            }
        }

        #endregion
    }
}
