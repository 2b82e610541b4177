/*
 * Where a world-based job spawns: nowhere set, a city, or water.
 */
namespace Brineria.Game.Jobs
{
	public enum WorldBasedSpawnPlace
	{
		None,
		City,
		Water
	}
}
