/*
 * Callback for install buttons, given the store URL and returning a bool.
 */
namespace SwrveUnity.Messaging
{
	public interface ISwrveInstallButtonListener
	{
		bool OnAction(string appStoreUrl);
	}
}
