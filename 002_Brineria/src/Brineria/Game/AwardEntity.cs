using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class AwardEntity
	{
		public int Xp { get; set; }

		public int Money { get; set; }

		public int People { get; set; }

		public DynamicArray<GameEntityTransfer> RewardItems { get; set; }

		public void GetOutcome(IList<GameEntityTransfer> buffer)
		{
			if (Xp > 0) buffer.Add(GameEntityTransfer.Player(GameEntity.XP, Xp));
			if (Money > 0) buffer.Add(GameEntityTransfer.Player(GameEntity.Money, Money));
			if (RewardItems == null) return;
			for (int i = 0; i < RewardItems.size; i++)
				buffer.Add(RewardItems.array[i]);
		}
	}
}
