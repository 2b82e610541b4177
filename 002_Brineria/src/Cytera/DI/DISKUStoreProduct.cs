/*
 * Types for a store purchase bridge: completion callbacks for buying, product requests and receipt
 * verification, an environment enum and a product record.
 */
using System.Collections.Generic;
namespace Cytera.DI
{
	public delegate void BuyProductCompletionHandler(bool success, byte[] receiptData, string productID, string transactionID, string errorDescription, string errorDetails);

	public enum IAPEnvironment
	{
		DEVELOPMENT,
		LOCAL,
		QA,
		STAGE,
		STAGE_CELL,
		PROD,
		GAE_NP,
		GAE_INT,
		GAE_QA,
		GAE_PROD
	}
	public delegate void ProductsRequestCompletionHandler(bool success, List<SKProduct> products, List<string> invalidProducts);

	public delegate void ReceiptVerificationCompletionHandler(bool success, int code, string name, string message, string transactionID);

	public struct SKProduct
	{
		public string localizedDescription;

		public string localizedTitle;

		public double price;

		public string productIdentifier;

		public bool downloadable;

		/// <summary>
		/// Element count is carried separately in downloadContentLengths_len.
		/// </summary>
		public ulong[] downloadContentLengths;

		public ulong downloadContentLengths_len;

		public string downloadContentVersion;
	}
}
