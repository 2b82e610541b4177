namespace Brineria.Game.Network
{
	/// <summary>
	/// Entity type codes of records kept by the server; they are the game's own entity types.
	/// </summary>
	public static class MongoDbEntityType
	{
		public const int Player = GameEntityType.Player;
	}
}
