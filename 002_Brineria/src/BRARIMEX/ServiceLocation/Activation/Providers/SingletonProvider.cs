/*
 * Provider that wraps another provider and keeps the first non-null result it resolves, returning
 * that result on later calls.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public class SingletonProvider : IDisposable, IProvider
    {
        protected IProvider proxy;
        protected object instance;

        public SingletonProvider(IProvider proxy)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy");
            }

            this.proxy = proxy;
        }

        public Type Type
        {
            get { return this.proxy != null ? this.proxy.Type : null; }
        }

        public object Resolve(IActivationContext context)
        {
            // A null result is not kept, so the next call asks the wrapped provider again. Only
            // the first successful call's context reaches the wrapped provider.
            if (this.instance != null)
            {
                return this.instance;
            }

            if (this.proxy == null)
            {
                return null;
            }

            this.instance = this.proxy.Resolve(context);
            return this.instance;
        }

        /// <summary>
        /// Disposes the cached instance before the wrapped provider. The provider reference is
        /// cleared only when Disposer returns true.
        /// </summary>
        public void Dispose()
        {
            Disposer.Dispose(ref this.instance);
            if (Disposer.Dispose(this.proxy))
            {
                this.proxy = null;
            }
        }
    }
}
