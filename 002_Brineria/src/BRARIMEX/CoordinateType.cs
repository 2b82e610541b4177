/*
 * Says whether a coordinate is relative or absolute; Relative is the default zero value.
 */
namespace BRARIMEX
{
	public enum CoordinateType
	{
		Relative = 0,
		Absolute = 1
	}
}
