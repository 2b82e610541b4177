namespace Brineria.Game
{
	/// <summary>
	/// One extra reward a visit trade of a difficulty may give, from a player level on.
	/// </summary>
	public class VisitTradeRewardItemConfig : IHaveChance
	{
		public int difficulty;
		public VisitTradeRewardType type;
		public int amount;
		public int levelCondition;

		public float Chance { get; set; }
	}
}
