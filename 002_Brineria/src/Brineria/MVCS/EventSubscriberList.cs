/*
 * Keeps subscribers and their priorities in two parallel arrays ordered by descending priority.
 * Subscribe inserts at the priority position, Unubscribe removes the first match, and Dispatch
 * calls each subscriber in order on a snapshot. The struct is mutable, so it must be changed
 * through a field or by ref: a copy shares the arrays but holds its own _size.
 */
using System;
using BRARIMEX.Collections;

namespace Brineria.MVCS {
    public struct EventSubscriberList {
        /// <summary>
        /// Number of live entries; slots from _size on are cleared.
        /// </summary>
        private int _size;
        private int[] _priorities;
        private EventSubscriber[] _subscribers;

        #region Methods

        #region Exposed

        public bool Subscribe(object callback, int priority) {
            var subscriber = new EventSubscriber(callback);
            switch (subscriber.type) {
                // Null and unrecognised callbacks are rejected with false and nothing is stored.
                case EventSubscriberType.Empty: case EventSubscriberType.Unknown: return false; }

            // Both arrays grow in step, so index i refers to the same entry in each.
            if (_subscribers == null || _subscribers.Length <= _size) {
                ArrayTools. GrowPow2(ref     _priorities, _size, _size+1);
                ArrayTools. GrowPow2(ref _subscribers,    _size, _size+1);
            }

            var index = GetNextPosition(priority);

            if( index < _size ) {
                // Shifts the tail one slot right in both arrays to open the insert position.
                Array.Copy(_subscribers,    index, _subscribers,    index+1, _size-index);
                Array.Copy(    _priorities, index,     _priorities, index+1, _size-index);
            }

            _subscribers[index] = subscriber;
            _priorities [index] = priority;
            _size++;
            return true;
        }

        /// <summary>
        /// Removes only the first matching entry. Subscribe does not check for duplicates, so a
        /// callback added twice needs two calls.
        /// </summary>
        public bool Unubscribe(object callback) {
            var index = IndexOf(callback);
            if (index < 0) return     false;
                         RemoveAt (index);
                         return      true;
        }

        public void Dispatch(IEvent e) {
            if (_size < 1) return;
            // Dispatch runs over a snapshot, so callbacks that subscribe or unsubscribe during
            // dispatch do not disturb this loop; their changes apply from the next Dispatch.
            using(var copy = DynamicArray<EventSubscriber>.Get()) {
                copy.EnsureCapacity(_size);
                Array.Copy(_subscribers, 0, copy.array, 0, _size);
                copy.size = _size;
                var array = copy.array;
                for (var i = 0; i < copy.size; i++) {
                    try {
                        switch (array[i].type) {
                            case EventSubscriberType.Empty                                                 : break;
                            case EventSubscriberType.Action       : (array[i].instance as Action        )(); break;
                            case EventSubscriberType.EventAction  : (array[i].instance as Action<IEvent>)(e); break;
                            case EventSubscriberType.Command:       {
                                var command = array[i].instance as ICommand;
                                if (command.CanExecute()) {
                                    command.Execute();
                                }
                            } break;
                            case EventSubscriberType.EventCommand: (array[i].instance as IEventCommand).Execute(e); break;
                        }
                    }
                    catch(Exception exception) {
                        Log.Exception(exception);
                    }
                }
            }
        }
        public void Clear() {
            if (_size < 1) return;

            // Clears the used slots to drop references but keeps the array capacity.
            Array.Clear(_priorities,  0, _size);
            Array.Clear(_subscribers, 0, _size);
            _size = 0;
        }

        #endregion
        #region Private

        /// <summary>
        /// Returns the first index whose priority is lower than the new one, so equal priorities go
        /// after existing ones and run in subscription order. With [5,3,3], a new 3 goes to index 3
        /// and a new 4 to index 1.
        /// </summary>
        private int GetNextPosition(int priority) {
            for (var i = 0; i < _size; i++) {
                if (priority > _priorities[i]) return i;
            }
            return _size;
        }

        /// <summary>
        /// With size 3 and index 0: size becomes 2, entries 1 and 2 move to 0 and 1, and slot 2 is
        /// reset.
        /// </summary>
        private void RemoveAt(int index) {
            _size--;
            if (index < _size) {
                Array.Copy(  _priorities, index+1,   _priorities, index, _size-index);
                Array.Copy(_subscribers,  index+1, _subscribers,  index, _size-index);
            }
                                  _priorities[_size] = 0;
                                _subscribers[_size] = new EventSubscriber();
        }

        private int IndexOf(object instance) {
            for (var i = 0; i < _size; i++) {
                // Matches by the stored instance's Equals; delegates are equal when target and
                // method are the same.
                if (_subscribers[i].instance.Equals(instance)) return i;
            }
            return -1;
        }
        #endregion
        #endregion
    }
        
}
