namespace SwrveUnity.Helpers
{
	/// <summary>
	/// Guard information that allows us to interpret errors that occur when making Swrve server requests.
	/// </summary>
	public enum WwwDeducedError
	{
		/// <summary>
		/// Success-1XX: No errors occurred.
		/// </summary>
		NoError,
        
		/// <summary>
		/// For example, timeout, no internet connection, or DNS error.
		/// </summary>
		NetworkError, 
        
		/// <summary>
		/// Error-4XX: Server had problems with the request, hits error code.
		/// </summary>
		ApplicationErrorHeader, 
        
		/// <summary>
		/// Retry-5XX: Server had problems servicing a valid request.
		/// </summary>
		ApplicationErrorBody 
	}
}
