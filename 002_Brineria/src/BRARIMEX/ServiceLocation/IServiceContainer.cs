/*
 * Service store queried by ServiceQuery: test for a service, fetch one through out, add a
 * ServiceInfo, or fill an untyped list.
 */
using System.Collections;

namespace BRARIMEX.ServiceLocation {
	public interface IServiceContainer {
		bool Has(ServiceQuery query);

		bool Get(ServiceQuery query, out object service);

		void Add(ServiceInfo info);

		void Select(ServiceQuery query, IList buffer);
	}
}
