/*
 * Rolls a chest's final contents into a caller's transfer buffer. The slot count is rolled first.
 * Each strict reward in the player's level range then contributes one random transfer from its own
 * outcome. Remaining slots are filled from the non-strict rewards, which are rolled up front and
 * grouped by group id. Each group fills at most one reward pick, chosen by chance. The buffer is
 * trimmed to the slot count after the strict pass and again at the end.
 */
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class ChestTools
	{
		protected static ChestTools mono;

		/// <summary>
		/// One shared instance, created on first access.
		/// </summary>
		public static ChestTools Mono => mono ?? (mono = new ChestTools());

		public void GetOutcome(ChestEntity chestEntity, int playerLevel, Player player, DynamicArray<GameEntityTransfer> buffer)
		{
			if (chestEntity.reward == null)
			{
				return;
			}

			// Anything already in buffer counts toward these slots, since the buffer is not
			// cleared here.
			int slotCount = chestEntity.slotsCount.Lerp(UnityEngine.Random.value);
			if (slotCount < 1)
			{
				slotCount = 1;
			}

			DynamicArray<GameEntityTransfer> strictOutcomes = DynamicArray<GameEntityTransfer>.Lazy.Get();

			for (int i = 0; i < chestEntity.reward.size; i++)
			{
				BaseChestReward reward = chestEntity.reward.array[i];
				if (!reward.strict)
				{
					continue;
				}
				
				if (!reward.levelBounds.IsEmpty && !reward.levelBounds.Contains(playerLevel))
				{
					continue;
				}
				
				strictOutcomes.Clear();

				if (reward.GetOutcome(playerLevel, player, strictOutcomes) && strictOutcomes.size > 0)
				{
					buffer.Add(strictOutcomes.GetRandom());
				}
			}
			
			DynamicArray<GameEntityTransfer>.Lazy.Return(ref strictOutcomes);

			FixBufferSize(buffer, slotCount);

			if (buffer.size >= slotCount)
			{
				return;
			}

			// Each group id gets one slot holding the rewards that rolled successfully, each with
			// its own pooled outcome buffer.
			Dictionary<int, ChestRewardSlot> randomSlots = new Dictionary<int, ChestRewardSlot>();
			DynamicArray<GameEntityTransfer> tBuffer = null;

			for (int i = 0; i < chestEntity.reward.size; i++)
			{
				BaseChestReward reward = chestEntity.reward.array[i];
				if (reward.strict)
				{
					continue;
				}

				if (!reward.levelBounds.IsEmpty && !reward.levelBounds.Contains(playerLevel))
				{
					continue;
				}

				int groupId = reward.group;
				if (!randomSlots.TryGetValue(groupId, out ChestRewardSlot slot))
				{
					randomSlots[groupId] = slot = new ChestRewardSlot()
					{
						items = DynamicArray<ChestRewardItem>.Lazy.Get()
					};
				}

				if (tBuffer == null)
				{
					tBuffer = DynamicArray<GameEntityTransfer>.Lazy.Get();
				}

				// A failed roll can leave partial output in tBuffer, so it is cleared before it is
				// reused for the next reward. A successful buffer is handed to the slot item and a
				// fresh one is taken.
				tBuffer.Clear();
				if (reward.GetOutcome(playerLevel, player, tBuffer))
				{
					ChestRewardItem item = new ChestRewardItem()
					{
						reward = tBuffer,
						Chance = reward.Chance
					};
					slot.items.Add(item);
					tBuffer = null;
				}
			}

			if (tBuffer != null)
			{
				DynamicArray<GameEntityTransfer>.Lazy.Return(ref tBuffer);
			}

			// Picking a group removes it, so each group is used at most once, and an empty group
			// takes no slot. Example: slotCount 3 with one strict transfer leaves room for two
			// groups.
			while (buffer.size < slotCount && randomSlots.Count > 0)
			{
				System.Collections.Generic.KeyValuePair<int, ChestRewardSlot> slot = randomSlots.GetRandom();
				ChestRewardSlot rewardSlot = slot.Value;
				randomSlots.Remove(slot.Key);

				DynamicArray<ChestRewardItem> rewardItems = rewardSlot.items;
				if (rewardItems.size <= 0)
				{
					continue;
				}

				var rewardItem = GameBalanceTools.GetRandomValue(rewardItems);
				
				buffer.AddRange(rewardItem.reward);

				// All outcome buffers of the drawn group are returned, including the one just
				// copied into buffer.
				for (int j = 0; j < rewardItems.size; j++)
				{
					DynamicArray<GameEntityTransfer>.Lazy.Return(ref rewardItems.array[j].reward);
				}
			}
			
			// Groups that were never drawn still own pooled buffers and are released here.
			var enumerator = randomSlots.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var slot = enumerator.Current.Value;
				var items = slot.items;
				
				for (int j = 0; j < items.size; j++)
				{
					DynamicArray<GameEntityTransfer>.Lazy.Return(ref items.array[j].reward);
				}
				
				DynamicArray<ChestRewardItem>.Lazy.Return(items);
			}

			// A picked reward can add more transfers than the slots left, so the buffer is cut to
			// slotCount again.
			FixBufferSize(buffer, slotCount);
		}

		private void FixBufferSize(DynamicArray<GameEntityTransfer> buffer, int count)
		{
			if (buffer.size <= count)
			{
				return;
			}

			buffer.EnsureCapacity(count);
			buffer.size = count;
		}
	}

	internal struct ChestRewardItem : IHaveChance
	{
		public DynamicArray<GameEntityTransfer> reward;
		public float Chance { get; set; }
	}
}
