using System;


namespace Brineria.MVCS
{
    /// <summary>
    /// Provides method signatures to manage a list of Delegate listeners.
    /// </summary>
    public interface ISlotList
    {
        /// <summary>
        /// Listener is an object so that any delegate type added through ISlotList&lt;T&gt; can be
        /// removed.
        /// </summary>
        bool RemoveListener(object listener);

        /// <summary>
        /// Returns a count, presumably of listeners removed.
        /// </summary>
        int RemoveAll();
    }

    public interface ISlotList<T> : ISlotList
    {
        void AddListener(T listener);
    }
}
