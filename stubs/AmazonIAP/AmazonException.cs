// Stand-in for the Amazon In-App Purchasing Unity plug-in (com.amazon.device.iap.cpt), plain.
using System;

namespace com.amazon.device.iap.cpt
{
	public class AmazonException : Exception
	{
		public AmazonException(string message) : base(message)
		{
		}
	}
}
