/*
 * Extension methods that chain, restart and schedule routines. Revive hands a routine that is not
 * alive to a scheduler, and the Play, Replay and WaitOrReplay forms build on it. Most return null
 * for a null routine, but AsProxy wraps even a null enumerator in a new proxy.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Brineria
{
    public static class RoutineSyntax
    {
        public static Routine ContinueWith(this Routine routine, Routine next)
        {
            if (routine == null)
                return next;

            // Returns next rather than routine, so a.ContinueWith(b).ContinueWith(c) links a to b
            // and b to c; a null routine links nothing and still returns next.
            routine.NextRoutine = next;
            return next;
        }

        public static Routine SetNextWork(this Routine routine, IEnumerator next)
        {
            if (routine != null)
                routine.NextRoutine = next;

            // Returns the routine itself, unlike ContinueWith.
            return routine;
        }

        public static Routine Replay(this Routine routine)
        {
            if (routine == null)
                return null;

            // Reset runs first so a subclass can rewind. Play is then called without replay, so
            // this form does not schedule the routine.
            routine.Reset();
            routine.Play();
            return routine;
        }

        public static Routine Replay(this Routine routine, bool revive)
        {
            if (routine == null)
                return null;

            var state = routine.State;
            switch (state)
            {
                case RoutineState.Play:
                    // A playing routine is stopped first so its stack is cleared and its exit
                    // hooks fire. Reset is not called, so any position the subclass keeps is not
                    // rewound.
                    routine.Stop(); break;

                default:
                    break;
            }

            routine.Play();
            return revive ? routine.Revive() : routine;
        }

        public static Routine Play(this Routine routine, bool revive)
        {
            if (routine == null)
                return null;

            routine.Play();
            return revive ? routine.Revive() : routine;
        }

        public static Routine WaitOrReplay(this Routine routine)
        {
            if (routine == null)
                return null;

            switch (routine.State)
            {
                case RoutineState.Play: return routine;
                case RoutineState.Stop:
                case RoutineState.Complete: return routine.Replay();
                // Only Play, Stop and Complete are handled; any other state value throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public static Routine WaitOrReplay(this Routine routine, bool revive)
        {
            if (routine == null)
                return null;

            switch (routine.State)
            {
                case RoutineState.Play: return revive ? routine.Revive() : routine;
                case RoutineState.Stop:
                case RoutineState.Complete: return routine.Replay(revive);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public static Routine Revive(this Routine routine)
        {
            return Revive(routine, RoutineScheduler.Default);
        }

        public static Routine Revive(this Routine routine, RoutineScheduler scheduler)
        {
            // A routine that is still alive is already being pumped, so it is returned without
            // scheduling it a second time.
            if (routine == null || routine.IsAlive)
                return routine;

            scheduler.StartRoutine(routine);
            return routine;
        }

        public static Routine AsProxy(this IEnumerator routine)
        {
            // A null enumerator is not returned as null but wrapped in a new RoutineProxy with
            // null work.
            return routine as Routine ?? new RoutineProxy(routine);
        }
    }
}
