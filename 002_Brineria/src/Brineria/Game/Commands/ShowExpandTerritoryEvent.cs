namespace Brineria.Game.Commands
{
	/// <summary>
	/// Asks to show the expand window of a locked territory.
	/// </summary>
	public struct ShowExpandTerritoryEvent
	{
		public TerritoryEntity territory;
	}
}
