/*
 * Generic event handler signature with a typed sender and typed arguments.
 */
namespace BRARIMEX
{
	public delegate void EventHandler<T1, T2>(T1 sender, T2 args);
}
