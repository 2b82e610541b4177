/*
 * Base for schedulers that start and stop routines. A bare enumerator is wrapped with AsProxy,
 * which lets an existing Routine pass through unwrapped.
 */
using System.Collections;

namespace Brineria
{
    public abstract class RoutineScheduler
    {
        protected static RoutineScheduler defaultScheduler;

        #region Ctor/Dtor

        protected RoutineScheduler()
        {
        }

        #endregion

        #region Static

        public static RoutineScheduler Default
        {
            // The default is created on first read when none was set; setting null makes the next
            // read create a new UnityRoutineScheduler.
            get { return defaultScheduler ?? (defaultScheduler = new UnityRoutineScheduler()); }
            set { defaultScheduler = value; }
        }

        #endregion

        public abstract bool StopRoutine(IEnumerator routine);
        public abstract bool StopRoutine(Routine routine);

        public virtual Routine StartRoutine(IEnumerator routine)
        {
            return StartRoutine(routine.AsProxy());
        }

        public abstract Routine StartRoutine(Routine routine);
    }
}
