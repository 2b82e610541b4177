/*
 * Unwraps an IFocusProxy to its FocusElement; null stays null and other objects pass through
 * unchanged.
 */
namespace Brineria
{
    public static class FocusTools
    {
        public static object GetProxyFocus(object focusObject)
        {
            if (focusObject == null) { return null; }

            var proxyFocus = focusObject as IFocusProxy;
            return (proxyFocus != null) ? proxyFocus.FocusElement : focusObject;
        }
    }
}
