using System;

namespace Brineria.MVCS.Routing
{
    public interface IVirtualPath : IDisposable
    {
        string Url{get;}
    }
}
