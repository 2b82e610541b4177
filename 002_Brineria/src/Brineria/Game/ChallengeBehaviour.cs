using BRARIMEX.Collections;
using Brineria.Game.Quests;

namespace Brineria.Game
{
	/// <summary>
	/// The rules of one kind of challenge, bound to a player's challenge: whether it may start, how
	/// it starts, skips and refreshes tasks, ends on its timer, pays out, and which professional
	/// it has assigned.
	/// </summary>
	public abstract class ChallengeBehaviour
	{
		public PlayerChallenge Challenge { get; set; }

		public abstract IChallangeTools Tools { get; }

		public abstract bool CanStart();

		public abstract void StartChallenge(DynamicArray<PlayerChallengeTask> tasks);

		/// <summary>
		/// Returns a negative number when the task cannot be skipped.
		/// </summary>
		public abstract int SkipTask(PlayerChallengeTask task);

		public abstract void OnTaskCooldown(PlayerChallengeTask task);

		public abstract void OnInitializeHandler();

		public abstract void StopChallengeHandler();

		public abstract void OnTimerExpired();

		/// <summary>
		/// Whether a challenge ready to collect is closed when its time runs out.
		/// </summary>
		public abstract bool ForceCloseExpiredChallenge();

		public abstract void OnAllQuestsComplete();

		public abstract void Advance(IAdvanceData advanceData);

		public abstract void GetReward(DynamicArray<GameEntityTransfer> buffer);

		/// <summary>
		/// Adds the pets among the challenge's rewards to the buffer; true when there is one.
		/// </summary>
		public bool GetPetRewards(DynamicArray<PetEntity> buffer)
		{
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				GetReward(rewards);
				for (int i = 0; i < rewards.size; i++)
				{
					var entity = rewards.array[i].item.entity;
					if (entity.type != GameEntity.PET)
						continue;
					var pet = GameData.Pets.Find(entity.ID);
					if (pet != null)
						buffer.Add(pet);
				}
			}
			return buffer.size > 0;
		}

		/// <summary>
		/// With safe set, a professional the player does not have yet is created.
		/// </summary>
		public abstract PlayerProf GetAssignedProf(bool safe);

		public abstract ItemEntity GetAssignedProfEntity();

		public abstract void RemoveAssignedProf();

		/// <summary>
		/// Whether the assigned professional leaves while the challenge is off.
		/// </summary>
		public abstract bool ForceRemoveAssignedProf();
	}
}
