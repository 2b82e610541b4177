/*
 * Produces an object for its Type, given an activation context.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation
{
	public interface IProvider
	{
		Type Type { get; }

		object Resolve(IActivationContext context);
	}
}
