/*
 * Sends an iOS receipt to a native verification routine and relays the native reply to a managed
 * handler. verifyPurchaseWithAction copies the receipt bytes into unmanaged memory, stores the
 * caller's handler in a static field and passes the static VerificationCallback to native code as
 * a function pointer. When native code calls back, VerificationCallback forwards to whichever
 * handler was stored last, so overlapping verifications share one handler.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Cytera.DI.IAPFramework;

namespace Cytera.DI.IAPFramework {

    /// <summary>
    /// The attribute name matches the one Mono and IL2CPP look for on static methods that native
    /// code calls back into during ahead-of-time builds.
    /// </summary>
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        private Type type;
        public MonoPInvokeCallbackAttribute(Type t) { type = t; }
    }

    public class IAPiOSBinder {
        // This delegate signature must match the native [UnityInterface cs] methods.
        protected delegate void ManagedVerificationCompletionHandler([MarshalAs(UnmanagedType.U1)] bool success, int statusCode, string name, string message, string transactionID);
        
//iOS functions
        [MonoPInvokeCallback (typeof (ManagedVerificationCompletionHandler))]
        public static void VerificationCallback(bool success, int statusCode, string name, string message, string transactionID){
            // With no handler stored, the native reply is discarded.
            if(verificationCompletionHandler != null){
                verificationCompletionHandler(success, statusCode, name, message, transactionID);
            }
        }
        
        /// <summary>
        /// "__Internal" binds to symbols linked statically into the iOS player rather than to a
        /// separate library.
        /// </summary>
        [DllImport("__Internal")]
        protected static extern void _iOSDIVerifyPurchase(IntPtr receiptData, uint receiptDataLength, string productID, string transactionID, string urlEnvironment, [MarshalAs (UnmanagedType.FunctionPtr)] ManagedVerificationCompletionHandler completionHandler);

        [DllImport ("__Internal")]
        protected static extern void _iOSEnableDebugging(bool value);

        /// <summary>
        /// The property is write-only; each assignment goes straight to native code and keeps no
        /// managed copy.
        /// </summary>
        public static bool debugLogging{
            set{
                _iOSEnableDebugging (value);
            }
        }
       
        private static ReceiptVerificationCompletionHandler verificationCompletionHandler;

        // Holds the delegate passed to native code so it stays alive until the reply arrives.
        private static ManagedVerificationCompletionHandler nativeVerificationHandler;
        
        public static void verifyPurchaseWithAction(byte[] receipt, string productID, string transactionID, string urlEnvironment, ReceiptVerificationCompletionHandler completionHandler){            
            // This replaces any earlier handler, so every later native reply is delivered here.
            verificationCompletionHandler = completionHandler;
            
            ManagedVerificationCompletionHandler verificationHandler = VerificationCallback;
            nativeVerificationHandler = verificationHandler;
            
            // The buffer lives only until the native call returns and is freed right after it.
            IntPtr receiptData = Marshal.AllocHGlobal (receipt.Length); 
            Marshal.Copy (receipt, 0, receiptData, receipt.Length);    

            // The receipt length is cast to uint; an empty array sends a zero length.
            _iOSDIVerifyPurchase(receiptData, (uint)receipt.Length, productID, transactionID, urlEnvironment, verificationHandler);
            
            Marshal.FreeHGlobal(receiptData);
        }
    }

}
