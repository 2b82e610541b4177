// Stand-in for the Amazon In-App Purchasing Unity plug-in (com.amazon.device.iap.cpt), plain.
namespace com.amazon.device.iap.cpt
{
	public sealed class GetProductDataResponse
	{
	}
}
