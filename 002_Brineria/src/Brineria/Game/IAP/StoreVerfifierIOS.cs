/*
 * Verifies App Store purchases through IAPiOSBinder. RunVerification decodes the base64 receipt
 * and passes it on with the product and transaction IDs. The OnVerifyComplete callback builds a
 * TransactionVerifyResult and settles the future for the transaction ID it reports.
 */
using System;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using Promises;
using BRARIMEX;
using Brineria.Game.IAP;
using Brineria.MVCS;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brineria.Game.IAP
{
	public class StoreVerfifierIOS : StoreVerfifier, IInitializingService
	{
		protected readonly string environemnt;
		/// <summary>
		/// Created once in the constructor and passed on every request, so each call reuses the
		/// same delegate.
		/// </summary>
		protected readonly ReceiptVerificationCompletionHandler verificationCompletion;

		public StoreVerfifierIOS() : base()
		{
			environemnt = StoreVerfifier.Environemnt.ToString();
			verificationCompletion = OnVerifyComplete;
		}

		protected override void RunVerification(IStoreProduct product, IStoreTransaction transaction)
		{
			if (Application.isEditor)
			{
				throw new NotSupportedException();
			}
			else if (Application.platform != RuntimePlatform.IPhonePlayer)
			{
				throw new NotSupportedException();
			}

			var productID = transaction.ProductID;
			var transactionID = transaction.ID;
			// A malformed receipt throws FormatException here, which the base Verify reports as a
			// rejected future.
			var receipt = Convert.FromBase64String(transaction.Receipt);

			IAPiOSBinder.verifyPurchaseWithAction(receipt, productID, transactionID, environemnt, verificationCompletion);
		}

		public void AfterPropertiesSet(IContext context)
		{
			InAppPurchase.Init(null, StoreVerfifier.Environemnt);
		}

		private void OnVerifyComplete(bool success, int code, string name, string message, string transactionID)
		{
			NotifyComplete(new TransactionVerifyResult()
			{
				success = success,
				code = code,
				name = name,
				message = message,
				transactionID = transactionID
			});
		}
	}
}
