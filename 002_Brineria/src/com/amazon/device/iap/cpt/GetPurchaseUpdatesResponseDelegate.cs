/*
 * Callback type taking a GetPurchaseUpdatesResponse, passed under the parameter name eventName.
 */
namespace com.amazon.device.iap.cpt
{
	public delegate void GetPurchaseUpdatesResponseDelegate (GetPurchaseUpdatesResponse eventName);
}
