/*
 * Receipt that returns its contents as a Base64-encoded string.
 */
namespace SwrveUnity.IAP
{
	public interface IapReceipt
	{
		string GetBase64EncodedReceipt();
	}
}
