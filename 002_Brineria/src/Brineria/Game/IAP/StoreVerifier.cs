/*
 * Keeps one pending future per transaction ID. Verify creates or reuses it and runs the subclass's
 * RunVerification, and the subclass reports back through NotifyComplete or NotifyError. Those
 * remove the entry and settle its future, so each future settles once and a later report for the
 * same ID is ignored.
 */
using System;
using System.Collections.Generic;
using Cytera.DI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.IAP
{
    /// <summary>
    /// Server-side transaction verification service reports <see cref="TransactionVerifyResult"/> as a result of processing.
    /// </summary>
    /// <seealso cref="Moana.Game.IAP.StoreService"/>
    public abstract class StoreVerifier : DisposableObject, IStoreVerifier
    {
        /// <summary>
        /// Static and readonly, so every verifier reads the same environment value.
        /// </summary>
        public static readonly IAPEnvironment Environemnt = IAPEnvironment.PROD;

        /// <summary>
        /// Holds the last transaction handed to Verify, set even when verification then fails.
        /// </summary>
        protected IStoreTransaction prevTransaction;
        protected readonly Dictionary<string, Future<TransactionVerifyResult>> promises;
        
        protected StoreVerifier()
        {
            // Keys ignore case, so IDs "AbC" and "abc" share one pending future.
            promises = new Dictionary<string, Future<TransactionVerifyResult>>(StringComparer.OrdinalIgnoreCase);
        }

        public IFuture<TransactionVerifyResult> Verify(IStoreProduct product, IStoreTransaction transaction)
        {
            try
            {
                prevTransaction = transaction;
                // A repeat call for an ID still pending reuses its promise, but verification runs
                // again; an empty ID gives a rejected result.
                var result = RequirePromise(transaction.ID);
                RunVerification(product, transaction);
                return result ?? Promise.Reject<TransactionVerifyResult>(new ArgumentException("Transaction ID is empty"));
            }
            catch (Exception error)
            {
                // A null transaction throws at transaction.ID inside the try and ends here with a
                // fresh rejected future. Otherwise any pending future for the ID is removed and
                // rejected with the error.
                Future<TransactionVerifyResult> failure = null;
                if (transaction != null)
                {
                    failure = DequeuePromise(transaction.ID);
                    if (failure != null)
                        failure.Reject(error);
                }

                return failure ?? Promise.Reject<TransactionVerifyResult>(error);
            }
        }

        /// <summary>
        /// Unknown IDs, or IDs already settled, are ignored.
        /// </summary>
        protected void NotifyError(string transactionID, object error)
        {
            var promise = DequeuePromise(transactionID);
            if (promise != null)
                promise.Reject(error);
        }

        /// <summary>
        /// Matched by result.transactionID, which has to equal the ID Verify was called with, case
        /// aside.
        /// </summary>
        protected void NotifyComplete(TransactionVerifyResult result)
        {
            var promise = DequeuePromise(result.transactionID);
            if (promise != null)
                promise.Resolve(result);
        }

        /// <summary>
        /// Returns null for an empty ID; Verify then hands back a rejected future.
        /// </summary>
        protected Future<TransactionVerifyResult> RequirePromise(string transactionID)
        {
            if (string.IsNullOrEmpty(transactionID))
                return null;

            Future<TransactionVerifyResult> promise;
            if (promises.TryGetValue(transactionID, out promise))
                return promise;
            promise = Promise.Create<TransactionVerifyResult>();
            promises[transactionID] = promise;
            return promise;
        }

        /// <summary>
        /// Removing the entry means a settled future is never handed out again; the next Verify for
        /// that ID creates a new one.
        /// </summary>
        protected Future<TransactionVerifyResult> DequeuePromise(string transactionID)
        {
            if (string.IsNullOrEmpty(transactionID))
                return null;

            Future<TransactionVerifyResult> promise;
            if (!promises.TryGetValue(transactionID, out promise))
                return null;
            promises.Remove(transactionID);
            return promise;
        }

        /// <summary>
        /// Must eventually call NotifyComplete or NotifyError with the transaction's ID, or its
        /// future stays pending in the dictionary.
        /// </summary>
        protected abstract void RunVerification(IStoreProduct product, IStoreTransaction transaction);
    }
}
