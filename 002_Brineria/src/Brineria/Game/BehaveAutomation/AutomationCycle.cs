/*
 * Turns requested entity counts into planned steps and files those steps by kind. PushRequests
 * adds demands to requests and merges them, so each entity appears once with a summed count.
 * Calculate hands requests to FillSolutions, which asks the shared AutomationTools for steps and
 * rewrites any shortages as new demands. Each resulting step is logged, sorted into a category
 * array by Push and appended to solutions. PushJob plans for one job directly and keeps only its
 * collect and start steps. automationTools keeps slot counts between calls, so ClearSolutions
 * empties only the lists, while Reset also replaces the tools.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows.Store;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.BehaveAutomation
{
	public class AutomationCycle
	{
		/// <summary>
		/// Every step from Calculate or kept by PushJob, in the order added. The category arrays
		/// below hold the same steps split by type through Push, except that steps short of
		/// resources appear only here.
		/// </summary>
		public DynamicArray<GameBehaviorActionInfo> solutions;
		public DynamicArray<GameBehaviorActionInfo> contractStartActions;
		public DynamicArray<GameBehaviorActionInfo> contractCollectActions;
		public DynamicArray<GameBehaviorActionInfo> waitActions;
		public DynamicArray<GameBehaviorActionInfo> buildActions;
		public DynamicArray<GameBehaviorActionInfo> openActions;

		/// <summary>
		/// Scratch dictionary reused by MergeGameEntityCount. It is created on first use and
		/// cleared at the start of each merge.
		/// </summary>
		private Dictionary<GameEntity, int> utilMerger;

		/// <summary>
		/// Accumulated demands, kept merged. Calculate passes this array itself to FillSolutions,
		/// which rewrites it in place, so after a calculation it holds the rewritten demands.
		/// </summary>
		public DynamicArray<GameEntityCount> requests;

		/// <summary>
		/// Shared by FillSolutions and PushJob. Its slot counts carry over between calls until
		/// Reset replaces it.
		/// </summary>
		public AutomationTools automationTools;

		public AutomationCycle()
		{
			requests = new DynamicArray<GameEntityCount>();
			solutions = new DynamicArray<GameBehaviorActionInfo>();
			contractStartActions = new DynamicArray<GameBehaviorActionInfo>();
			contractCollectActions = new DynamicArray<GameBehaviorActionInfo>();
			waitActions = new DynamicArray<GameBehaviorActionInfo>();
			buildActions = new DynamicArray<GameBehaviorActionInfo>();
			openActions = new DynamicArray<GameBehaviorActionInfo>();
			automationTools = new AutomationTools();
		}

		/// <summary>
		/// Reset is the only member that discards the slot counts and free-start records.
		/// ClearSolutions alone leaves them as they were.
		/// </summary>
		public void Reset()
		{
			ClearSolutions();
			ClearRequests();
			automationTools = new AutomationTools();
			Debug.Log("RESETTING AUTOMATION TOOLS");
		}

		public void ClearSolutions()
		{
			Debug.Log("CLEARING SOLUTIONS");
			solutions.TryClear();
			contractStartActions.TryClear();
			contractCollectActions.TryClear();
			waitActions.TryClear();
			openActions.TryClear();
			buildActions.TryClear();
		}

		public void ClearRequests()
		{
			requests.Clear();
		}

		public void PushRequests(GameEntityCount gameEntityCount)
		{
			requests.Add(gameEntityCount);
			// Merging after every add keeps one entry per entity: pushing Wood 3 onto Wood 2
			// leaves Wood 5.
			MergeGameEntityCount(requests);
		}

		public void PushRequests(DynamicArray<GameEntityCount> requirmenets)
		{
			requests.AddRange(requirmenets);
			MergeGameEntityCount(requests);
		}

		public void Calculate()
		{
			// Plans into a pooled scratch array and appends to solutions afterwards, so repeated
			// calls add to earlier results instead of replacing them.
			var sol = DynamicArray<GameBehaviorActionInfo>.Lazy.Get();
			FillSolutions(automationTools, requests, sol);
			var stringBuilder = StringBuilderPool.Lazy.Get();

			stringBuilder.AppendLine("Calculating solutions for request");

			stringBuilder.AppendLine("### REQUESTS ###");

			foreach (var req in requests)
			{
				stringBuilder.AppendLine(req.ToString());
			}

			stringBuilder.AppendLine("### SOLUTIONS ###");

			for (var i = 0; i < sol.size; i++)
			{
				var gameBehaviorActionInfo = sol.array[i];
				stringBuilder.AppendLine(gameBehaviorActionInfo.ToString());
				// Each step is sorted into its category array as it is logged.
				Push(gameBehaviorActionInfo);
			}

			Debug.Log(stringBuilder.ToString());
			StringBuilderPool.Lazy.Return(stringBuilder);
			solutions.AddRange(sol);
			DynamicArray<GameBehaviorActionInfo>.Lazy.Return(ref sol);
		}

		public void PushJob(JobEntity jobEntity)
		{
			var resp = DynamicArray<GameBehaviorActionInfo>.Lazy.Get();
			// The purpose is Void because the step is not tied to a requested count. Only collect
			// and start steps are kept; any other step the job produces is dropped.
			automationTools.WorkWithRepsonse(GameEntityCount.Void, resp, new ItemResponse(){job = jobEntity});
			foreach (var gameBehaviorActionInfo in resp)
			{
				switch (gameBehaviorActionInfo.type)
				{
					case GameBehaviorActionType.CollectContract:
					case GameBehaviorActionType.StartContract:
						solutions.Add(gameBehaviorActionInfo);
						Push(gameBehaviorActionInfo);
						break;
				}
			}

			DynamicArray<GameBehaviorActionInfo>.Lazy.Return(ref resp);
		}


		/// <summary>
		/// Both collect kinds share contractCollectActions, and all three waiting kinds share
		/// waitActions. Steps short of resources are dropped here, and a type not listed throws.
		/// </summary>
		protected void Push(GameBehaviorActionInfo gameBehaviorActionInfo)
		{
			switch (gameBehaviorActionInfo.type)
			{
				case GameBehaviorActionType.CollectContract:
					contractCollectActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.WaitForContractEndToCollect:
					waitActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.StartContract:
					contractStartActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.CollectContractToStartNeeded:
					contractCollectActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.WaitToStartContract:
					waitActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.WaitForContractEndToStartNeeded:
					waitActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.UnableToStartByResources:
					break;
				case GameBehaviorActionType.Build:
					buildActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.WaitForConstructionTimeEnd:
					waitActions.Add(gameBehaviorActionInfo);
					break;
				case GameBehaviorActionType.OpenBuilding:
					openActions.Add(gameBehaviorActionInfo);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		/// <summary>
		/// Retries planning until a pass yields no step that is short of resources. tries starts at
		/// 5 and is decremented before each pass, so at most six passes run. Example: missing Wood
		/// 10 yields a short step whose lackingResources is Money 3. Wood 10 is removed and Money
		/// 30 is added (3 × 10), the other steps are released, and the next pass plans for Money
		/// 30. If the last pass still has short steps, its results stay in solutionBuffer.
		/// </summary>
		protected void FillSolutions(AutomationTools tools, DynamicArray<GameEntityCount> missing,
			DynamicArray<GameBehaviorActionInfo> solutionBuffer)
		{
			bool solved = false;
			var buff = DynamicArray<GameBehaviorActionInfo>.Lazy.Get();

			int tries = 5;
			while (!solved && tries >= 0)
			{
				tries--;
				MergeGameEntityCount(missing);
				// Results are appended to solutionBuffer, which is empty on every pass after the
				// first because a retry clears it.
				tools.FindToFulfilRequirements(missing, solutionBuffer);

				buff.Clear();

				for (var i = 0; i < solutionBuffer.size; i++)
				{
					var sol = solutionBuffer.array[i];
					if (sol.type == GameBehaviorActionType.UnableToStartByResources)
					{
						// Short steps are released at once, so their slots are free for the next
						// pass.
						tools.UnregisterOperation(sol);
						buff.Add(sol);
					}
				}

				if (buff.Count > 0)
				{
					for (var i = 0; i < buff.size; i++)
					{
						var action = buff.array[i];
						// Removal matches by entity, not by count, so the merged entry for that
						// entity goes whatever its count.
						missing.Remove(action.actionPurpose, GameEntityCount.EntityEquality.Default);
						for (var j = 0; j < action.lackingResources.size; j++)
						{
							var gameEntityCount = action.lackingResources.array[j];
							missing.Add(new GameEntityCount(gameEntityCount.entity,
								gameEntityCount.count * action.actionPurpose.count));
						}
					}

					// Between retries every planned step hands back its slot, and the buffer is
					// emptied so the next pass starts from scratch. Steps that were short were
					// already released above, so those are skipped here.
					if (tries >= 0)
					{
						for (var i = 0; i < solutionBuffer.size; i++)
						{
							var s = solutionBuffer.array[i];
							if (s.type != GameBehaviorActionType.UnableToStartByResources)
								tools.UnregisterOperation(s);
						}

						solutionBuffer.Clear();
					}
				}
				else
				{
					solved = true;
				}
			}

			DynamicArray<GameBehaviorActionInfo>.Lazy.Return(ref buff);
		}

		/// <summary>
		/// Collapses entries with the same entity into one summed entry: Wood 2, Stone 1, Wood 3
		/// becomes Wood 5 and Stone 1. Output order follows the dictionary's enumeration, and an
		/// empty input stays empty.
		/// </summary>
		protected void MergeGameEntityCount(DynamicArray<GameEntityCount> gameEntityCounts)
		{
			if (utilMerger == null)
				utilMerger = new Dictionary<GameEntity, int>();

			utilMerger.Clear();
			var buff = DynamicArray<GameEntityCount>.Lazy.Get();
			for (int i = 0; i < gameEntityCounts.size; i++)
			{
				var gameEntityCount = gameEntityCounts.array[i];

				if (utilMerger.ContainsKey(gameEntityCount.entity))
				{
					var value = utilMerger[gameEntityCount.entity];
					value += gameEntityCount.count;
					utilMerger[gameEntityCount.entity] = value;
				}
				else
				{
					utilMerger.Add(gameEntityCount.entity, gameEntityCount.count);
				}
			}

			gameEntityCounts.Clear();

			foreach (var intDict in utilMerger)
			{
				gameEntityCounts.Add(new GameEntityCount(intDict.Key, intDict.Value));
			}

			DynamicArray<GameEntityCount>.Lazy.Return(ref buff);
		}
	}
}
