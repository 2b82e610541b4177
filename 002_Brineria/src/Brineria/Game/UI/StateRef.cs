/*
 * Holds a value of T; each closed type T gets its own static stack, which starts empty.
 */
using BRARIMEX;

namespace Brineria.Game.UI
{
    public class StateRef<T>
    {
        internal static ArraySize<StateRef<T>> stack;
        public T state;

        static StateRef()
        {
            stack = ArraySize<StateRef<T>>.Empty;
        }
    }
}
