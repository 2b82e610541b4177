/*
 * Pairs an EventID with a priority and converts implicitly from an EventID, leaving priority at 0.
 */
namespace Brineria.MVCS
{
	public struct EventSubscribeInfo
	{
		public EventID eventID;
		public int priority;

		public static implicit operator EventSubscribeInfo(EventID eventID)
		{
			return new EventSubscribeInfo { eventID = eventID };
		}
	}
}
