/*
 * Provides a base class whose Dispose runs the overridable Dispose(true) once, tracking its state
 * in two bits of objectState. A repeat call returns on the dispose bit. A call made while
 * Dispose(true) is still running returns on the disposing bit. When Dispose(true) completes, the
 * dispose bit is set and finalization is suppressed. Try.Catch runs an action and returns its
 * exception, or null.
 */
using System;
using System.Reactive.Disposables;

namespace BRARIMEX
{
    /// <summary>
    /// <para>Minimal implementation of <see cref="IDisposable"/> that ignores repeated and nested
    /// <see cref="IDisposable.Dispose"/> calls.</para>
    /// </summary>
    /// <seealso cref="IDisposable" />
    public class TinyDisposableObject : IDisposable, ICancelable
    {
        protected const int DISPOSE_BIT = 0;
        protected const int DISPOSING_BIT = 1;
        protected const int IS_DESTROYED_STATE_BIT = DISPOSE_BIT;

        protected Bit8 objectState;

        public TinyDisposableObject()
        {
        }

        public bool IsDisposed
        {
            get { return (objectState.value & (1 << DISPOSE_BIT)) != 0; }
            protected set { objectState[DISPOSE_BIT] = value; }
        }

        public void Dispose()
        {
            if ((objectState.value & (1 << DISPOSE_BIT)) != 0)
            {
                return;
            }

            if ((objectState.value & (1 << DISPOSING_BIT)) != 0)
            {
                return;
            }

            objectState[DISPOSING_BIT] = true;

            // If this throws, the disposing bit stays set and the dispose bit never gets set, so
            // every later Dispose call returns early.
            Dispose(true);

            objectState[DISPOSING_BIT] = false;

            objectState.value |= (1 << DISPOSE_BIT);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~TinyDisposableObject()
        {
            // Calls Dispose(false) without reading or setting the state bits.
            Dispose(false);
        }
    }



    public class Try
    {
        public static Exception Catch(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception exception)
            {
                return exception;
            }
        }
    }
}
