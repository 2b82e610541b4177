/*
 * Extension helpers that read services from an IContext by type, and optionally by name, and apply
 * its injections to an object. Each AutoWire overload fills the caller's ref field only while that
 * field is still null, so a value already present is never replaced by a later call. Each IContext
 * overload returns the same context so calls can be chained.
 */
using BRARIMEX.ServiceLocation;

namespace Brineria.MVCS {

    public static class   ContextExtensions {

        /// <summary>
        /// A null context gives null. A resolved service that is not a T also gives null, because
        /// of the "as" cast.
        /// </summary>
        public static T GetObject<T>(this IContext context) where T:class {
            if (context == null) return default(T);
            return context.GetService(typeof(T)) as T;
        }

        public static void Activate(this IContext context, object instance) {
            if (context == null) return;
            context.ApplyInjections(instance);
        }
        
        /// <summary>
        /// The service is looked up only when value is null. When nothing resolves, value keeps its
        /// null and the context is returned unchanged.
        /// </summary>
        public static IContext AutoWire<T>(this IContext context, ref T value) where T:class {
            if (value != null) return context;

            var service = context.GetService(typeof(T));
            if (service == null) return context;
                value = service as T; return context;
        }

        /// <summary>
        /// The injectable's own form of AutoWire: fills its field from the context it is given.
        /// </summary>
        public static void AutoWire<T>(this IInjectable owner, IContext context, ref T value) where T:class {
            context.AutoWire(ref value);
        }

        /// <summary>
        /// With a name, the named lookup runs first; if it finds nothing and fallback is true, a
        /// second lookup by type alone follows. A null name skips straight to the lookup by type.
        /// </summary>
        public static IContext AutoWire<T>(this IContext context, ref T value, string name, bool fallback = true) where T:class {
            if (value != null) return context;

                object service;

                if (name == null)        service = context.GetService(typeof(T));            else {
                   service = context.GetService(typeof(T), name);

                if (service == null && fallback) service = context.GetService(typeof(T));
                }
                
                  if (service == null) return context;
                         value = service as T; return context;
        }
    }
}
