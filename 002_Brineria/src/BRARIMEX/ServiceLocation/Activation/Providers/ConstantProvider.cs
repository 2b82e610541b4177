/*
 * Provider that resolves to one stored object and ignores the activation context. Type reports
 * that object's runtime type, or null when it holds null. SetConstant swaps the object using a
 * reference comparison, and Dispose hands the object to Disposer.
 */
using System;

namespace BRARIMEX.ServiceLocation.Activation.Providers
{
    public class ConstantProvider : IDisposable, IProvider
    {
        protected object constant;

        public ConstantProvider(object constant)
        {
            this.constant = constant;
        }

        public Type Type
        {
            get { return this.constant != null ? this.constant.GetType() : null; }
        }

        public object Resolve(IActivationContext context)
        {
            return this.constant;
        }

        public bool SetConstant(object value)
        {
            if (this.constant == value)
            {
                return false;
            }

            this.constant = value;
            return true;
        }

        public void Dispose()
        {
            Disposer.Dispose(ref this.constant);
        }
    }
}
