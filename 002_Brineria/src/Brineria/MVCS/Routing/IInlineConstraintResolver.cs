/*
 * Turns a constraint string into an IRouteConstraint.
 */
namespace Brineria.MVCS.Routing
{
	public interface IInlineConstraintResolver
    {
        IRouteConstraint ResolveConstraint(string constraint);
    }
}
