/*
 * Provider that reports a service type but resolves to null for any context.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public sealed class EmptyProvider : IProvider
    {
        public EmptyProvider(Type type)
        {
            this.Type = type;
        }

        public Type Type
        {
            get; private set;
        }

        public object Resolve(IActivationContext context)
        {
            return null;
        }
    }
}
