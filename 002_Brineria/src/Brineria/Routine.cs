/*
 * Turns a subclass's steps into an IEnumerator that a scheduler can pump. MoveNext first steps the
 * enumerator on top of an internal stack. Any yielded value that is an IEnumerator or IEnumerable
 * is pushed there, so nested work runs to its end before DoMoveNext is asked for more. State moves
 * between Play, Complete and Stop through SetState, which fires hooks, exit events and a State
 * property notification. An exception while stepping is logged and stops the routine.
 */
using System;
using System.Collections;
using System.ComponentModel;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;

using UnityEngine;

namespace Brineria
{
    public abstract class Routine : ReactiveObject, IEnumerator
    {
        public static readonly string StateProperty = "State";

        /// <summary>
        /// True while the last MoveNext produced a value; Revive reads it to decide whether the
        /// routine must be handed to a scheduler again.
        /// </summary>
        private bool alive;

        private DynamicArray<StackEntry> stack;

        protected object current;
        protected RoutineState state;
        protected IEnumerator nextRoutine;
        /// <summary>
        /// SetState runs these handlers through ExecuteOnce whenever the routine enters Stop or
        /// Complete, right after OnExit.
        /// </summary>
        protected EventList<Action<Routine>> exitEvents;

        protected Routine()
        {
            state = RoutineState.Play;
        }


        public EventList<Action<Routine>> OnExitEvents { get { return exitEvents; } set { exitEvents = value; } }
        public RoutineState State { get { return state; } }

        #region Enumerator

        public object Current { get { return current; } }
        public bool IsAlive { get { return alive; } }
        public IEnumerator NextRoutine { get { return nextRoutine; } set { nextRoutine = value; } }

        public abstract void Reset();

        public void Play(bool replay = false)
        {
            SetState(RoutineState.Play);
            // Only with replay true is the routine handed to the default scheduler, and Revive
            // skips even that while it is alive.
            if (replay)
                this.Revive();
        }

        public void Complete()
        {
            // Complete and Stop each refuse to replace the other, so a finished routine leaves
            // those states only through Play or a subclass's Reset.
            if (state == RoutineState.Stop)
                return;

            SetState(RoutineState.Complete);
        }

        public void Stop()
        {
            if (state == RoutineState.Complete)
                return;

            SetState(RoutineState.Stop);
        }

        protected abstract object DoGetCurrent();
        protected abstract bool DoMoveNext();

        public bool MoveNext()
        {
            try
            {
                // Every path inside returns, so the body runs once per call. A routine that is not
                // in Play returns false at once with alive cleared.
                while (state == RoutineState.Play)
                {
                    //Poll stack
                    while (stack != null && stack.Count > 0)
                    {
                        IEnumerator e = Peek();
                        if (e != null && e.MoveNext())
                        {
                            current = e.Current;
                            // The yielded value is pushed as well, so an enumerator yielded by a
                            // nested enumerator becomes the new top and runs before its parent
                            // resumes; Push ignores values that are not enumerable.
                            Push(current);
                            alive = true;
                            return true;
                        }

                        // An exhausted or null top is popped and the next entry down is tried;
                        // once the stack is empty, control falls through to DoMoveNext.
                        stack.Pop();
                    }

                    if (DoMoveNext())
                    {
                        current = DoGetCurrent();
                        Push(current);
                        alive = true;
                        return true;
                    }

                    // When the subclass has nothing left, the routine completes, which also fires
                    // its exit hooks and events.
                    SetState(RoutineState.Complete);
                    alive = false;
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Exceptions from a nested enumerator or from the subclass end here. alive is
                // cleared below, so Revive can start the routine again later.
                SetState(RoutineState.Stop);
            }

            alive = false;
            return false;
        }

        protected void SetState(RoutineState value)
        {
            // Setting the current state again does nothing, so hooks and exit events fire only on
            // a real change.
            if (state == value)
                return;

            state = value;
            switch (value)
            {
                case RoutineState.Stop:
                case RoutineState.Complete:
                    // Clearing before the hooks run means OnStop, OnComplete and the exit handlers
                    // see an empty stack and a null Current.
                    if (stack != null)
                        stack.Clear();

                    current = null;
                    break;
            }

            OnStateUpdate();
            switch (value)
            {
                case RoutineState.Stop: OnStop(); break;
                case RoutineState.Complete: OnComplete(); break;
            }

            switch (value)
            {
                case RoutineState.Stop:
                case RoutineState.Complete:
                    OnExit();
                    exitEvents.ExecuteOnce(this);
                    break;
            }

            OnPropertyChanged(StateProperty);
        }

        #endregion #Enumerator

        #region Stack

        protected struct StackEntry
        {
            private bool factory;
            private object instnace;

            public StackEntry(object value)
            {
                // IEnumerable is tested first, so an object that is both is kept as a factory and
                // enumerated lazily. A string is IEnumerable, so yielding "ab" makes the next two
                // MoveNext calls yield 'a' and 'b'.
                if (value is IEnumerable)
                {
                    instnace = value;
                    factory = true;
                }
                else if (value is IEnumerator)
                {
                    instnace = value;
                    factory = false;
                }
                else
                {
                    instnace = null;
                    factory = false;
                }
            }

            public bool IsValid { get { return instnace != null; } }

            /// <summary>
            /// Swaps the stored IEnumerable for its enumerator once. This sticks only because Peek
            /// calls it on the array element itself, not on a copy of the struct.
            /// </summary>
            public IEnumerator Resolve()
            {
                if (factory)
                {
                    instnace = (instnace as IEnumerable).GetEnumerator();
                    factory = false;
                }

                return instnace as IEnumerator;
            }
        }

        protected IEnumerator Peek()
        {
            // The top entry is the last filled slot of the backing array, and a null result is
            // popped by MoveNext.
            return stack == null || stack.size < 1 ? null : stack.array[stack.size - 1].Resolve();
        }

        protected bool Push(object value)
        {
            if (value == null)
                return false;

            var e = new StackEntry(value);
            if (!e.IsValid)
                return false;

            // The stack is created on the first push with room for one entry and grown as needed.
            // Entries are written straight into the backing array.
            if (stack == null)
                stack = new DynamicArray<StackEntry>(1);
            else
                stack.EnsureFitMore(1);

            stack.array[stack.size++] = e;
            return true;
        }

        #endregion

        #region Behavior

        protected virtual void OnStateUpdate() { }
        protected virtual void OnComplete() { }
        protected virtual void OnStop() { }
        protected virtual void OnExit() { }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposing stops the routine, firing the Stop hooks and exit events unless it had
            // already completed.
            if (disposing)
                Stop();
        }
    }

    public static class RoutineWatch
    {
        public static PropertyWatch State(this Routine o, PropertyChangedEventHandler h, bool auto = false)
        {
            // Subscribes h to changes of the State property; auto is passed to WatchProperty
            // unchanged.
            return o.WatchProperty(Routine.StateProperty, h, auto);
        }
    }
}
