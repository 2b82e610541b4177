/*
 * Fluent entry point: Bind a service type for further setup, or Unbind it.
 */
using System;

namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingSyntax : BRARIMEX.Syntax.IFluentSyntax
	{
		IBindingToSyntax Bind(Type service);

		void Unbind(Type service);
	}
}
