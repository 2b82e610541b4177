namespace Brineria.MVCS
{
    public struct LazyService<T> where T : class
    {
        T _service;
        IApplicationContext _context;

        /// <summary>
        /// The context the service is resolved from; the current app context when none is set.
        /// </summary>
        public IApplicationContext Context
        {
            set { _context = value; }
        }


        public T Service
        {
            get
            {
                // A struct copy made before first use keeps its own null field and resolves again.
                if (_service != null) return _service;
                
                /// lazy injection into `_service` from the given or current app context
                var context = _context ?? Brineria.MVCS.Context.app;
                context.AutoWire(ref _service);
                // A window is no context service: it registers with the window registry instead,
                // and takes its injections from the context that looks it up.
                if (_service == null && (_service = Brineria.UI.WindowRegistry.Mono.GetWindow(typeof(T)) as T) is IInjectable)
                    context.Activate(_service);
                return _service;
            }
        }
    }
}
