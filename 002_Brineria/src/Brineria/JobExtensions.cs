/*
 * Treats a job as finished once its progress reaches 1; a null job never counts as done.
 */
namespace Brineria
{
	public static class JobExtensions
	{
		public static bool IsDone(this IJob instance)
		{
			return instance != null && instance.Progress >= 1;
		}
	}
}
