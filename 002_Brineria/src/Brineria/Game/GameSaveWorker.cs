/*
 * Saves the player in the background: each end of frame, the main thread steps a small state
 * machine that waits for the auto-save interval and then takes a snapshot of the save data. Once
 * the machine reaches serialization, a worker thread is woken to turn the snapshot into XML bytes
 * and write them to a file, after which the cycle returns to its start. Save requests raise a
 * shared priority: Normal skips the idle wait, High makes the next end of frame save
 * synchronously, and Critical saves at once on the calling thread. The worker thread starts when a
 * non-null player arrives and is aborted on Dispose, and `syncRoot` keeps the synchronous path and
 * the worker from running the state machine at the same time.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Brineria.MVCS;
using System;
using System.Threading;
using System.IO;
using Brineria.Game.Events;
namespace Brineria.Game
{
    public class GameSaveWorker : RuntimeComponent, IDisposable, IEventInjection, IInitializingService, IInjectable, IComponent, IRuntimeComponent, IEndOfFrameComponent, IInitializeComponent, BRARIMEX.ServiceLocation.IService
    {
		//─────────────────────────────────────────────────────────────────────────
        // Types:
        //─────────────────────────────────────────────────────────────────────────
        protected enum WorkState
        {
            /// <summary>
            /// Start of a cycle; the next step restarts the idle timer and moves to Idle.
            /// </summary>
            None                    = 0,
            /// <summary>
            /// Waits here until `idleTime` reaches `autoSaveDeltaTime`.
            /// </summary>
            Idle                    = 1,
            UpdateSaveData          = 2, // Only main thread can update unity objects, otherwise Unity crashes
            /// <summary>
            /// States from here on are run by the worker thread or by SaveSync, never stepped one
            /// at a time by OnEndOfFrame; the code compares states with &lt; and &gt;=, so the
            /// numeric order of these values matters.
            /// </summary>
            SerializeData           = 3,
            WriteDataToFile         = 4
        }

        /// <summary>
        /// Carries the priority current at serialization time and the XML text to the
        /// SAVE_SERIALIZED event.
        /// </summary>
        protected struct SerializationNotification
        {
            public GameSavePriority priority;
            public string data;

            public SerializationNotification( GameSavePriority priority, string data )
            {
                this.priority = priority;
                this.data = data;
            }
        }
        //═════════════════════════════════════════════════════════════════════════

        //─────────────────────────────────────────────────────────────────────────
        // Fields:
        //─────────────────────────────────────────────────────────────────────────
        protected float autoSaveDeltaTime = 15.0f;

        protected GameService game;
        protected Player player;

        /// <summary>
        /// Restarted on entering Idle, so it measures time since the last cycle ended or was
        /// aborted.
        /// </summary>
        protected NativeStopwatch idleTime;

        // Thread write / read:
        protected volatile PlayerSave saveData;
        /// <summary>
        /// Read without the lock in OnEndOfFrame and WorkerRoutine; the worker rechecks it inside
        /// `syncRoot` before acting.
        /// </summary>
        protected volatile WorkState state;
        protected volatile byte[] saveBytes;
        /// <summary>
        /// Highest pending save request; only OnSaveRequest raises it, and it drops back to None
        /// after a Normal snapshot or after SaveSync.
        /// </summary>
        protected volatile GameSavePriority priority;

        protected readonly object syncRoot;
        /// <summary>
        /// Called from whichever thread runs SerializeData, so the event may be emitted off the
        /// main thread.
        /// </summary>
        protected Action<SerializationNotification> notifySerializationDone;

        protected Thread thread;
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne and then clears itself, so several Sets while
        /// the worker is busy cause at most one extra wake.
        /// </summary>
        protected readonly AutoResetEvent awakeEvent;
        /// <summary>
        /// Cleared in Dispose; the worker loop checks it only after waking.
        /// </summary>
        protected volatile bool alive = true;
        //═════════════════════════════════════════════════════════════════════════

        //─────────────────────────────────────────────────────────────────────────
        // Constructor:
        //─────────────────────────────────────────────────────────────────────────
        public GameSaveWorker() : base( runtime: true )
        {
            this.syncRoot = new object();
            this.awakeEvent = new AutoResetEvent( initialState: false );
            this.notifySerializationDone = NotifySerializationDone;
        }
        //═════════════════════════════════════════════════════════════════════════

        //─────────────────────────────────────────────────────────────────────────
        // Methods:
        //─────────────────────────────────────────────────────────────────────────
        public void Inject( IContext context )
        {
            context.AutoWire<GameService>( ref this.game );
        }

        public void InjectEvents( IEventDispatcher dispatcher )
        {
            dispatcher.Tie<Player>( PlayerEvents.SWITCH, OnPlayerSwitch );

            dispatcher.Tie<GameSavePriority>( GameSaveEvent.SAVE_INVOKE, OnSaveRequest );
        }

        /// <summary>
        /// Covers a player that was assigned before the switch event was tied, by replaying the
        /// switch once the game service is available.
        /// </summary>
        public void AfterPropertiesSet( IContext context )
        {
            if ( player != null )   // Already assigned correctly
            {
                return;
            }

            if ( game == null )         // Not injection requested yet
            {
                return;
            }

            var newValue = game.Player;
            if ( newValue == player )   // Non-Idempotent
            {
                return;
            }

            OnPlayerSwitch( newValue );	// Simulating switch signal
        }

        public void OnEndOfFrame()
        {
            // None and Critical match no case here; a Critical request was already handled in
            // OnSaveRequest.
            switch ( priority )
            {
                case GameSavePriority.Normal:
                    // A Normal request skips the remaining idle wait; a cycle already past Idle is
                    // left as it is.
                    if ( state <= WorkState.Idle )
                    {
                        this.state = WorkState.UpdateSaveData;
                    }

                    break;

                case GameSavePriority.High:
                    // High saves synchronously on the main thread and returns without signalling
                    // the worker.
                    SaveSync();
                    return;
            }

            // Example: in frame N the main thread completes UpdateSaveData and the state becomes
            // SerializeData; in frame N+1 this branch wakes the worker.
            if ( state >= WorkState.SerializeData )
            {
                this.awakeEvent.Set();  // wake up
            }
            else
            {
                // Before serialization the main thread advances exactly one step per frame.
                AdvanceNextState();
            }
        }

        protected void OnPlayerSwitch( Player value )
        {
            this.player = value;
            // A null player only clears the reference; a running worker thread keeps running.
            if ( player == null )
            {
                return;
            }

            Launch();
        }

        protected void OnSaveRequest( GameSavePriority savePriority )
        {
            var lastPriority = this.priority;
            // Requests never lower the priority. Example: with High pending, an incoming Normal is
            // ignored until the priority is reset to None.
            if ( lastPriority >= savePriority )
            {
                return;
            }

            this.priority = savePriority;

            // Only Critical acts immediately; Normal and High are picked up by the next
            // OnEndOfFrame.
            switch ( priority )
            {
                case GameSavePriority.Critical:
                    SaveSync();
                    break;
            }
        }

        private void SaveSync()
        {
            // Waits for the worker if it is mid-cycle, then runs a whole cycle from the snapshot
            // step until AdvanceNextState returns false.
            lock ( syncRoot )
            {
                this.state = WorkState.UpdateSaveData;

                while ( AdvanceNextState() ) ;

                // Cleared only after the full pass, so a High or Critical request stays visible to
                // the serialization notification.
                this.priority = GameSavePriority.None;
            };
        }

        private void Launch()
        {
            // At most one worker thread is started.
            if ( thread != null )
            {
                return;
            }

            this.thread = new Thread( WorkerRoutine )
            {
                Name = "GameSaveWorker",
                Priority = System.Threading.ThreadPriority.BelowNormal,
            };

            // The worker passes itself because WorkerRoutine is static.
            thread.Start( this );
        }

        private void Kill()
        {
            if ( thread == null )
            {
                return;
            }

            Print( "Kill on thread: " + thread.ManagedThreadId );

            try
            {
                thread.Abort();
            }
            catch ( Exception ex )
            {
                Debug.LogException( ex );
            }
            finally
            {
                // Cleared even when Abort throws, so Launch could start a fresh thread.
                this.thread = null;
            }
        }

        /// <summary>
        /// Performs one step and returns true while a cycle is still in progress, meaning the state
        /// is not None; any exception aborts the cycle back to None.
        /// </summary>
        private bool AdvanceNextState()
        {
            try
            {
                switch ( state )
                {
                    default:
                        // Out-of-range states change nothing and stop the loops that call this.
                        return false;

                    case WorkState.None:
                        state++;
                        idleTime.Restart();
                        break;

                    case WorkState.Idle:
                            // With the default of 15 seconds, the state moves to UpdateSaveData on
                            // the first frame after 15 seconds, and the snapshot is taken on the
                            // following frame.
                            if ( idleTime.Seconds >= autoSaveDeltaTime )
                            {
                                state++;
                            }

                        break;

                    case WorkState.UpdateSaveData:
                        {
                            // Update data inside inbetween frames
                            bool result = game.UpdatePlayerSave();
                            if ( !result )
                            {
                                // A failed update aborts the cycle, so the idle wait starts over.
                                this.state = WorkState.None;
                                return false;
                            }

                            this.saveData = game.PlayerService.Save;

                            // A Normal request counts as served once the snapshot is taken; higher
                            // priorities are cleared by SaveSync.
                            if ( priority <= GameSavePriority.Normal )
                            {
                                this.priority = GameSavePriority.None;
                            }

                            if ( saveData != null )
                            {
                                state++;
                            }
                            else
                            {
                                this.state = WorkState.None;
                            }

                        }
                        break;

                    case WorkState.SerializeData:
                        {
                            // Take long time to serialize data
                            var stopwatch = NativeStopwatch.StartNew();

                            string text = game.SaveService.PlayerSaveToXml( saveData );

                            this.saveBytes = GameSaveService.TextToBytes( text );

                            Print( "Save Serialization Time: " + stopwatch.Milliseconds + "ms" );

                            // The state is advanced before notifying, so a throwing handler, which
                            // is caught and logged, cannot stall the cycle.
                            state++;

                            try
                            {
                                // For plain auto-saves and Normal requests the priority was
                                // already reset to None in UpdateSaveData.
                                notifySerializationDone( new SerializationNotification( priority, text ) );
                            }
                            catch ( Exception ex )
                            {
                                Log.Exception( ex );
                            }
                        }
                        break;

                    case WorkState.WriteDataToFile:
                        {
                            // Take relatively short time to write to file, condition to detect: Correct Order && File Lock.
                            var stopwatch = NativeStopwatch.StartNew();

                            if ( saveData != null )
                            {
                                // The save's Version selects the target file.
                                var fileInfo = GameSaveService.GetFileInfoXml( saveData.Version );

                                GameSaveService.WriteSaveToFile( fileInfo, saveBytes, true );

                                Print( "Save WriteToFile Time: " + stopwatch.Milliseconds + "ms" );
                            }
                            else
                            {
                                PrintError( "Save data is null for some reason." );
                            }

                            // Ends the cycle; the main thread's next step re-enters Idle and
                            // restarts the timer.
                            state = WorkState.None;
                        }
                        break;
                }
            }
            catch ( Exception ex )
            {
                this.state = WorkState.None;
                Debug.LogException( ex );
            }

            return ( state != WorkState.None );
        }

        protected override void Dispose( bool disposing )
        {
            // The thread is aborted before `alive` is cleared, so the loop flag does not stop it
            // here.
            Kill();

            this.alive = false;

            base.Dispose( disposing );
        }
        //═════════════════════════════════════════════════════════════════════════

        //─────────────────────────────────────────────────────────────────────────
        // Static:
        //─────────────────────────────────────────────────────────────────────────
        private static void WorkerRoutine( object source )
        {
            var worker = source as GameSaveWorker;
            if ( worker == null )
            {
                return;
            }

            Print( "Start on thread: " + GetThreadID() );

            while ( worker.alive )
            {
                // Blocks until OnEndOfFrame signals.
                worker.awakeEvent.WaitOne(); // suspend

                // Cheap check without the lock; a wake with nothing to serialize just loops.
                if ( worker.state < WorkState.SerializeData )
                {
                    continue;
                }

                lock ( worker.syncRoot )
                {
                    // Rechecked under the lock because SaveSync may have finished the cycle while
                    // this thread waited.
                    if ( worker.state >= WorkState.SerializeData )
                    {
                        while ( worker.AdvanceNextState() ) ;
                    }
                }
            }

            Print( "Exit on thread: " + GetThreadID() );
        }
        
        private static int GetThreadID()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Discards its text, so timing and thread messages produce no output.
        /// </summary>
        private static void Print( string text )
        {
        }

        private static void PrintError( string text )
        {
            Debug.LogError( $"GameSaveWorker >> {text}" );
        }

        private static void NotifySerializationDone( SerializationNotification info )
        {
            // Runs on the thread that finished serialization.
            GameSaveEvent.SAVE_SERIALIZED.Emit( info.priority, info.data );
        }
        //═════════════════════════════════════════════════════════════════════════
    }
}
