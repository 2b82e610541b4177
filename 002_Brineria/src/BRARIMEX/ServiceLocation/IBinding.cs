/*
 * Read-only binding data: a name, a type and an untyped provider.
 */
using System;

namespace BRARIMEX.ServiceLocation {
	public interface IBinding {
		string Name { get; }

		Type Type { get; }

		object Provider { get; }
	}
}
