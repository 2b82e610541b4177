using System;


namespace SwrveUnity
{
	/// <summary>
	/// Storage for tagged strings; each tag can optionally be scoped to a user ID.
	/// </summary>
	public interface ISwrveStorage
	{
		/// <summary>
		/// Save the given value as unencrypted.
		/// 
		/// Unencrypted data can be saved to any available non-encrypted location,
		/// (eg. a local file or shared preferences) 
		/// the implementation must ensure that the game never corrupts this data.
		/// </summary>
		/// <param name="tag">Storage identifier.</param>
		/// <param name="data">Data to store in the identifier.</param>
		/// <param name="userId">User Profile Unique Identification</param>
		void Save(String tag, String data, string userId = null);

		/// <summary>
		/// Returns the value in string format as stored in the identifier 
		/// by the last call to Save(value).
		/// </summary>
		/// <param name="tag">Storage identifier.</param>
		/// <param name="userId">User Profile Unique Identification</param>
		/// <returns>Value in string format as stored in the identifier 
		/// by the last call to Save(value)</returns>
		String Load(String tag, string userId = null);

		/// <summary>
		/// Called to delete the data stored in the identifier.
		/// 
		/// This is likely to be called when the SDK detects  
		/// that the cached data is corrupt or out of date.
		/// </summary>
		/// <param name="tag">Storage identifier.</param>
		/// <param name="userId">User Profile Unique Identification</param>
		void Remove(String tag, string userId = null);
        
		/// <summary>
		/// Called when secure storage cannot be found.
		/// </summary>
		/// <param name="callback">Callback to handle secure storage not found.</param>
		void SetSecureFailedListener(Action callback);

		/// <summary>
		/// Save the given encrypted value.
		/// 
		/// Secure data must be stored in some encrypted format,
		/// eg. shared preferences on Android or Keychain on iOS
		/// </summary>
		/// <param name="tag">Storage identifier.</param>
		/// <param name="data">Data to store in the identifier.</param>
		/// <param name="userId">User Profile Unique Identification</param>
		void SaveSecure(String tag, String data, string userId = null);

		/// <summary>
		/// Returns the value in string format as stored in the identifier 
		/// by the last call to SaveSecure(value), The value should be stored 
		/// in encrypted form and decrypted by this method before it is returned.
		/// </summary>
		/// <param name="tag">Storage identifier.</param>
		/// <param name="userId">User Profile Unique Identification</param>
		/// <returns>Value in string format as stored in the identifier 
		/// by the last call to SaveSecure(value)</returns>
		String LoadSecure(String tag, string userId = null);
	}
}
