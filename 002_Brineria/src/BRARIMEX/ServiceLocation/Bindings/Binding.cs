/*
 * Fluent builder for one service registration in an IBindingContainer. A caller picks one target
 * with ToSelf, ToType, ToFactory or ToConstant, each of which creates the matching provider, and
 * may add a name and singleton scope. The first change that calls NotifyUpdate adds the binding to
 * its container, and later changes report updates. Dispose removes the binding and disposes its
 * provider.
 */
using System;
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX.ServiceLocation.Activation.Providers;
using BRARIMEX.ServiceLocation.Syntax;
using BRARIMEX.Syntax;

namespace BRARIMEX.ServiceLocation.Bindings
{
    public class Binding : TinyDisposableObject, IDisposable, IBinding, IBindingDispose, IBindingScopeSyntax, IBindingToSyntax, IBindingWithSyntax, IFluentSyntax
    {
        /// <summary>
        /// False until the first NotifyUpdate and again after Dispose; it decides whether the
        /// container gets AddBinding or NotifyUpdate.
        /// </summary>
        protected bool active;

        protected string name;
        protected Type serviceType; // Interface
        protected IProvider provider;
        protected IBindingContainer container;

        public Binding(IBindingContainer container, Type serviceType)
        {
            this.container = container;
            this.serviceType = serviceType;
        }

        public string Name
        {
            get { return name; }
        }

        public Type Type
        {
            get { return serviceType; }
        }

        public object Provider
        {
            get { return provider; }
        }

        public IBindingScopeSyntax ToSelf()
        {
            return ToType(serviceType);
        }

        public IBindingScopeSyntax ToType(Type implementation)
        {
            if (implementation == null)
            {
                throw new ArgumentNullException("implementation");
            }

            // Rejects implementations that cannot be assigned to the service type.
            if (!this.serviceType.IsAssignableFrom(implementation))
            {
                // Example: a service type of IDisposable with MemoryStream as the implementation
                // passes, while string fails the check and this line throws.
                throw new ArgumentException(String.Format("Type {0} does not implement {1}!", implementation, this.serviceType));
            }

            SetProvider(new FactoryProvider(implementation));
            return this;
        }

        public IBindingScopeSyntax ToFactory(Func<object> factory)
        {
            return ToAnyFactory(factory);
        }

        public IBindingScopeSyntax ToFactory(Func<IActivationContext, object> factory)
        {
            return ToAnyFactory(factory);
        }

        public IBindingScopeSyntax ToConstant(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The check uses the value's runtime type, so a value held in an object variable is
            // accepted when its actual type matches.
            if (!this.serviceType.IsInstanceOfType(value))
            {
                throw new ArgumentException(String.Format("Value with type {0} does not implement type {1}!", value.GetType(), this.serviceType));
            }

            SetProvider(new ConstantProvider(value));
            return this;
        }

        /// <summary>
        /// Setting the same name again returns without notifying. If this runs before a To* method,
        /// it is what adds the binding, and the later SetProvider then reports an update instead of
        /// adding the binding twice.
        /// </summary>
        public IBindingWithSyntax WithName(string value)
        {
            if (String.Equals(this.name, value))
            {
                return this;
            }

            this.name = value;
            this.NotifyUpdate();
            return this;
        }

        /// <summary>
        /// Must follow a To* call, because with no provider yet SingletonProvider's constructor
        /// throws ArgumentNullException. Constants are already single instances, and an existing
        /// SingletonProvider is not wrapped twice.
        /// </summary>
        public IBindingWithSyntax AsSingleton()
        {
            if (this.provider != null)
            {
                if (this.provider is ConstantProvider)
                {
                    return this;
                }

                if (this.provider is SingletonProvider)
                {
                    return this;
                }
            }

            this.provider = new SingletonProvider(this.provider);
            return this;
        }

        protected IBindingScopeSyntax ToAnyFactory(object factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // The factory's result is not checked against serviceType here, unlike the checks in
            // ToType and ToConstant.
            SetProvider(new FuncProvider(this.serviceType, factory));
            return this;
        }

        protected void SetProvider(IProvider value)
        {
            if (provider != null)
            {
                // A binding takes one provider for its lifetime, so a second To* call throws here.
                throw new InvalidProgramException("You can't bind to multiply providers!");
            }

            this.provider = value;
            this.NotifyUpdate();
        }

        protected void NotifyUpdate()
        {
            if (this.active)
            {
                this.container.NotifyUpdate(this);
            }
            else
            {
                this.container.AddBinding(this);
            }

            this.active = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }

            this.active = false;
            // Removes the binding from its container before the container reference is dropped;
            // the provider is disposed last.
            this.container.RemoveBinding(this);
            this.container = null;

            if (Disposer.Dispose(this.provider))
            {
                this.provider = null;
            }
        }
    }
}
