namespace Brineria.Game
{
	/// <summary>
	/// How many buildings of a kind the player may own from a level on, and what one more costs.
	/// fake marks the entry made from the building's own settings.
	/// </summary>
	public class BuildingLevelSettingsEntity
	{
		public int level;
		public int count;
		public int moneyPrice;
		public int coinsPrice;
		public int buildTime;
		public bool fake;
	}
}
