/*
 * Job difficulty levels; None is the zero value, then Normal.
 */
namespace Brineria.Game.Jobs
{
	public enum JobEntityDifficulty
	{
		None,
		Normal
	}
}
