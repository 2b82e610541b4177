using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class AwardEntity
	{
		public int Xp { get; set; }

		public int Money { get; set; }

		public int People { get; set; }

		public DynamicArray<GameEntityTransfer> RewardItems { get; set; }
	}
}
