/*
 * Callbacks for when a message format is shown, is showing, and is dismissed.
 */
namespace SwrveUnity.Messaging
{
	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}
}
