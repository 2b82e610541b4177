/*
 * Fluent step whose AsSingleton returns the binding-with step.
 */
namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingScopeSyntax : IBindingWithSyntax
	{
		IBindingWithSyntax AsSingleton();
	}
}
