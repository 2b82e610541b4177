/*
 * Comparison operators numbered from 1, so the default zero names none of them.
 */
namespace BRARIMEX.Extensions
{
	public enum CompareType
	{
		Less = 1,
		LessOrEqual = 2,
		Equal = 3,
		GreaterOrEqual = 4,
		Greater = 5
	}
}
