namespace Brineria.MVCS
{
    public struct LazyService<T> where T : class
    {
        T _service;


        public T Service
        {
            get
            {
                // A struct copy made before first use keeps its own null field and resolves again.
                if (_service != null) return _service;
                
                /// lazy injection into `_service` from current app context
                Context.app.AutoWire(ref _service);
                return _service;
            }
        }
    }
}
