/*
 * Builds ServiceInfo and ServiceQuery values from generic arguments and passes them to an
 * IServiceContainer. Require falls back to creating and registering an instance when the lookup
 * fails.
 */
using BRARIMEX.ServiceLocation;

namespace BRARIMEX.ServiceLocation {
	/// <summary>
	/// Provides convenient methods for a <see cref="T:BRARIMEX.ServiceLocation.IServiceContainer"/>.
	/// </summary>
	public static class ServiceContainerExtensions {
		
		public static void Add(this IServiceContainer container, object service, string name = null) {
			// The entry is keyed by the service's runtime type, so a null service throws at
			// GetType before the container is reached.
			var s = new ServiceInfo() {
				name = name,
				type = service.GetType(),
				service = service
			};

			container.Add(s);
		}
		
		public static bool Has<T>(this IServiceContainer container, string name = null) where T : class {
			var q = new ServiceQuery() {
				type = typeof(T),
				name = name
			};

			return container.Has(q);
		}

		public static T Get<T>(this IServiceContainer container, string name = null) where T : class {
			object s;
			var q = new ServiceQuery() {
				type = typeof(T),
				name = name
			};

			// The explicit cast throws if the container returns an object that is not a T.
			return container.Get(q, out s) ? (T)s : null;
		}

		public static T Require<T>(this IServiceContainer container) where T : class {
			object s;
			var q = new ServiceQuery() {
				type = typeof(T)
			};

			if(container.Get(q, out s))
				return (T)s;

			// The new instance is added without a name under its runtime type, so a container that
			// matches by assignable type, such as ServiceList, returns it on the next Require for
			// T.
			var instance = Factory.Create(typeof(T), true) as T;
			var info = new ServiceInfo() {
				type = instance.GetType(),
				service = instance
			};

			container.Add(info);

			return instance;
		}
	}
}
