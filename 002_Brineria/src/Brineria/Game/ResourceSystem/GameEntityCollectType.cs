namespace Brineria.Game.ResourceSystem
{
	/// <summary>
	/// Kind of game entity whose assets the collector config gathers; the configs name the
	/// values, the code names none.
	/// </summary>
	public enum GameEntityCollectType
	{
	}
}
