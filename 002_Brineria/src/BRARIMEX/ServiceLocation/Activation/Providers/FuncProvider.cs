/*
 * Provider that resolves by calling a stored factory delegate, which either takes no arguments or
 * takes an activation context. SetFactory stores the delegate with a tag naming its shape, and
 * Resolve switches on that tag to cast and call it.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public class FuncProvider : IProvider
    {
        protected const byte FUNC_FACTORY = 1;
        protected const byte CONTEXT_FUNC_FACTORY = 2;

        protected Type type;
        protected object factory;
        /// <summary>
        /// Stays 0 until a factory is set, and is byte.MaxValue for an unrecognised object; Resolve
        /// throws InvalidOperationException in both cases.
        /// </summary>
        protected byte factoryType;
        protected IActivationContext context;

        public FuncProvider(Type type)
        {
            this.type = type;
        }

        public FuncProvider(Type type, object factory)
        {
            this.type = type;
            SetFactory(factory);
        }

        public FuncProvider(Type type, object factory, IActivationContext context)
        {
            this.type = type;
            this.context = context;
            SetFactory(factory);
        }

        public Type Type
        {
            get { return type; }
        }

        public object Resolve(IActivationContext activation)
        {
            switch (factoryType)
            {
                case FUNC_FACTORY:
                    return (factory as Func<object>)();

                case CONTEXT_FUNC_FACTORY:
                    // The context passed to Resolve wins; the one given to the constructor is used
                    // only when that argument is null.
                    return (factory as Func<IActivationContext, object>)(activation ?? context);

                default:
                    throw new InvalidOperationException("Unknown type of factory function: " + factory);
            }
        }

        public bool SetFactory(Func<object> func)
        {
            return SetFactory(func, FUNC_FACTORY);
        }

        public bool SetFactory(Func<IActivationContext, object> func)
        {
            return SetFactory(func, CONTEXT_FUNC_FACTORY);
        }

        public bool SetFactory(object func)
        {
            // Func<out TResult> is covariant, so a Func<string> also passes this check and is
            // tagged FUNC_FACTORY.
            if (func is Func<object>)
            {
                return SetFactory(func, FUNC_FACTORY);
            }

            if (func is Func<IActivationContext, object>)
            {
                return SetFactory(func, CONTEXT_FUNC_FACTORY);
            }

            return SetFactory(func, byte.MaxValue);
        }

        private bool SetFactory(object func, byte funcType)
        {
            // Uses a reference comparison. A null func on a fresh provider matches the null field
            // and returns false, which leaves the tag at 0.
            if (this.factory == func)
            {
                return false;
            }

            this.factory = func;
            this.factoryType = funcType;
            return true;
        }
    }
}
