/*
 * Describes planned steps and how they are ordered, plus a minimal task entity that only stores an
 * objective and a step limit. GameBehaviorActionInfo records one step and is built through one
 * factory per kind of step. GameBehaviorActionInfoComparer mostly puts steps that can act now
 * ahead of waiting ones, and FindBestFulfillmentSolutions sorts candidates with it before
 * accepting them.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX.Collections;

namespace Brineria.Game.BehaveAutomation
{
	/// <summary>
	/// Only the constructor sets values, and only Objective and MaxSteps. ID and QuestEntity keep
	/// their defaults of 0 and null.
	/// </summary>
	public class FakeTaskEntity : IHaveID, IQuestTaskEntity
	{
		public FakeTaskEntity(AdvanceableBase objective, int maxSteps)
		{
			Objective = objective;
			MaxSteps = maxSteps;
		}

		public int ID { get; private set; }
		public IQuestEntity QuestEntity { get; private set; }
		public AdvanceableBase Objective { get; private set; }
		public int MaxSteps { get; private set; }
	}

	/// <summary>
	/// Each factory sets type and only the fields that kind of step uses; the rest stay at their
	/// defaults. As a struct it is copied by value, but reference fields such as lackingResources
	/// are shared between copies.
	/// </summary>
	public struct GameBehaviorActionInfo
	{
		public GameBehaviorActionType type;
		public PlayerBuilding playerBuilding;
		public BuildingEntity buildingEntity;
		public JobEntity jobEntity;
		public PlayerContract playerContract;
		/// <summary>
		/// Time left for waiting steps, and 0 for steps that can act now. Both Active and the
		/// comparer depend on it.
		/// </summary>
		public int timeLeft;
		public DynamicArray<GameEntityCount> lackingResources;
		/// <summary>
		/// The requested entity count this step serves. FillSolutions multiplies lackingResources
		/// by its count when rewriting requests.
		/// </summary>
		public GameEntityCount actionPurpose;

		/// <summary>
		/// This overload leaves buildingEntity null, and the next one leaves playerBuilding null.
		/// ToString picks whichever is set.
		/// </summary>
		public static GameBehaviorActionInfo LackResources(PlayerBuilding playerBuilding, JobEntity jobEntity,
			IEnumerable<GameEntityCount> lackingResources)
		{
			return new GameBehaviorActionInfo()
			{
				playerBuilding = playerBuilding,
				jobEntity = jobEntity,
				type = GameBehaviorActionType.UnableToStartByResources,
				lackingResources = new DynamicArray<GameEntityCount>(lackingResources)
			};
		}

		public static GameBehaviorActionInfo LackResources(BuildingEntity buildingEntity, JobEntity jobEntity,
			IEnumerable<GameEntityCount> lackingResources)
		{
			return new GameBehaviorActionInfo()
			{
				buildingEntity = buildingEntity,
				jobEntity = jobEntity,
				type = GameBehaviorActionType.UnableToStartByResources,
				lackingResources = new DynamicArray<GameEntityCount>(lackingResources)
			};
		}

		/// <summary>
		/// Building and job both come from the contract itself, not from parameters.
		/// </summary>
		public static GameBehaviorActionInfo CollectNeededContract(PlayerContract contract)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.CollectContract,
				playerContract = contract,
				playerBuilding = contract.Construction,
				jobEntity = contract.JobEntity
			};
		}

		/// <summary>
		/// jobEntity is the job to start next, not the job of the running contract, which stays
		/// reachable through playerContract.
		/// </summary>
		public static GameBehaviorActionInfo WaitForContractToStartNeeded(PlayerContract contract,
			PlayerBuilding playerBuilding, JobEntity nextJobEntity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.WaitForContractEndToStartNeeded,
				playerContract = contract,
				jobEntity = nextJobEntity,
				playerBuilding = playerBuilding,
				timeLeft = contract.TimeLeft
			};
		}

		public static GameBehaviorActionInfo CollectContractToStartNeeded(PlayerContract contract,
			PlayerBuilding playerBuilding, JobEntity nextJobEntity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.CollectContractToStartNeeded,
				playerContract = contract,
				jobEntity = nextJobEntity,
				playerBuilding = playerBuilding
			};
		}

		public static GameBehaviorActionInfo WaitForContractToCollect(PlayerContract contract)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.WaitForContractEndToCollect,
				jobEntity = contract.JobEntity,
				playerContract = contract,
				playerBuilding = contract.Construction,
				timeLeft = contract.TimeLeft
			};
		}

		public static GameBehaviorActionInfo StartContract(PlayerBuilding playerBuilding, JobEntity jobEntity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.StartContract,
				jobEntity = jobEntity,
				playerBuilding = playerBuilding
			};
		}

		/// <summary>
		/// time holds how long until the job can start, so the step sorts as a timed wait.
		/// </summary>
		public static GameBehaviorActionInfo WaitForContractToStart(PlayerBuilding playerBuilding, JobEntity jobEntity, int time)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.WaitToStartContract,
				jobEntity = jobEntity,
				playerBuilding = playerBuilding,
				timeLeft = time
			};
		}


		public static GameBehaviorActionInfo Build(BuildingEntity buildingEntity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.Build,
				buildingEntity = buildingEntity
			};
		}

		public static GameBehaviorActionInfo WaitForConstructionToEnd(PlayerContract contract,
			PlayerBuilding playerBuilding, JobEntity entity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.WaitForConstructionTimeEnd,
				playerBuilding = playerBuilding,
				playerContract = contract,
				timeLeft = contract.TimeLeft,
				jobEntity = entity
			};
		}

		public static GameBehaviorActionInfo OpenBuilding(PlayerContract contract, PlayerBuilding playerBuilding,
			JobEntity entity)
		{
			return new GameBehaviorActionInfo()
			{
				type = GameBehaviorActionType.OpenBuilding,
				playerBuilding = playerBuilding,
				playerContract = contract,
				jobEntity = entity
			};
		}

		public bool Active
		{
			get { return timeLeft == 0; }
		}

		public override string ToString()
		{
			// Uses the player building's ID when one is set, and the building type otherwise, as
			// for Build steps and the building overload of LackResources.
			var target = playerBuilding == null ? buildingEntity.ToString() : playerBuilding.ID.ToString();
			return string.Format("Action:{0} on building {1}", type, target);
		}
	}


	/// <summary>
	/// Orders steps by timeLeft when both have a timer, and by type order otherwise. When only one
	/// of them has a timer, the one without a timer comes first, unless it lacks resources.
	/// </summary>
	public class GameBehaviorActionInfoComparer : IComparer<GameBehaviorActionInfo>
	{
		public static readonly GameBehaviorActionInfoComparer Default = new GameBehaviorActionInfoComparer();

		/// <summary>
		/// Example: a wait with timeLeft 30 against a start step with timeLeft 0 returns 1, so the
		/// start step sorts first. Against an untimed short-of-resources step it returns -1
		/// instead. Two timed steps of 30 and 10 put 10 first. Untimed steps of different types are
		/// ordered by the enum's numeric values.
		/// </summary>
		public int Compare(GameBehaviorActionInfo x, GameBehaviorActionInfo y)
		{
			if (x.timeLeft != 0 && y.timeLeft != 0)
			{
				if (x.timeLeft == y.timeLeft)
					return 0;
				if (x.timeLeft > y.timeLeft)
					return 1;

				return -1;
			}

			if (x.timeLeft != 0)
				return y.type == GameBehaviorActionType.UnableToStartByResources ? -1 : 1;
			if (y.timeLeft != 0)
				return x.type == GameBehaviorActionType.UnableToStartByResources ? 1 : -1;

			if (x.type == y.type)
				return 0;
			if (x.type > y.type)
				return 1;

			return -1;
		}
	}
}
