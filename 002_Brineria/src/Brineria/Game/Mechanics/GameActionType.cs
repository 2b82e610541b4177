/*
 * Kinds of game action; only Unknown is defined.
 */
namespace Brineria.Game.Mechanics
{
	public enum GameActionType
	{
		Unknown
	}
}
