namespace Brineria.Game.Trades
{
	/// <summary>
	/// From a player level on: how many slots an emulated world trader fills, and how many of
	/// them are sold already or ask for items the player needs.
	/// </summary>
	public class WorldTradeConfig : IHaveBorder
	{
		public int level;
		public int maxSlots;
		public int maxSoldItems;
		public int maxNeededItems;

		public float Border
		{
			get { return level; }
		}
	}
}
