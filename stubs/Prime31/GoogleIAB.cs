// Stand-in for Prime31 Google In-App Billing: billing answers unpaid, nothing reaches the network.
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// Billing is supported, but the store knows no product and owns no purchase: every purchase is
	/// cancelled by the user and every consume fails, so nothing is ever paid for. Answers arrive
	/// through GoogleIABManager's events during the call.
	/// </summary>
	public static class GoogleIAB
	{
		private static bool initialized;

		public static void init(string publicKey)
		{
			initialized = true;
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
		}

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku)
		{
			if (!initialized)
			{
				GoogleIABManager.RaisePurchaseFailed("Billing is not initialized", (int)APIStatusCode.BILLING_UNAVAILABLE);
				return;
			}
			GoogleIABManager.RaisePurchaseFailed("User canceled", (int)APIStatusCode.USER_CANCELED);
		}

		public static void consumeProduct(string sku)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
		}
	}
}
