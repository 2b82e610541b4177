/*
 * Dispatch scope values start at 1, so a zeroed value names neither member.
 */
namespace Brineria.MVCS
{
    public enum DispatchPolicy
	{
		Exact = 1,
		Hierarchy = 2
	}
}
