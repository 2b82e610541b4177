/*
 * Extends the standard IServiceProvider with lookup by type and key, plus an int-returning fill of
 * an untyped buffer.
 */
using System;
using System.Collections;

namespace BRARIMEX.ServiceLocation {
	public interface IServiceLocator : IServiceProvider {
		bool HasService(Type serviceType, string key);

		object GetService(Type serviceType, string key);

		int GetServices(Type serviceType, IList buffer);
	}
}
