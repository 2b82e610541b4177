/*
 * Contract for handlers told of success, with or without a string-keyed dictionary, or of failure
 * through an AmazonException.
 */
using System;
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public interface IDelegator
	{
		void ExecuteSuccess ();

		void ExecuteSuccess (Dictionary<string, System.Object> objDict);

		void ExecuteError (AmazonException e);
	}
}
