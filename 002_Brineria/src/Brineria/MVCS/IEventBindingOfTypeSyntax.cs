/*
 * Fluent step that narrows an event binding by Type before a target is chosen.
 */
using System;

using BRARIMEX.Syntax;
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS
{
    public interface IEventBindingOfTypeSyntax : 
        IBindingToSyntax
    {
        IEventBindingToSyntax OfType(Type type);
    }
}
