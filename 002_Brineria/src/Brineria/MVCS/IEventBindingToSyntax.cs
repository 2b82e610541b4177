/*
 * Last fluent step: binds to an action or a command, with or without the IEvent, and returns an
 * IBindingDispose.
 */
using System;

using BRARIMEX.Syntax;
using BRARIMEX.ServiceLocation.Syntax;

namespace Brineria.MVCS
{
    public interface IEventBindingToSyntax :
		IBindingToSyntax
    {
		IBindingDispose ToAction(Action action);
        IBindingDispose ToAction(Action<IEvent> action);

        IBindingDispose ToCommand(ICommand command);
        IBindingDispose ToCommand(IEventCommand command);
    }
}
