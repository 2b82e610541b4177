/*
 * An award of XP, money, people and reward items. GetOutcome turns XP and money (each only when
 * above zero) and every reward item into transfers, leaving people out. GetAdditionalReward lists
 * only the items after the first.
 */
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

		/// <summary>
		/// The award's main item: AwardXml puts it at the front of RewardItems.
		/// </summary>
		public GameEntity Item
		{
			get { return RewardItems != null && RewardItems.size > 0 ? RewardItems.array[0].item.entity : default(GameEntity); }
		}

		public int ItemID
		{
			get { return Item.ID; }
		}

		public void GetOutcome(IList<GameEntityTransfer> buffer)
		{
			if (Xp > 0) buffer.Add(GameEntityTransfer.Player(GameEntity.XP, Xp));
			if (Money > 0) buffer.Add(GameEntityTransfer.Player(GameEntity.Money, Money));
			if (RewardItems == null) return;
			for (int i = 0; i < RewardItems.size; i++)
				buffer.Add(RewardItems.array[i]);
		}

		public void GetAdditionalReward(DynamicArray<GameEntityTransfer> buffer)
		{
			// Starts at index 1 because the first reward item is the main Item; with three items,
			// two are added.
			for (int i = 1; RewardItems != null && i < RewardItems.size; i++)
				buffer.Add(RewardItems.array[i]);
		}
	}
}
