/*
 * Typed wrappers over IServiceLocator that cast results to T with as, so a service of the wrong
 * type yields null instead of an exception.
 */
using BRARIMEX.ServiceLocation;
using System;

namespace BRARIMEX.ServiceLocation {
	public static class ServiceLocatorExtensions {
		public static T Get<T>(this IServiceLocator locator, string key = null) where T : class {
			if(locator == null)
				return null;
			
			// A null key calls the one-argument overload instead of passing null through.
			var obj = key != null ?
				locator.GetService(typeof(T), key) :
				locator.GetService(typeof(T));
			
			return obj as T;
		}
		
		public static bool Has<T>(this IServiceLocator locator, string key = null) {
			if(locator == null)
				return false;
			
			return locator.HasService(typeof(T), key);
		}

		public static T[] GetServices<T>(this IServiceLocator locator) where T : class {
			// The pooled buffer is copied into a new array before Return hands it back to the
			// pool. With no services, the shared empty array is returned.
			var buffer = Collections.DynamicArray<object>.Lazy.Get();
			
			locator.GetServices(typeof(T), buffer);
			
			var items = buffer.size > 0 ? new T[buffer.size] : Arrays<T>.Empty;
			
			for(var i = 0; i < buffer.size; i++) {
				items[i] = buffer.array[i] as T;
			}
			
			Collections.DynamicArray<object>.Lazy.Return(ref buffer);
			return items;
		}
	}
}
