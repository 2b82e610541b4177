/*
 * Fluent step that chooses how T is resolved: as itself, as a subtype, through a factory with or
 * without a context, or as a fixed value.
 */
using System;


namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingToSyntax<T> : BRARIMEX.Syntax.IFluentSyntax
	{
		new IBindingScopeSyntax ToSelf();

		IBindingScopeSyntax ToType<TType>()
			where TType : T;

		IBindingScopeSyntax ToFactory(Func<T> factory);

		IBindingScopeSyntax ToFactory(Func<Activation.IActivationContext, T> factory);

		IBindingScopeSyntax ToConstant(T value);
	}
}
