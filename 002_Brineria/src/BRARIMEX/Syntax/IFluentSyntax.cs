/*
 * Empty base interface for the fluent syntax interfaces.
 */
namespace BRARIMEX.Syntax
{
	public interface IFluentSyntax
	{
	}
}
