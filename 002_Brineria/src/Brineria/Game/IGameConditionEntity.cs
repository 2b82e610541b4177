/*
 * A tagged condition that Satisfy tests against a player.
 */
namespace Brineria.Game
{
	public interface IGameConditionEntity : IHaveTags
	{
		bool Satisfy(Player player);
	}
}
