/*
 * Exception carrying an arbitrary error object. Message returns that object when it is a string;
 * otherwise it falls back to the base message and stores it in place of the object.
 */
using System;





namespace BRARIMEX {
	public sealed class FactException : Exception {
		private object _error;

		public FactException(object error) {
			this._error = error;
		}

		public override string Message {
			get {
				if (this._error is string) {
					return this._error as string;
				}

				this._error = base.Message;
				return this._error as string;
			}
		}
	}
}
