/*
 * Callback for custom button actions, given the action string.
 */
namespace SwrveUnity.Messaging
{
	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}
}
