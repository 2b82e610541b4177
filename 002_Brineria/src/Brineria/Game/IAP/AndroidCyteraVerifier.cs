/*
 * Android receipt verification base that subclasses complete with their own RunVerification. When
 * initialized during play, it creates a hidden GameObject that survives scene loads and carries
 * the nested StoreVerfifierJNI component. That component passes its GameObject's name and the
 * environment to IAPAndroidBinder.Init. Each response string given to its Receive is forwarded to
 * OnVerifyComplete, which turns it into a TransactionVerifyResult and reports it through
 * NotifyComplete, or through NotifyError if anything throws. Dispose destroys the helper object.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using Brineria.MVCS;
using BRARIMEX.IO;

namespace Brineria.Game.IAP
{
    public abstract class AndroidCyteraVerifier : StoreVerifier, IInitializingService
    {
        protected StoreVerfifierJNI storeVerfifierJNI;

        protected AndroidCyteraVerifier() {}

        #region IInitializingService

        public virtual void AfterPropertiesSet(IContext context)
        {
            // Outside play mode no helper object is created and storeVerfifierJNI stays null.
            if (!Application.isPlaying) return;

            // The name is the nested type name with a leading '#', and it is what Awake hands to
            // IAPAndroidBinder.Init. DontSave keeps the object out of saved scenes and NotEditable
            // blocks editing in the inspector.
            GameObject statsLogObj = new GameObject($"#{typeof(StoreVerfifierJNI).Name}") { 
                hideFlags = HideFlags.DontSave | HideFlags.NotEditable
            };
            this.storeVerfifierJNI = statsLogObj.AddComponent<StoreVerfifierJNI>();
            // Assigned after AddComponent has returned; until then Receive ignores any response
            // because the delegate is null.
            this.storeVerfifierJNI.onVerifyComplete = this.OnVerifyComplete;

            // Keeps the helper alive across scene loads, so a response can still reach it after
            // the scene changes.
            UnityEngine.Object.DontDestroyOnLoad(statsLogObj);
        }

        #endregion

        protected void OnVerifyComplete(string response)
        {
            try {
                var nativeData = InAppPurchase.VerificationResult(response);

                object responseObj;
                // Starts as a failure: code -1 with the ID of prevTransaction, so the result is
                // tied to the transaction the base class last held and not to anything in the
                // response.
                TransactionVerifyResult verifyResult = new TransactionVerifyResult {
                    code = -1,
                    transactionID = prevTransaction.ID,
                };

                if (nativeData.TryGetValue("code", out responseObj)) {
                    // The cast needs a boxed int. Any other numeric type throws
                    // InvalidCastException and ends in the catch block.
                    verifyResult.code = (int)responseObj;
                }

                if (nativeData.TryGetValue("name", out responseObj)) {
                    verifyResult.name = (string)responseObj;
                }

                if (nativeData.TryGetValue("message", out responseObj)) {
                    verifyResult.message = (string)responseObj;
                }

                // Only code 0 counts as success. A response without a "code" key keeps -1 and
                // stays unsuccessful.
                if (verifyResult.code == 0) {
                    verifyResult.success = true;
                }

                NotifyComplete(verifyResult);

            } catch (Exception ex) {
                // Any failure, from parsing to casting, still reports an error for
                // prevTransaction.ID, so the caller is never left waiting.
                Brineria.Log.Exception(ex);

                // To be sure notify the transaction is no verifiable
                NotifyError(prevTransaction.ID, ex);
            }
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The helper GameObject is destroyed only on the disposing path, after the base class
            // has cleaned up.
            if (!disposing) return;

            storeVerfifierJNI.gameObject.Destroy();
            this.storeVerfifierJNI = null;
        }

        #endregion

        /// <summary>
        /// Because of Conditional("DEBUG"), calls are removed from non-DEBUG builds, and their
        /// arguments are not evaluated there either.
        /// </summary>
        [Conditional("DEBUG")]
        protected void Log(
            string message
            , IDictionary<string, object> json = null
            , LogType type = LogType.Log
        ) {
            using (var writer = IndentedWriter.Get()) {
                writer.Write(this.GetType().Name);
                writer.Write(" >> ");
                writer.Write(message);

                // Each dictionary pair is written on its own indented line after the header
                // "TypeName >> message".
                if (json != null) {
                    writer.WriteLine(" >> json:\n");
                    writer.Indent++;
                    foreach (var pair in json) {
                        writer.Write(pair.Key);
                        writer.Write(": ");
                        writer.Write(pair.Value);
                        writer.WriteLine();
                    }
                    writer.Indent--;
                }

                UnityEngine.Debug.logger.Log(type, writer.AsText());
            }
        }

        protected class StoreVerfifierJNI : MonoBehaviour
        {
            public Action<string> onVerifyComplete;

            public StoreVerfifierJNI() {}

            public void Awake()
            {
                // Passes the GameObject's name so the binder knows which object to address.
                IAPAndroidBinder.Init(this.gameObject.name, StoreVerifier.Environemnt);
            }

            public void Receive(string response)
            {
                if (onVerifyComplete != null) {
                    onVerifyComplete(response);
                }
            }
        }
    }
}
