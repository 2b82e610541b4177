namespace System
{
	using System;

	/// <summary> Static helper methods for the <see cref="System.IDisposable"/> API. </summary>
	public static class DisposableExtensions
	{
		/// <summary>
		/// Disposes the given object if it is not null.
		/// </summary>
		/// <param name="disposable"> </param>
		/// <returns> true if was not null and disposed as normal, otherwise false. </returns>
		public static bool TryDispose(this IDisposable disposable) {
			// Extension methods are static calls, so a null receiver gets here instead of
			// throwing. It returns false rather than an exception.
			if (disposable == null) {
				// disposable was already null
				return false;
			}
			disposable.Dispose();
			// should not throw null exceptions.
			return true;
		}
	}
}
