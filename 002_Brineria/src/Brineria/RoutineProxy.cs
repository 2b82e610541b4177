/*
 * Adapts a plain enumerator or an enumerator factory to a Routine through RoutineWork. The work to
 * run comes from CreateWork.
 */
using System;
using System.Collections;

namespace Brineria
{
    public class RoutineProxy : RoutineWork
    {
        protected Func<IEnumerator> factory;

        public RoutineProxy()
        {
        }

        public RoutineProxy(IEnumerator work)
        {
            this.work = work;
        }

        public RoutineProxy(Func<IEnumerator> factory)
        {
            this.factory = factory;
        }

        public IEnumerator Work { get { return work; } set { work = value; } }
        public Func<IEnumerator> Factory { get { return factory; } set { factory = value; } }

        public override IEnumerator CreateWork()
        {
            // A factory wins over work. An IEnumerable work yields a fresh enumerator each call,
            // while a plain enumerator is returned as the same instance.
            if (factory != null)
                return factory();

            if (work is IEnumerable)
                return (work as IEnumerable).GetEnumerator();

            return work;
        }
    }
}
