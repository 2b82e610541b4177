/*
 * Fluent start of an event binding: ByEvent goes straight to choosing a target, while ByName first
 * goes to choosing a type.
 */
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS
{
    public interface IEventBindingByNameSyntax : 
        IEventBindingOfTypeSyntax,
        IBindingToSyntax
    {
        IEventBindingToSyntax ByEvent(EventID eventID);
        IEventBindingOfTypeSyntax ByName(string name);
    }
}
