// Stand-in for Prime31 Google In-App Billing: billing answers unpaid, nothing reaches the network.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public string priceCurrencyCode;
	}
}
