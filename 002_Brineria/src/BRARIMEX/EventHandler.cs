/*
 * Generic event handler signature that passes only a typed sender.
 */
namespace BRARIMEX
{
	public delegate void EventHandler<T>(T sender);
}
