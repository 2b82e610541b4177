/*
 * Exposes a read-only integer Priority and nothing else.
 */
namespace BRARIMEX
{
	public interface IPriorityObject
	{
		int Priority { get; }
	}
}
