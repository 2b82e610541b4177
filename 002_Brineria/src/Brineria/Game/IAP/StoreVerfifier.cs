/*
 * Keeps one pending verification future per transaction ID and lets subclasses settle it. Verify
 * creates or reuses the future, then calls the platform-specific RunVerification. Subclasses later
 * call NotifyComplete or NotifyError, which remove the future from the map and then resolve or
 * reject it. Transaction IDs are compared without regard to case.
 */
using System;
using System.Collections.Generic;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using BRARIMEX;
using Brineria.Game.IAP;
using Promises;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.IAP
{
	/// <summary>
	/// Class that verify transaction on IAP platform service
	/// </summary>
	public abstract class StoreVerfifier : IStoreVerifier, IService
	{
		public static readonly IAPEnvironment Environemnt = IAPEnvironment.PROD;

		/// <summary>
		/// Pending futures keyed by transaction ID. An entry lives from RequirePromise until
		/// DequeuePromise removes it.
		/// </summary>
		protected readonly Dictionary<string, Future<TransactionVerifyResult>> promises;

		protected StoreVerfifier()
		{
			promises = new Dictionary<string, Future<TransactionVerifyResult>>(StringComparer.OrdinalIgnoreCase);
		}

		public IFuture<TransactionVerifyResult> Verify(IStoreProduct product, IStoreTransaction transaction)
		{
			try
			{
				// A second Verify for an ID that is still pending gets the same future, and
				// RunVerification runs again.
				var promice = RequirePromise(transaction.ID);
				RunVerification(product, transaction);
				// If RunVerification settles synchronously, the returned future is already
				// resolved or rejected.
				return promice ?? Promise.Reject<TransactionVerifyResult>(new ArgumentException("Transaction ID is empty"));
			}
			catch (Exception ex)
			{
				// A throw from RunVerification removes and rejects the pending future, so callers
				// see the error through it. A null transaction fails before any future exists and
				// gets a fresh rejected one.
				Future<TransactionVerifyResult> reject = null;
				if (transaction != null)
				{
					reject = DequeuePromise(transaction.ID);
					if( reject != null )
					{
						reject.Reject(ex);
					}
				}
				return reject ?? Promise.Reject< TransactionVerifyResult>(ex);
			}
		}

		protected abstract void RunVerification(IStoreProduct product, IStoreTransaction transaction);

		/// <summary>
		/// Calls for an unknown or already settled ID do nothing.
		/// </summary>
		protected void NotifyError(string transactionID, object error)
		{
			var revert = DequeuePromise(transactionID);
			if (revert != null)
			{
				revert.Reject(error);
			}
		}

		protected void NotifyComplete(TransactionVerifyResult result)
		{
			var revert = DequeuePromise(result.transactionID);
			if (revert != null)
			{
				revert.Resolve(result);
			}
		}

		/// <summary>
		/// Returns null for a null or empty ID; Verify then returns a rejected future.
		/// </summary>
		protected Future<TransactionVerifyResult> RequirePromise(string transactionID)
		{
			if (String.IsNullOrEmpty(transactionID))
			{
				return null;
			}
			Future<TransactionVerifyResult> result = null;
			if (promises.TryGetValue(transactionID, out result))
			{
				return result;
			}

			result = Promise.Create<TransactionVerifyResult>();
			promises[transactionID] = result;
			return result;
		}

		protected Future<TransactionVerifyResult> DequeuePromise(string transactionID)
		{
			if (String.IsNullOrEmpty(transactionID))
			{
				return null;
			}

			Future<TransactionVerifyResult> result;
			if (promises.TryGetValue(transactionID, out result) == false)
			{
				return null;
			}

			promises.Remove(transactionID);
			return result;
		}
	}
}
