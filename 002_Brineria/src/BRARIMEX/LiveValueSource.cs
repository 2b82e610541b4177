/*
 * Says which proxy member is in use; None is zero, the default value.
 */
namespace BRARIMEX
{
	public enum LiveValueSource
	{
		None = 0,
		Constant = 1,
		Function = 2,
		Live = 3
	}
}
