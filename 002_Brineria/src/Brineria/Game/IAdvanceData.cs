/*
 * Exposes the GameEntity that a piece of advance data carries.
 */
namespace Brineria.Game
{
	public interface IAdvanceData
	{
		GameEntity Entity { get; }
	}
}
