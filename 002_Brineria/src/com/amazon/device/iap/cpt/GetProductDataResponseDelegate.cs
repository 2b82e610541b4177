/*
 * Callback type taking a GetProductDataResponse, passed under the parameter name eventName.
 */
namespace com.amazon.device.iap.cpt
{
	public delegate void GetProductDataResponseDelegate (GetProductDataResponse eventName);
}
