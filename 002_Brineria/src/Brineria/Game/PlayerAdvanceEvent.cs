namespace Brineria.Game
{
	/// <summary>
	/// A player's progress advanced by the given data.
	/// </summary>
	public struct PlayerAdvanceEvent
	{
		public Player player;
		public IAdvanceData data;
	}
}
