/*
 * Implements a cooperative, thread-bound work queue. Any thread can enqueue jobs with NextTick,
 * which also sets a manual-reset event. Tick, called by the thread that owns the process, records
 * that process as the thread's current one. It then takes a snapshot of the queue under the lock
 * and runs those jobs outside the lock. Finally it ticks each attached child process. Wait blocks
 * on a caller's handle but keeps running Tick whenever queued work signals the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BRARIMEX.Collections;

namespace BRARIMEX {
    public class Process : IProcess {
        [ThreadStatic]
        protected static Process current;

        public static Process Current {
            get {
                if ( current == null )
                    throw new Exception( "Current process is not set!" );

                return current;
            }
        }

        public static bool Is( Process process ) {
            if ( process == null )
                throw new ArgumentNullException( "process" );

            return current == process;
        }

        public static bool IsMain {
            get { return current == Main; }
        }

        public static readonly Process Main = new Process();

        protected ArraySize<JobEntry> queue;
        protected ArraySize<IProcess> systems;
        protected readonly object sync = new object();
        /// <summary>
        /// Signalled whenever jobs are queued, and reset by Tick only when both the queue and the
        /// systems list are empty.
        /// </summary>
        protected ManualResetEvent dataEvent;

        private Process() {
            sync = new object();
            dataEvent = new ManualResetEvent( false );
        }

        public int Count {
            get {
                lock ( sync ) {
                    return queue.size;
                }
            }
        }

        public bool IsBusy {
            // A zero-timeout WaitOne only tests the event, so this is true while work is queued or
            // children are attached.
            get { return dataEvent.WaitOne( 0 ); }
        }

        public bool Wait( WaitHandle waitHandle, int timeout = Timeout.Infinite ) {
            NativeStopwatch watch = NativeStopwatch.StartNew();

            while ( true ) {
                int index;
                // Any timeout greater than Timeout.Infinite (-1) is finite: for example, with 100
                // ms requested and 30 ms elapsed, the next wait gets 70 ms.
                if ( timeout > Timeout.Infinite ) {
                    int timeoutProcessLeft = timeout - watch.Milliseconds;
                    if ( timeoutProcessLeft < 0 ) {
                        return false;
                    }
                    // The caller's handle is listed first, so if both handles are signalled,
                    // WaitAny reports index 0 and the wait ends.
                    index = WaitHandle.WaitAny( new[] { waitHandle, dataEvent }, timeoutProcessLeft, true );
                } else {
                    index = WaitHandle.WaitAny( new[] { waitHandle, dataEvent }, Timeout.Infinite, true );
                }
                switch ( index ) {
                    case 0: //return true when job is done
                        return true;
                    case 1: //process queued work while waiting
                        Tick();
                        break;
                    default: //return false if it times out
                        return false;
                }
            }
        }

        public void NextTick( Action action ) {
            NextTick( new JobEntry( action, null, Invokers.Action() ) );
        }

        /// <summary>
        /// Pairing the argument with a cached invoker lets a job be stored without building a
        /// closure.
        /// </summary>
        public void NextTick<T>( Action<T> action, T param ) {
            NextTick( new JobEntry( action, param, Invokers.Action<T>() ) );
        }

        public void AttachProcess( IProcess process ) {
            lock ( sync ) Arrays.Add( ref systems.array, ref systems.size, process );
        }

        public bool DetachProcess( IProcess process ) {
            lock ( sync ) return Arrays.Remove( systems.array, ref systems.size, process );
        }

        public void Tick() {
            current = this;
            if ( dataEvent.WaitOne( 0, false ) ) {
                if ( queue.size > 0 ) {
                    // The queue is copied into a pooled array and emptied under the lock, so jobs
                    // run without holding it and any job they enqueue waits for a later tick.
                    using ( var actions = DynamicArray<JobEntry>.Get() ) {
                        lock ( sync ) {
                            actions.AddRange( queue.array, queue.size );
                            Arrays.Clear( queue.array, ref queue.size );
                        }

                        for ( int i = 0; i < actions.size; i++ ) {
                            var action = actions.array[i];
                            // Null jobs are skipped, and a throwing job is written to standard
                            // error without stopping the rest.
                            if ( action.job == null )
                                continue;

                            try {
                                action.invoker( action.job, action.param );
                            } catch ( Exception ex ) {
                                Console.Error.WriteLine( ex );
                            }
                        }

                    }
                }

                // This check happens under the lock, so a job queued concurrently cannot have its
                // signal lost by the reset.
                lock ( sync ) if ( queue.size < 1 && systems.size < 1 ) dataEvent.Reset();
            }

            if ( systems.size > 0 ) {
                using ( var actions = DynamicArray<IProcess>.Get() ) {
                    // Child processes are also copied into a snapshot, so attaching or detaching
                    // one during a tick does not affect this pass.
                    lock ( sync ) actions.AddRange( systems.array, systems.size );
                    for ( int i = 0; i < actions.size; i++ ) {
                        try {
                            actions.array[i].Tick();
                        } catch ( Exception ex ) {
                            Console.Error.WriteLine( ex );
                        }
                    }
                }
            }
        }

        protected void NextTick( IProcess process ) {
            // Unlike AttachProcess, this also signals the event, so a waiting thread wakes up to
            // tick the new child.
            lock ( sync ) Arrays.Add( ref systems.array, ref systems.size, process );
            dataEvent.Set();
        }

        protected void NextTick( JobEntry entry ) {
            lock ( sync ) Arrays.Add( ref queue.array, ref queue.size, entry );
            dataEvent.Set();
        }

        protected delegate void Invoker( object job, object param );

        protected class Invokers {
            private static readonly System.Collections.Generic.Dictionary<Type, Invoker> invocations =
                new System.Collections.Generic.Dictionary<Type, Invoker>( ReferenceEquality<Type>.Default );

            public static Invoker Action() {
                Invoker func;
                Type type = typeof( Action );
                lock ( invocations ) if ( invocations.TryGetValue( type, out func ) ) return func;

                func = ( job, param ) => ((Action)job)();
                lock ( invocations ) invocations[type] = func;

                return func;
            }

            public static Invoker Action<T>() {
                Invoker func;
                Type type = typeof( Action<T> );
                lock ( invocations ) if ( invocations.TryGetValue( type, out func ) ) return func;

                func = ( job, param ) => {
                    var action = (Action<T>)job;
                    // A null argument becomes default(T), so a value-type action such as
                    // Action<int> receives 0 instead of failing on the unboxing cast.
                    if ( param != null ) {
                        action( (T)param );
                    } else {
                        action( default( T ) );
                    }
                };
                lock ( invocations ) invocations[type] = func;

                return func;
            }
        }

        /// <summary>
        /// A job is held as the delegate, its argument and the invoker that knows how to call that
        /// delegate type.
        /// </summary>
        protected struct JobEntry {
            public readonly object job;
            public readonly object param;
            public readonly Invoker invoker;

            public JobEntry( object job, object param, Invoker invoker ) {
                this.job = job;
                this.param = param;
                this.invoker = invoker;
            }
        }
    }
}
