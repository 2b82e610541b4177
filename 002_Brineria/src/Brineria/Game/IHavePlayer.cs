/*
 * Marks a type that exposes the player it is tied to.
 */
namespace Brineria.Game
{
	public interface IHavePlayer
	{
		Player Player { get; }
	}
}
