/*
 * An empty marker interface for game actions.
 */
namespace Brineria.Game.Mechanics
{
	public interface IGameAction
	{
	}
}
