/*
 * Builds a plain-text log of challenge and chest events during a run. Initialize subscribes
 * handlers to the app's challenge and chest events, and each handler snapshots what it needs into
 * a small entry object appended to one shared output list. GetReport then prints the entries in
 * arrival order, one line each from their ToString. Prepare does nothing because the log fills as
 * events arrive, and Success is always true, so this report never marks the summary as FAIL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Brineria;
using Brineria.Game;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Object = System.Object;

namespace Project.Game.BehaveAutomation.Configs
{
	internal class MauiChallengeReporter : IAutomationReporter, IInizializable
	{
		/// <summary>
		/// Mixed entry types kept in event order; each type formats its own line.
		/// </summary>
		protected DynamicArray<object> output;

		public MauiChallengeReporter()
		{
		}

		public bool Initialized { get; private set; }

		public string ReportName
		{
			get { return "MAUI_CHALLENGE"; }
		}

		public bool Success
		{
			get { return true; }
		}
		
		/// <summary>
		/// Snapshot taken at challenge start; each task string is the task name followed by its max
		/// step count, for example a name then 5.
		/// </summary>
		protected class ChallengeStartEntry
		{
			public int playerLevel;
			public int complexity;
			public IList<string> tasks;


			public override string ToString()
			{
				var sb = StringBuilderPool.Lazy.Get();

				foreach (var task in tasks)
				{
					sb.Append(task);
					sb.Append(" ");
				}

				var text = sb.ToString();
				StringBuilderPool.Lazy.Return(sb);

				return $"START Level: {playerLevel} Complexity: {complexity} Tasks: {text}";
			}
		}

		/// <summary>
		/// Each progress string is the task name, its current step and its max step, for example
		/// "name 2 5".
		/// </summary>
		protected class ChallengeExpiredEntry
		{
			public int playerLevel;
			public IList<string> taskProgress;

			public override string ToString()
			{
				var sb = StringBuilderPool.Lazy.Get();

				foreach (var task in taskProgress)
				{
					sb.Append(task);
					sb.Append(" ");
				}

				var text = sb.ToString();
				StringBuilderPool.Lazy.Return(sb);

				return $"EXPIRED Level: {playerLevel} Progress: {text}";
			}
		}

		/// <summary>
		/// Rewards hold the string form of each reward item, and timeLeft is the challenge timer's
		/// value at the moment the entry is made.
		/// </summary>
		protected class ChallengeEndEntry
		{
			public int playerLevel;
			public int timeLeft;
			public IList<string> rewards;
			public int carvingsDropped;

			public override string ToString()
			{
				var sb = StringBuilderPool.Lazy.Get();

				foreach (var reward in rewards)
				{
					sb.Append(reward);
					sb.Append(" ");
				}

				var text = sb.ToString();
				StringBuilderPool.Lazy.Return(sb);

				return $"FINISH SLevel: {playerLevel} TimeLeft: {timeLeft} CarvingsDroppe: {carvingsDropped} Reward: {text}";
			}
		}

		/// <summary>
		/// Unlike the other entries, this line is formatted from the chest and its reward list when
		/// GetReport runs, not when the chest opens.
		/// </summary>
		protected class PlayerChestRewardCollected
		{
			public PlayerChest playerChest;
			public DynamicArray<GameEntityTransfer> rewards;


			public override string ToString()
			{
				var sb = StringBuilderPool.Lazy.Get();

				foreach (var reward in rewards)
				{
					sb.Append(reward.item.ToString());
					sb.Append(" ");
				}

				var text = sb.ToString();
				StringBuilderPool.Lazy.Return(sb);

				return $"OPENED CHEST {playerChest.itemEntity.GetName()} with rewards {text}";
			}
		}

		/// <summary>
		/// The guard keeps a second call from subscribing every handler twice.
		/// </summary>
		public void Initialize()
		{
			if (Initialized)
			{
				return;
			}

			Initialized = true;

			output = new DynamicArray<object>();

			Domain.App.Tie<PlayerChallenge>(PlayerChallengeEvent.INITIALIZED, OnChallengeStart);
			Domain.App.Tie<PlayerChallenge>(PlayerChallengeEvent.DONE, OnChallengeEnd);
			Domain.App.Tie<PlayerChallengeEvent>(PlayerChallengeEvent.TASK_DONE, OnChallengeTaskDone);
			Domain.App.Tie<PlayerChallenge>(PlayerChallengeEvent.EXPIRE, OnChallengeExpired);

			Domain.App.Tie<PlayerChest>(PlayerChest.OPEN_INSTANTLY, OnPlayerChestOpened);

			//add current challenge
			PlayerChallenge mauiChallenge = GameService.ActivePlayer.Challenges.MauiChallenge;
			// An already active challenge is logged at once, so a run that starts mid-challenge
			// still gets a START entry.
			if (mauiChallenge.Status == ChallengeStatus.Active)
			{
				OnChallengeStart(mauiChallenge);
			}
		}

		private void OnPlayerChestOpened(PlayerChest playerChest)
		{
			output.Add(new PlayerChestRewardCollected()
			{ 
				playerChest = playerChest,
				rewards = playerChest.Reward
			});
		}

		/// <summary>
		/// A finished task that leaves the challenge ready to collect is logged as an end entry
		/// through the same method the DONE event uses.
		/// </summary>
		private void OnChallengeTaskDone(PlayerChallengeEvent playerChallengeEvent)
		{
			var playerChallenge = playerChallengeEvent.challenge;
			if (playerChallenge.Status == ChallengeStatus.ReadyToCollect)
			{
				OnChallengeEnd(playerChallenge);
			}
		}

		private void OnChallengeExpired(PlayerChallenge playerChallenge)
		{
			var entry = new ChallengeExpiredEntry
			{
				taskProgress = new DynamicArray<string>(),
				playerLevel = GameService.ActivePlayer.Level
			};


			// Tasks whose quest has no next task are skipped.
			foreach (PlayerChallengeTask task in playerChallenge.ActiveTasks)
			{
				TaskData quest = task.quest.NextTask();

				if (quest == null)
				{
					continue;
				}

				var taskName = quest.TaskEntity.Objective.GetTaskName();
				entry.taskProgress.Add(taskName + " " + quest.Step + " " + quest.TaskEntity.MaxSteps);
			}
			output.Add(entry);
		}

		private void OnChallengeEnd(PlayerChallenge playerChallenge)
		{
			var entry = new ChallengeEndEntry
			{
				playerLevel = GameService.ActivePlayer.Level,
				timeLeft = playerChallenge.Timer.TimeLeft,
				rewards = new DynamicArray<string>()
			};

			// A pooled temporary list receives the rewards and is returned to the pool after their
			// strings are copied out, so no entry keeps a reference to it.
			var tmpOut = DynamicArray<GameEntityTransfer>.Lazy.Get();
			playerChallenge.GetReward(tmpOut);

			for (int i = 0; i < tmpOut.size; i++)
			{
				var tmpEntry = tmpOut.array[i];
				
				var rewardEntity = tmpEntry.item;

				entry.rewards.Add(rewardEntity.ToString());
			}


			DynamicArray<GameEntityTransfer>.Lazy.Return(ref tmpOut);

			output.Add(entry);
		}

		private void OnChallengeStart(PlayerChallenge playerChallenge)
		{
			// A challenge without active tasks produces no START entry.
			if (playerChallenge.ActiveTasks.IsNullOrEmpty())
			{
				return;
			}

			var entry = new ChallengeStartEntry
			{
				tasks = new DynamicArray<string>(),
				playerLevel = GameService.ActivePlayer.Level
			};

			foreach (PlayerChallengeTask task in playerChallenge.ActiveTasks)
			{
				TaskData quest = task.quest.NextTask();

				if (quest == null)
				{
					continue;
				}

				var taskName = quest.TaskEntity.Objective.GetTaskName();
				entry.tasks.Add(taskName + " " + quest.TaskEntity.MaxSteps);
			}

			output.Add(entry);
		}

		public void Prepare()
		{
			//nothing to do here
		}

		/// <summary>
		/// One line per entry, in the order the events arrived.
		/// </summary>
		public string GetReport()
		{
			var sb = StringBuilderPool.Lazy.Get();

			foreach (Object taskEntry in output)
			{
				sb.AppendLine(taskEntry.ToString());
			}

			var text = sb.ToString();
			StringBuilderPool.Lazy.Return(sb);

			return text;
		}

		public bool WriteToFile(string path)
		{
			try
			{
				File.WriteAllText(path + ".txt", GetReport());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
