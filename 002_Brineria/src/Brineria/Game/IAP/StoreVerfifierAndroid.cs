/*
 * Verifies Google Play purchases through IAPAndroidBinder. AfterPropertiesSet creates a persistent
 * GameObject whose StoreVerfifierJNI component initializes the binder and forwards string
 * responses to OnVerifyComplete. RunVerification packs the signed data and signature into
 * objectData and sends them. OnVerifyComplete parses the response into a TransactionVerifyResult
 * and settles the matching future through the base class.
 */
using System;
using System.Collections.Generic;
using Cytera.DI;
using Cytera.DI.IAPFramework;
using Promises;
using BRARIMEX;
using Brineria.Game.IAP;
using Brineria.MVCS;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.Game.IAP
{
	public class StoreVerfifierAndroid : StoreVerfifier, IInitializingService
	{
		protected class StoreVerfifierJNI : MonoBehaviour
		{
			public Action<string> onVerifyComplete;

			public void Awake()
			{
				IAPAndroidBinder.Init(gameObject.name, Environemnt);
			}

			public void Receive(string response)
			{
				if (onVerifyComplete != null)
				{
					onVerifyComplete(response);
				}
			}
		}

		/// <summary>
		/// Only the most recent ID is kept, so a response without its own transactionID is
		/// attributed to the latest verification started.
		/// </summary>
		[Obsolete("use transaction ID from response")]
		protected string prevTransactionID;

		/// <summary>
		/// One dictionary reused for every request and cleared before it is filled.
		/// </summary>
		protected readonly Dictionary<string, object> objectData;

		public StoreVerfifierAndroid() : base()
		{
			objectData = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}

		public void AfterPropertiesSet(IContext context)
		{
			// Awake runs when the component is added and initializes the binder with this object's
			// name. DontDestroyOnLoad keeps the object across scene loads.
			var go = new GameObject("#" + typeof(StoreVerfifierJNI).Name);
			var jni = go.AddComponent<StoreVerfifierJNI>();
			jni.onVerifyComplete = OnVerifyComplete;
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		protected override void RunVerification(IStoreProduct product, IStoreTransaction transaction)
		{
			// In the editor or on any platform other than an Android player this throws, and the
			// base Verify turns the exception into a rejected future.
			if (Application.isEditor)
			{
				throw new NotSupportedException();
			}
			else if (Application.platform != RuntimePlatform.Android)
			{
				throw new NotSupportedException();
			}

			prevTransactionID = transaction.ID;

			objectData.Clear();
			objectData.Add("platform", "googlePlayV3");
			objectData.Add("appid", Application.bundleIdentifier);
			objectData.Add("signedData", transaction.Data);
			objectData.Add("signature", transaction.Signature);

			IAPAndroidBinder.VerifyPurchase(objectData);
		}

		protected void OnVerifyComplete(string response)
		{
			try
			{
				Debug.Log("IAP - String response: " + response);
				// Each field is read only if its key is present, so missing keys leave default
				// values. Any parse failure rejects the future for prevTransactionID instead.
				var obj = InAppPurchase.VerificationResult(response);
				object bufferValue;
				var result = new TransactionVerifyResult();
				result.transactionID = prevTransactionID;
				if (obj.TryGetValue("success", out bufferValue))
				{
					new PackValue(bufferValue).AsBool(out result.success);
				}

				if (obj.TryGetValue("code", out bufferValue))
				{
					new PackValue(bufferValue).AsInt32(out result.code);
				}

				if (obj.TryGetValue("name", out bufferValue))
				{
					result.name = bufferValue.ToString();
				}

				if (obj.TryGetValue("message", out bufferValue))
				{
					result.message = bufferValue.ToString();
				}

				if (obj.TryGetValue("transactionID", out bufferValue))
				{
					result.transactionID = bufferValue.ToString();
				}

				NotifyComplete(result);
			}
			catch (Exception ex)
			{
				NotifyError(prevTransactionID, ex);
			}
		}
	}
}
