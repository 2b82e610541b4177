/*
 * Combines service location, activation, binding syntax and event handling into one context, plus
 * two Injection overloads, one for injectable objects and one for providers.
 */
using System;
using BRARIMEX.Syntax;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Syntax;
using BRARIMEX.ServiceLocation.Activation;

namespace Brineria.MVCS
{
    public interface IContext :
        System.IServiceProvider,
		IActivationContext,
        IServiceLocator,
        IBindingSyntax,
        IEventContainer,
        IEventDispatcher
    {
		void Injection(IInjectable injectable);
        void Injection(IProvider factory);
    }
}
