using BRARIMEX;

namespace Brineria.Game.Xml
{
	/// <summary>
	/// How likely a visit trade of this difficulty is, how far its items may lie below the player's
	/// level, and the range its coin reward scales in.
	/// </summary>
	public class VisitTradeConfig : IHaveChance
	{
		public int difficulty;
		public int levelRange;
		public RangeFloat coinsScale;

		public float Chance { get; set; }
	}
}
