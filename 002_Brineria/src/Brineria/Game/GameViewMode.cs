/*
 * Names the game's view modes; Default is the zero value.
 */
namespace Brineria.Game
{
	public enum GameViewMode
	{
		Default,
		Main,
		Visit,
		CityVisit,
		City,
		World
	}
}
