/*
 * Callback type taking a GetUserDataResponse, passed under the parameter name eventName.
 */
namespace com.amazon.device.iap.cpt
{
	public delegate void GetUserDataResponseDelegate (GetUserDataResponse eventName);
}
