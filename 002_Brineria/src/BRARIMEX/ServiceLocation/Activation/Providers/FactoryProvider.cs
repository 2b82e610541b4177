/*
 * Provider that builds a new instance of a stored type on every Resolve through Factory.Create,
 * then lets a non-null context apply its injections to that instance.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public class FactoryProvider : IProvider
    {
        protected Type type;

        public FactoryProvider(Type type)
        {
            this.type = type;
        }

        public Type Type
        {
            get { return type; }
        }

        public object Resolve(IActivationContext context)
        {
            object instance = Factory.Create(type, true);
            // A null from the factory is returned as it is, with no injection attempted.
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

        /// <summary>
        /// Uses a reference comparison; the new type applies to later Resolve calls only.
        /// </summary>
        public bool SetType(Type value)
        {
            if (this.type == value)
            {
                return false;
            }

            this.type = value;
            return true;
        }
    }
}
