using BRARIMEX.Collections;
using Brineria.Game.Quests;
using Brineria.Game.Trades;
using Brineria.MVCS;

namespace Brineria.Game
{
	/// <summary>
	/// The rules of one kind of challenge, bound to a player's challenge: whether it may start, how
	/// it starts, skips and refreshes tasks, ends on its timer, pays out, and which professional
	/// it has assigned. The rules all kinds share stand here; a kind adds its own.
	/// </summary>
	public abstract class ChallengeBehaviour
	{
		public PlayerChallenge Challenge { get; set; }

		public abstract IChallangeTools Tools { get; }

		/// <summary>
		/// A challenge may start while its time, counted from a fixed start date if it has one,
		/// is not over.
		/// </summary>
		public virtual bool CanStart()
		{
			return Challenge.Config != null && ChallengeTools.Mono.ChallengeDuration(Challenge.Config) > 0;
		}

		public virtual void StartChallenge(DynamicArray<PlayerChallengeTask> tasks)
		{
			int duration = ChallengeTools.Mono.ChallengeDuration(Challenge.Config);
			Challenge.StartChallenge(tasks, duration > 0 ? duration : -1);
			PlayerChallengeEvent.START.Emit(Challenge);
		}

		/// <summary>
		/// Returns a negative number when the task cannot be skipped. A skipped task is replaced by
		/// a new one at once.
		/// </summary>
		public virtual int SkipTask(PlayerChallengeTask task)
		{
			if (!task.IsSkippable)
				return -3;
			int result = ChallengeTools.Mono.RegenerateTask(Challenge, task, 20, false);
			if (result == 0)
				PlayerChallengeEvent.TASK_SKIP.Emit(new PlayerChallengeEvent(Challenge, task));
			return result;
		}

		/// <summary>
		/// A task whose skip cooldown ran out is replaced by a new one.
		/// </summary>
		public virtual void OnTaskCooldown(PlayerChallengeTask task)
		{
			if (ChallengeTools.Mono.RegenerateTask(Challenge, task, 20, false) == 0)
				PlayerChallengeEvent.TASK_START.Emit(new PlayerChallengeEvent(Challenge, task));
		}

		/// <summary>
		/// A started challenge has its professional on the staff.
		/// </summary>
		public virtual void OnInitializeHandler()
		{
			if (Challenge.Status != ChallengeStatus.Disabled)
				GetAssignedProf(true);
		}

		/// <summary>
		/// The skip cooldowns of a stopped challenge's tasks are dropped with it.
		/// </summary>
		public virtual void StopChallengeHandler()
		{
			DropSkipTimers();
		}

		protected void DropSkipTimers()
		{
			var tasks = Challenge.ActiveTasks;
			for (int i = 0; i < tasks.size; i++)
			{
				var task = tasks.array[i];
				if (task.SkipTimer != null)
				{
					Challenge.Player.Commerce.DeleteContract(task.SkipTimer);
					task.SkipTimer = null;
				}
			}
		}

		public virtual void OnTimerExpired()
		{
			DropSkipTimers();
			Challenge.StopChallenge(true);
			ChallengeManager.Mono.Invalidate();
		}

		/// <summary>
		/// Whether a challenge ready to collect is closed when its time runs out: only one that
		/// cannot start again.
		/// </summary>
		public virtual bool ForceCloseExpiredChallenge()
		{
			return !CanStart();
		}

		public virtual void OnAllQuestsComplete()
		{
			PlayerChallengeEvent.DONE.Emit(Challenge);
			ChallengeManager.Mono.DispatchChallengeComplete(Challenge);
		}

		/// <summary>
		/// Advances the quests of the unfinished tasks; the challenge is complete once every task
		/// is.
		/// </summary>
		public virtual void Advance(IAdvanceData advanceData)
		{
			var tasks = Challenge.ActiveTasks;
			bool done = false;
			for (int i = 0; i < tasks.size; i++)
			{
				var task = tasks.array[i];
				if (task.quest == null || task.IsComplete)
					continue;
				task.quest.Advance(Challenge.Player, advanceData);
				if (task.IsComplete)
				{
					done = true;
					PlayerChallengeEvent.TASK_DONE.Emit(new PlayerChallengeEvent(Challenge, task));
				}
			}
			if (done && Challenge.Status == ChallengeStatus.ReadyToCollect)
				OnAllQuestsComplete();
		}

		/// <summary>
		/// The rewards of the tasks' quests.
		/// </summary>
		public virtual void GetReward(DynamicArray<GameEntityTransfer> buffer)
		{
			var tasks = Challenge.ActiveTasks;
			for (int i = 0; i < tasks.size; i++)
			{
				var quest = tasks.array[i].quest;
				if (quest != null && quest.QuestEntity != null)
					buffer.AddRange(quest.CalculateReward(Challenge.Player));
			}
		}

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

		public virtual ItemEntity GetAssignedProfEntity()
		{
			var prof = GetAssignedProf(false);
			return prof != null ? prof.Entity : null;
		}

		public virtual void RemoveAssignedProf()
		{
			var prof = GetAssignedProf(false);
			if (prof != null)
				Challenge.Player.Staff.Profs.Remove(prof);
		}

		/// <summary>
		/// Whether the assigned professional leaves while the challenge is off: one who works in no
		/// building leaves once the challenge cannot start again.
		/// </summary>
		public virtual bool ForceRemoveAssignedProf()
		{
			var prof = GetAssignedProf(false);
			return prof != null && prof.AssignedPlayerBuilding == null && !CanStart();
		}
	}
}
