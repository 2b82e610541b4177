using BRARIMEX.Collections;

namespace Brineria.Game
{
	/// <summary>
	/// The extra rewards of visit trades of one difficulty.
	/// </summary>
	public class VisitTradeRewardConfig : IHaveBorder
	{
		public int difficulty;
		public DynamicArray<VisitTradeRewardItemConfig> items;

		public float Border
		{
			get { return difficulty; }
		}
	}
}
