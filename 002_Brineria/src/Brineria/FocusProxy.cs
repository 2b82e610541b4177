/*
 * Wraps an arbitrary non-null object so it can take part in focus scopes, exposing it through
 * FocusElement. The constructor checks once whether the wrapped object is an IFocusRule or
 * IFocusReceiver and keeps both casts. Focus checks ask the FocusObject base first and then the
 * rule. Notifications run the base handler before forwarding to the receiver.
 */
namespace Brineria
{
    public class FocusProxy : FocusObject, IFocusProxy
    {
        protected object proxy;
        protected IFocusReceiver focusReceiver;
        protected IFocusRule focusRule;

        public FocusProxy(object proxy)
        {
            if (proxy == null) {
                throw new System.ArgumentNullException("proxy");
            }

            this.proxy = proxy;
            focusRule = proxy as IFocusRule;
            focusReceiver = proxy as IFocusReceiver;
        }

        public object FocusElement { get { return proxy; } }



        public override bool CanGetFocus(FocusScope scope)
        {
            if (!base.CanGetFocus(scope)) { return false; }
            // An object without IFocusRule adds no rule of its own, so only the base result
            // counts.
            return focusRule == null || focusRule.CanGetFocus(scope);
        }

        public override bool CanLoseFocus(FocusScope scope, object other)
        {
            if (!base.CanLoseFocus(scope, other)) { return false; }
            return focusRule == null || focusRule.CanLoseFocus(scope, other);
        }

        protected override void GotFocus(FocusScope scope)
        {
            base.GotFocus(scope);
            if (focusReceiver != null) { focusReceiver.GotFocus(scope); }
        }

        protected override void LostFocus(FocusScope scope)
        {
            base.LostFocus(scope);
            if (focusReceiver != null) { focusReceiver.LostFocus(scope); }
        }



        public override string ToString()
        {
            return (proxy != null)
                ? proxy.ToString()
                : base.ToString();
        }
    }
}
