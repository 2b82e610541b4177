/*
 * Holds two replaceable global Asserter instances, Throw and Error, that callers read and assign
 * through properties. Initialize fills whichever one is still null with a default.
 */
using UnityEngine;
using System.Diagnostics;





namespace BRARIMEX {
	[DebuggerStepThrough]
	public static class Assert {
		public const string ENABLE_ASSERTION = "DEBUG";

		private static Asserter _throw;
		private static Asserter _error;

		static Assert() {
		}



		public static Asserter Throw {
			get { return _throw; }
			set { _throw = value; }
		}

		public static Asserter Error {
			get { return _error; }
			set { _error = value; }
		}

		/// <summary>
		/// Calls compile away unless DEBUG is defined. Existing assignments are kept, and because
		/// isTest is false, Error defaults to ErrorAsserter.
		/// </summary>
		[Conditional(ENABLE_ASSERTION)]
		private static void Initialize() {
			bool isTest = false;

			if (_error == null) {
				if (isTest) {
					_error = new ThrowAsserter();
				} else {
					_error = new ErrorAsserter();
				}
			}

			if (_throw == null) {
				_throw = new ThrowAsserter();
			}
		}
	}
}
