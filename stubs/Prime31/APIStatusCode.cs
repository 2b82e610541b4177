// Stand-in for Prime31 Google In-App Billing: billing answers unpaid, nothing reaches the network.
namespace Prime31
{
	/// <summary>
	/// The response codes passed with purchaseFailedEvent.
	/// </summary>
	public enum APIStatusCode
	{
		USER_CANCELED = 1,
		BILLING_UNAVAILABLE = 3,
		ITEM_ALREADY_OWNED = 7
	}
}
