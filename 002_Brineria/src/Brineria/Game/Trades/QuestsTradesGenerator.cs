/*
 * Turns the player's active quests and active daily-challenge tasks into village trades. Update
 * walks both sources and hands each quest's data to FillVillageTrades, which adds one trade for
 * each trade-flagged job objective that has no village trade yet. A quest yields trades only once
 * every hunting task in it is complete. Quests that are complete or already done are ignored.
 */
using Brineria.Game.Jobs;
using System.Collections.Generic;
using System;

namespace Brineria.Game.Trades
{
	public class QuestsTradesGenerator : TradesGenerator
	{
		public PlayerQuestLog Quests
		{
			get { return Player.Quests; }
		}

		public PlayerChallenges Challenges
		{
			get { return Player.Challenges; }
		}

		public override void Update()
		{
			// A null quest log leaves actives null, so the quest pass is skipped and the challenge
			// pass still runs.
			List<IQuestEntity> actives = this.Quests != null ? this.Quests.Active : null;
			if (actives != null)
			{
				for (int i = 0; i < actives.Count; i++)
				{
					FillVillageTrades(this.Quests.GetPlayerQuest(actives[i], true));
				}
			}

			var chlgs = this.Challenges != null ? this.Challenges.ActiveChallenges : null;
			if (chlgs != null)
			{
				for (int i = 0; i < chlgs.size; i++)
				{
					var chlg = chlgs.array[i];
					// Only daily challenges whose status is Active feed trades; null slots and
					// other challenge types are skipped.
					if (chlg == null || chlg.Type != ChallengeType.Daily || chlg.Status != ChallengeStatus.Active)
					{
						continue;
					}
					var tasks = chlg.ActiveTasks;
					if (tasks == null)
					{
						continue;
					}
					for (int j = 0; j < tasks.size; j++)
					{
						FillVillageTrades(tasks.array[j].quest);
					}
				}
			}
		}
        
		/// <summary>
		/// Runs two passes over the quest's tasks: the first is a gate on hunting tasks, the second
		/// creates trades from job objectives.
		/// </summary>
		private void FillVillageTrades(QuestData playerQuest)
		{
			if (playerQuest == null || playerQuest.IsComplete || Quests.HasDone(playerQuest.QuestEntity))
			{
				return;
			}

			var tasks = playerQuest.QuestEntity.Tasks;
			for (int i = 0; i < tasks.Count; i++)
			{
				IQuestTaskEntity taskEntity = tasks[i] as IQuestTaskEntity;
				if (taskEntity == null)
				{
					continue;
				}
				// A hunt objective that has no task data or is not yet complete returns from the
				// whole method, so no trades are offered until all hunting in the quest is
				// finished.
				if (taskEntity.Objective is CreatureObjective creature && creature.Action == CreatureAction.Hunt)
				{
					TaskData data = playerQuest.GetTask(taskEntity, true);
					if (data == null || !data.IsComplete)
					{
						return;
					}
				}
			}

			for (int i = 0; i < tasks.Count; i++)
			{
				IQuestTaskEntity taskEntity = tasks[i] as IQuestTaskEntity;
				if (taskEntity == null)
				{
					continue;
				}
				if (!(taskEntity.Objective is JobObjective job))
				{
					continue;
				}
				TaskData data = playerQuest.GetTask(taskEntity, true);
				if (data == null)
				{
					continue;
				}
				if (!job.Entity.AsJob(out JobEntity jobEntity) || jobEntity == null || jobEntity.IsTradeJob == false)
				{
					continue;
				}

				// A job that already has a village trade is skipped rather than added a second
				// time.
				if (this.PlayerTrades.HasVillageTrade(jobEntity.ID))
				{
					continue;
				}

				PlayerTrade playerTrade = CreateTrade(jobEntity, playerQuest.QuestEntity);
				// The quest's Assist value is copied onto the trade before FixAssist is called on
				// it.
				playerTrade.Assist = playerQuest.QuestEntity.Assist;
				playerTrade.FixAssist();
				this.PlayerTrades.AddVillageTrade(playerTrade);

				// For static quests flagged as skippable trades, creating a trade also clears the
				// quest's IsNew mark.
				if (playerQuest.QuestEntity is StaticQuestEntity sqe && sqe.IsSkippableTrade)
				{
                    playerQuest.IsNew = false;
				}
			}
		}
	}
}
