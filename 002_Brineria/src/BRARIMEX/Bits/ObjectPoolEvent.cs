/*
 * Three byte-valued codes for whether a pooled object was created, acquired or returned.
 */
namespace BRARIMEX.Bits
{
	public enum ObjectPoolEvent : byte
	{
		Create = 0,
		Acquire = 1,
		Return = 2
	}
}
