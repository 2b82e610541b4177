/*
 * A disposable saved state of route data, with a Restore method.
 */
using System;

using Brineria.MVCS;

namespace Brineria.MVCS.Routing { 
    public interface IRouteDataMemento : IDisposable 
    { 
        void Restore (); 
    }
}
