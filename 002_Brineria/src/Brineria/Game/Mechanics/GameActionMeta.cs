/*
 * Dictionary key names for game actions, matching the strings AnyGameAction uses.
 */
namespace Brineria.Game.Mechanics
{
	public static class GameActionMeta
	{
		public static readonly string ActionType = "ActionType";

		// Construction action meta
		public static readonly string ConstructionID = "ConstructionID";
		public static readonly string ConstructionBaseID = "ConstructionBaseID";
	}
}
