/*
 * Connects managed code to native StoreKit functions through DllImport calls for product lookups,
 * purchases and debug logging. Each public request stores the caller's handler and a marshalled
 * callback delegate in static fields before calling native code. The native side answers through
 * the static callbacks, which convert unmanaged data and forward it to whichever handler was
 * stored last. Products arrive as sequential structs holding string pointers and become SKProduct
 * objects. Receipts arrive as a pointer and a byte count and are copied into a managed byte array.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Cytera.DI.IAPFramework
{
	public class StoreKitBinding
	{
		/// <summary>
		/// The callback that is called when the requestProducts method receives a response from the
		/// App Store.
		/// </summary>
		private static ProductsRequestCompletionHandler productsCompletionHandler;
		
		
		/// <summary>
		/// The callback that is called when the userBuysProduct or userBuysFreeProduct method receives a response
		/// from the App Store.
		/// </summary>
		private static BuyProductCompletionHandler buyProductCompletionHandler;
		
		/// <summary>
		/// Success is marshalled as a one-byte boolean, and the receipt comes as a raw pointer plus
		/// a length so BuyProductCallback can copy exactly that many bytes.
		/// </summary>
		protected delegate void ManagedBuyProductCompletionHandler([MarshalAs(UnmanagedType.U1)] bool success,
                                                                   System.IntPtr receiptData,
                                                                   uint receiptLength,
		                                                           string productID,
		                                                           string transactionID,
		                                                           string description,
		                                                           string details
				                                                 );
		/// <summary>
		/// SizeParamIndex is zero-based, so the marshaller sizes products from nProducts (index 2)
		/// and invalidProducts from nInvalidProducts (index 4).
		/// </summary>
		protected delegate void ManagedProductsRequestCompletionHandler([MarshalAs(UnmanagedType.U1)] bool success,
		                                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2, SizeConst= 0)] ReturnProduct [] products,
                                                                        ulong nProducts,
		                                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4, SizeConst= 0)] string [] invalidProducts,
                                                                        ulong nInvalidProducts);
		
		/// <summary>
		/// "__Internal" resolves the entry point from code statically linked into the app binary
		/// rather than from a separate library.
		/// </summary>
		[DllImport("__Internal", EntryPoint="_iOSDIProductsRequest")]
		protected static extern void _iOSDIProductsRequest(string [] sProductIdentifiers,
		                                                   uint rp_len,
		                                                   [MarshalAs(UnmanagedType.FunctionPtr)]ManagedProductsRequestCompletionHandler completionHandler);
		
		
		[DllImport("__Internal", EntryPoint="_iOSDIBuyProduct")]
		protected static extern void _iOSDIBuyProduct(string user,
		                                              string productIdentifier,
		                                              [MarshalAs(UnmanagedType.FunctionPtr)]ManagedBuyProductCompletionHandler completionHandler );
		
		[DllImport("__Internal", EntryPoint="_iOSDIStoreKitDebugging")]
		protected static extern void _iOSDIStoreKitDebugging(bool value);
		
		/// <summary>
		/// Enables or disables the StoreKit debug logging.
		/// </summary>
		/// <value><c>true</c> if debug logging; otherwise, <c>false</c>.</value>
		public static bool debugLogging { 
			// Write-only: every assignment is passed straight to the native toggle, and the
			// current value cannot be read back.
			set { _iOSDIStoreKitDebugging(value); }
		}
		
		
		/// <summary>
		/// Sequential layout means field order and types must match the native struct exactly;
		/// strings stay as pointers and are read later in convertReturnProductToSKProducts.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ReturnProduct {
			public System.IntPtr localizedDescription;
			public System.IntPtr localizedTitle;
			public double price;
			public System.IntPtr productIdentifier;
			public ulong downloadContentLengths_len;
			public System.IntPtr downloadContentVersion;
		}

		/// <summary>
		/// Requests the products for the given set of product identifiers.
		/// </summary>
		/// <param name="set">Set.</param>
		/// <param name="processProducts">Process products.</param>
		public static void requestProductsWithAction(HashSet<string> set, ProductsRequestCompletionHandler processProducts)
		{
			// A second request made before the first answer arrives replaces this handler, so both
			// answers go to the newer handler.
			productsCompletionHandler = processProducts;
			
			uint length = (uint)set.Count;
			
			// Copies the set in its enumeration order; an empty set sends a zero-length array with
			// length 0.
			string [] arrayOfProductIdentifiers = new string[length];
			
			uint index = 0;
			foreach(string s in set)
			{
				arrayOfProductIdentifiers[index] = s;
				index++;
			}
			
			// Keeping the delegate in a static field leaves it reachable, so the garbage collector
			// does not reclaim it while native code still holds its function pointer.
			mProductsCB = ProductsRequestCallback;
			_iOSDIProductsRequest(arrayOfProductIdentifiers, length, mProductsCB);
		}
		
		
		/// <summary>
		/// Allows a IAP user to purchase a given SKProduct using a valid SKPayment.  These will have to be setup
		/// through the iTunes Store/Connect.
		/// </summary>
		/// <param name="user">User.</param>
		/// <param name="productIdentifier">Product identifier.</param>
		/// <param name="clientCompletionHandler">Completion handler.</param>
		public static void userBuysProductWithAction(string user,
		                                             string productIdentifier,
		                                             BuyProductCompletionHandler clientCompletionHandler)
		{
			buyProductCompletionHandler = clientCompletionHandler;
			
			// Same reason as mProductsCB: the static field keeps the callback alive until native
			// code calls it.
			mBuyCB = BuyProductCallback;
			_iOSDIBuyProduct(user, productIdentifier, mBuyCB);
		}

        private static ManagedProductsRequestCompletionHandler mProductsCB;
		/// <summary>
		/// MonoPInvokeCallback marks this static method so ahead-of-time compiled builds can expose
		/// it to native code as a function pointer.
		/// </summary>
		[MonoPInvokeCallback(typeof(ManagedProductsRequestCompletionHandler))]
        public static void ProductsRequestCallback([MarshalAs(UnmanagedType.U1)] bool success,
		                                           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2, SizeConst= 0)] ReturnProduct [] products, ulong nProducts, 
		                                           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4, SizeConst= 0)] string [] invalidProducts, ulong nInvalidProducts)
		{
			System.Console.WriteLine("Managed Callback for Products Request has begun");
			
			// A null array from native code is passed on as null, not as an empty list, so the
			// handler must accept null for either list.
			List<SKProduct> productList = products != null ? convertReturnProductToSKProducts(products) : null;
			List<string> invalidProductList = invalidProducts != null ? new List<string>(invalidProducts) : null;
			
			// With no stored handler the converted results are simply discarded.
			if(productsCompletionHandler != null){
				productsCompletionHandler(success, productList, invalidProductList);
			}
			
		}

		/// <summary>
		/// Reads only the description, title, identifier and price from each struct; the download
		/// fields are not read and are set to fixed defaults.
		/// </summary>
		protected static List<SKProduct> convertReturnProductToSKProducts(ReturnProduct [] src)
		{
			List<SKProduct> products = new List<SKProduct>(src.Length);
			
			foreach(ReturnProduct product in src){
				
				SKProduct p = new SKProduct();
				
				// Each string pointer is converted with PtrToStringAuto and then copied into a
				// separate string object.
				string desc = Marshal.PtrToStringAuto( product.localizedDescription);
				p.localizedDescription = string.Copy(desc);
				
				string title = Marshal.PtrToStringAuto(product.localizedTitle);
				p.localizedTitle = string.Copy(title);
				
				string productID = Marshal.PtrToStringAuto(product.productIdentifier);
				p.productIdentifier = string.Copy(productID);

                p.downloadContentVersion = string.Empty;
				
				p.price = product.price;

                p.downloadable = false;
                p.downloadContentLengths = null;
                p.downloadContentLengths_len = 0;
				
				System.Console.WriteLine("One of the Products is: {0}", p.localizedTitle);
				
				products.Add(p);
			}
			return products;
		}
		
		[MonoPInvokeCallback (typeof (ManagedBuyProductCompletionHandler))]
		public static void BuyProductCallback(
				[MarshalAs(UnmanagedType.U1)] bool success,
                System.IntPtr receiptData,
                uint receiptLength,
				string productID,
				string transactionID,
				string description,
				string details)
		{
	        if (buyProductCompletionHandler != null)
	        {
                // Example: a 512-byte receipt becomes a new 512-byte array; a null pointer or zero
                // length yields an empty array, so the handler never receives a null receipt.
                if (receiptData != System.IntPtr.Zero && receiptLength > 0)
                {
                    byte[] managedReceiptData = new byte[receiptLength];
                    System.Runtime.InteropServices.Marshal.Copy(receiptData, managedReceiptData, 0, (int)receiptLength);
                    buyProductCompletionHandler(success, managedReceiptData, productID, transactionID, description, details);
                }
                else
                {
                    byte[] managedReceiptData = new byte[0];
                    buyProductCompletionHandler(success, managedReceiptData, productID, transactionID, description, details);
                }
	        }
		}

        /// <summary>
        /// Holds the purchase callback for the same lifetime reason as mProductsCB.
        /// </summary>
        private static ManagedBuyProductCompletionHandler mBuyCB;
	}
}
