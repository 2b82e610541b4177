/*
 * Callback type taking a PurchaseResponse, passed under the parameter name eventName.
 */
namespace com.amazon.device.iap.cpt
{
	public delegate void PurchaseResponseDelegate (PurchaseResponse eventName);
}
