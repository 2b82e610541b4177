/*
 * Fluent step that names a binding and returns itself, so calls chain.
 */
namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingWithSyntax : System.IDisposable, IBindingDispose, BRARIMEX.Syntax.IFluentSyntax
	{
		IBindingWithSyntax WithName (string name);
	}
}
