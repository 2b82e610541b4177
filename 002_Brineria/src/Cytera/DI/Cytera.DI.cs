/*
 * Routes in-app purchase setup and receipt verification to a platform-specific binder, chosen at
 * run time from Application.platform. On Android, Init starts the Java plugin. On iOS, Init only
 * stores the environment name that later travels with each receipt to the native verifier, so Init
 * must run before VerifyPurchase there. StoreKitWrapper forwards product queries and purchases to
 * StoreKitBinding on iOS and does nothing on Android. VerificationResult turns a JSON reply string
 * into a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Cytera.Manimal.Json;
using Cytera.DI.IAPFramework;

namespace Cytera.DI {
    public class InAppPurchase {

        /// <summary>
        /// Environment name passed with every iOS verification; it stays null until Init runs on
        /// iOS.
        /// </summary>
        private static string urlEnvironment;

        public InAppPurchase() {}

        public static bool EnableDebugLogging {
            // On any other platform, such as the editor, setting the flag has no effect.
            set {
                if(Application.platform == RuntimePlatform.IPhonePlayer){
                    IAPiOSBinder.debugLogging = value;
                }   else if(Application.platform == RuntimePlatform.Android){
                    IAPAndroidBinder.debugLogging = value;
                }
            }
        }

        /// <summary>
        /// The one-argument form uses the production environment on both platforms.
        /// </summary>
        public static void Init(string gameObjectName){
            if(Application.platform == RuntimePlatform.Android){
                IAPAndroidBinder.Init(gameObjectName);
            } else if(Application.platform == RuntimePlatform.IPhonePlayer){
                urlEnvironment = IAPEnvironment.PROD.ToString();
            }
        }

        public static void Init(string gameObjectName, IAPEnvironment environment){
            if(Application.platform == RuntimePlatform.Android){
                IAPAndroidBinder.Init(gameObjectName,environment);
            } else if(Application.platform == RuntimePlatform.IPhonePlayer){
                urlEnvironment = environment.ToString();
            }
        }

        /*
         * iOS receipts only
         */ 
        public static void VerifyPurchase(byte[] receipt, string productID, string transactionID, ReceiptVerificationCompletionHandler completionHandler) {
            // urlEnvironment is whatever the last iOS Init stored, or null if Init has not run.
            IAPiOSBinder.verifyPurchaseWithAction(receipt, productID, transactionID, urlEnvironment, completionHandler);
        }
        
        /*
         * Android receipts only.
         */ 
        public static void VerifyPurchase(Dictionary<string, object> purchaseData) {
           IAPAndroidBinder.VerifyPurchase(purchaseData);
        }        

        /// <summary>
        /// Returns null when the parser throws JsonDeserializationException. A reply whose top
        /// level is not a JSON object instead fails the cast with InvalidCastException, which is
        /// not caught here.
        /// </summary>
        public static IDictionary<string, object> VerificationResult(string nativeVerificationResponse) {

            IDictionary<string, object> results;

            try{
                JsonParser parser = new JsonParser(nativeVerificationResponse);
                results = (IDictionary<string, object>)parser.Parse();
                
            }catch (JsonDeserializationException ex){
                Debug.Log("JSON deserialization exception thrown: " + ex.ToString());
                return null;
            }

            return results;
        }
    }
    
    public class StoreKitWrapper {

        public StoreKitWrapper() {}
        
        /*
         * Mandatory on iOS
         */
        public static void RequestProductsWithAction(HashSet<string> set, ProductsRequestCompletionHandler processProducts) {
            // On any platform but iOS no call is made, so processProducts is never invoked by this
            // method.
            if(Application.platform == RuntimePlatform.IPhonePlayer){
                StoreKitBinding.requestProductsWithAction(set, processProducts);
            }   else if(Application.platform == RuntimePlatform.Android){
                
            }
        }
        
        /*
         * Mandatory on iOS
         */
        public static void UserBuysProductWithAction(string user, string productIdentifier, BuyProductCompletionHandler completionHandler) {
            // As with product requests, completionHandler is only passed on when running on iOS.
            if(Application.platform == RuntimePlatform.IPhonePlayer){
                StoreKitBinding.userBuysProductWithAction(user, productIdentifier, completionHandler);
            }   else if(Application.platform == RuntimePlatform.Android){
                
            }
        }
    }
}
