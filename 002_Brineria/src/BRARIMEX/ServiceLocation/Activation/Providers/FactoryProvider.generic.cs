/*
 * Does the same per-call creation and injection as FactoryProvider, but with the type fixed by T
 * and no mutable state, so the single Default instance can be shared.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public sealed class FactoryProvider<T> : IProvider
    {
        public static readonly FactoryProvider<T> Default = new FactoryProvider<T>();

        public Type Type
        {
            get { return typeof(T); }
        }

        public object Resolve(IActivationContext context)
        {
            object instance = Factory.Create(typeof(T), true);
            if (instance == null)
            {
                return null;
            }

            if (context != null)
            {
                context.ApplyInjections(instance);
            }

            return instance;
        }
    }
}
