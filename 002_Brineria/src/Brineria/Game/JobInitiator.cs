/*
 * Who started a job: the player, or something wandering.
 */
namespace Brineria.Game
{
	public enum JobInitiator
	{
		Player,
		Wandering
	}
}
