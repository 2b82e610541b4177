/*
 * Property collection that carries the reason for a focus change; disposing it empties its
 * contents.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;

namespace Brineria
{
    public class FocusReason : PropertyCollection, IFocusReason
    {
        public FocusReason()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) { return; }
            IsDisposed = false;
            Clear();
        }
    }
}
