/*
 * Exposes two callbacks, kept under string keys in the inherited data store, that the workers
 * window invokes after a purchase and on closing.
 */
#region Using Directives

using System;

#endregion

namespace Brineria.Game.UI.Data
{
    public class WorkersWindowData : PlayerDisplayData
    {
        public Action WorkerAcquired
        {
            get { return this["WorkerAcquired"] as Action; }
            set { this["WorkerAcquired"] = value; }
        }

        public Action WindowClosed
        {
            get { return this["WindowClosed"] as Action; }
            set { this["WindowClosed"] = value; }
        }
    }
}
