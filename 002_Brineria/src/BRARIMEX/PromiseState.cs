/*
 * Byte-sized state; Pending is zero, so a default value reads as pending.
 */
namespace BRARIMEX
{
	public enum PromiseState : byte
	{
		Pending = 0,
		Resolved = 1,
		Rejected = 2
	}
}
