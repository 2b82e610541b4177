// Stand-in for Prime31 Google In-App Billing: billing answers unpaid, nothing reaches the network.
namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			purchased,
			canceled,
			refunded
		}

		public string orderId;
		public string productId;
		public long purchaseTime;
		public GooglePurchaseState purchaseState;
		public string originalJson;
		public string signature;

		public override string ToString()
		{
			return string.Format("<GooglePurchase> orderId: {0}, productId: {1}, purchaseState: {2}", orderId, productId, purchaseState);
		}
	}
}
