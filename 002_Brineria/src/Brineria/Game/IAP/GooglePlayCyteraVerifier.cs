/*
 * Google Play form of the Android verifier. RunVerification fills a reusable dictionary with a
 * platform tag, the app's bundle identifier, the signed purchase data and its signature, then
 * hands it to IAPAndroidBinder.VerifyPurchase. The answer comes back through the inherited
 * OnVerifyComplete.
 */
using UnityEngine;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using Brineria.MVCS;
using System;
using System.Collections.Generic;
using BRARIMEX.IO;
using NotImplementedException = System.NotImplementedException;

namespace Brineria.Game.IAP
{
    public class GooglePlayCyteraVerifier : AndroidCyteraVerifier
    {
        const string 
            PLATFORM = "googlePlayV3"
            , PLATFORM_KEY = "platform"
            , APP_ID_KEY = "appid"
            , SIGNED_DATA_KEY = "signedData"
            , SIGNATURE_KEY = "signature"
        ;

        protected readonly Dictionary<string, object> objectData;

        public GooglePlayCyteraVerifier() 
        {
            // Keys compare case-insensitively, and the same dictionary instance is reused for
            // every verification.
            this.objectData = new Dictionary<string, object>(
                StringComparer.OrdinalIgnoreCase
            );
        }

        protected override void RunVerification(IStoreProduct product, IStoreTransaction transaction)
        {
            if (Application.isEditor || Application.platform != RuntimePlatform.Android) {
                throw new NotImplementedException();
            }

            // Clearing first is required because Dictionary.Add throws on a key that already
            // exists, which would happen on the second verification.
            this.objectData.Clear();
            this.objectData.Add(PLATFORM_KEY, PLATFORM);
            this.objectData.Add(APP_ID_KEY, Application.bundleIdentifier);
            // Data and Signature come from GooglePlayStore.CreateTransaction as the purchase's
            // originalJson and signature.
            this.objectData.Add(SIGNED_DATA_KEY, transaction.Data);
            this.objectData.Add(SIGNATURE_KEY, transaction.Signature);

            IAPAndroidBinder.VerifyPurchase(this.objectData);
        }
    }
}
