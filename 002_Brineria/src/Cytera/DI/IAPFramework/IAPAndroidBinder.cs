/*
 * Wraps a Java in-app purchase plugin for Android through Unity's JNI bridge. Init fetches the
 * current activity and the plugin singleton once and caches both in static fields. VerifyPurchase
 * then serializes the purchase dictionary to JSON and hands the string to the plugin, so it does
 * nothing until Init has produced a plugin. Logging is gated by the debugLogging flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cytera.Manimal.Json;

namespace Cytera.DI.IAPFramework {
    public class IAPAndroidBinder {

        public delegate void Callback(String responseFromLibrary);

        private static AndroidJavaObject _iapPlugin;
        private static AndroidJavaObject playerActivityContext;
        public static bool debugLogging = false;
        
        public static void Init(string gameObjectName){
            Log("using default Init method, it defaults to using the production environment");
            Init(gameObjectName, IAPEnvironment.PROD);
        }

        public static void Init(string gameObjectName, IAPEnvironment environment){

            // only run the init method once
            if(playerActivityContext == null || _iapPlugin == null){
                // The using blocks dispose only the Java class handles; the object references they
                // return stay in the static fields.
                using (AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                    playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
                using (AndroidJavaClass pluginClass  = new AndroidJavaClass("com.dismo.IapPlugin")) {
                    if (pluginClass != null) {
                        _iapPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
                        if(_iapPlugin!=null){
                            _iapPlugin.Call("init", playerActivityContext, gameObjectName);
                            _iapPlugin.Call("setEnvironment", environment.ToString());
                        }   else    {
                            Log("IAPPlugin is null");
                        }
                    }
                }
            }
            
            // This runs on every call, including repeats, so logging that was turned on before
            // Init is switched off again.
            debugLogging = false;

        }

        public static void VerifyPurchase(Dictionary<String,object> purchaseData){
            // With no plugin cached, the purchase data is dropped without any log.
            if(_iapPlugin!=null){
                var purchaseJSONStr = GetStringFromDictionary( purchaseData );
                _iapPlugin.Call( "elvofenVerifyReceipt", purchaseJSONStr );
            }
        }

        protected static void Log(string message){
            if(debugLogging){
                Debug.Log(message);
            }    
        }

        /// <summary>
        /// A null dictionary yields an empty string, which is still logged and returned.
        /// </summary>
        protected static string GetStringFromDictionary( Dictionary<string,object> dictData ){
            var dictStr = string.Empty;
            if( dictData != null ){
                var gen = new JsonGenerator();
                dictStr = gen.Generate( dictData );
            }
            Log("jsonStr -> " + dictStr );
            return dictStr;
        }
    }
}
