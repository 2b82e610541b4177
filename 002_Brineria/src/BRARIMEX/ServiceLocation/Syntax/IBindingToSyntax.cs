/*
 * Fluent step choosing what a binding resolves to: the bound type itself, another type, a factory
 * or a constant; every choice leads on to scope syntax.
 */
using System;

namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingToSyntax : BRARIMEX.Syntax.IFluentSyntax
	{
		IBindingScopeSyntax ToSelf ();

		IBindingScopeSyntax ToType (Type implementation);

		IBindingScopeSyntax ToFactory (Func<object> factory);

		IBindingScopeSyntax ToFactory (Func<BRARIMEX.ServiceLocation.Activation.IActivationContext, object> factory);

		IBindingScopeSyntax ToConstant (object value);
	}
}
