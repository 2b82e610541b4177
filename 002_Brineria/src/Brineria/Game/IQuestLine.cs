/*
 * A quest line with an ID and a priority; GetNextQuests acts on a player, and ClearCaches drops
 * cached data.
 */
namespace Brineria.Game
{
	public interface IQuestLine
	{
		int ID { get; }
		int Priority { get; }
		void GetNextQuests(Player player);
		void ClearCaches();
	}
}
