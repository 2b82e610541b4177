/*
 * Holds the one active building-opening flow in a static field and moves it through its status
 * values as outside events report placing, placement, the roof jump, construction end, the
 * worker's arrival and the item search. InitializeFlow rebuilds the scene for a loaded or ongoing
 * flow by spawning its professional according to the stored status. Query methods tell other code
 * whether a building, entity or professional belongs to the flow and which required item a
 * building can drop. A separate static list, guarded by disposable tokens, marks player buildings
 * whose search is blocked.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;
namespace Brineria.Game.AI
{
	public class BuildingOpeningFlowService
	{
		/// <summary>
		/// The single active flow; null means no flow, and most queries then return false or null.
		/// </summary>
		private static BuildingOpeningFlow _mono;

		public BuildingOpeningFlowService()
		{
		}

		/// <summary>
		/// Shared by every caller; BlockSearch adds entries and only disposing its token removes
		/// them.
		/// </summary>
		public static List<PlayerBuilding> SearchBlockedBuildings = new List<PlayerBuilding>();

		public static BuildingOpeningFlow Mono
		{
			get { return _mono; }
		}

		/// <summary>
		/// Replaces any current flow without calling Terminate.
		/// </summary>
		public static BuildingOpeningFlow Create(BuildingEntity buildingEntity)
		{
			return _mono = new BuildingOpeningFlow(buildingEntity);
		}

		public static void Load(BuildingOpeningFlow flow)
		{
			Terminate();
			_mono = flow;
			// Recomputes buildingEntity from the player building, so the BuildingEntity overload
			// of IsFlowBuilding and the match in BuildingPlacing work after loading.
			_mono.buildingEntity = flow.playerBuildingEntity.GetBuilding();
		}

		public static IEnumerator InitializeFlow()
		{
			if (Mono == null)
			{
				yield break;
			}

			// Only these two statuses spawn anything; for any other status the coroutine just
			// waits one frame.
			switch (Mono.status)
			{
				case BuildingOpeningFlowStatus.WaitingForConstructionFinish:
					yield return SpawnProfessionalWaitingForConstruction();
					break;
				case BuildingOpeningFlowStatus.SearchingForItems:
					yield return SpawnProfessionalWaitingForItems();
					var buildingService = BRARIMEX.ServiceLocation.Services.Get<IBuildingManager>();
					var placing = buildingService.GetByEntity(Mono.playerBuildingEntity);
					// The waiting-for-items focus flow is attached and set running even when the
					// spawn above ended early, because that yield break stops only the nested
					// coroutine.
					var profNearBuildingFlow = new FlowProfWaitingForItems(Mono);
					placing.FlowFocusObject = profNearBuildingFlow;
					placing.FlowFocusObject.FlowState = FlowState.Running;
					break;
			}

			yield return null;
		}

		protected static IEnumerator SpawnProfessionalWaitingForItems()
		{
			var staff = GameService.ActivePlayer.Staff;
			var playerProf = staff.FindProfessionalForBuilding(Mono.playerBuildingEntity);
			if (playerProf == null)
			{
				yield break;
			}
			var npcCityManager = BRARIMEX.ServiceLocation.Services.Get<NpcCityManager>();
			var prof = npcCityManager.SpawnProfessionalNearBuilding(playerProf);
			if (prof == null)
			{
				yield break;
			}
			Mono.professional = prof;
			// Opens the context window showing the flow's item collection for the spawned
			// professional.
			AITools.OpenCreatureContextWindow(Mono.ItemCollectionEntity, Mono.professional);
			yield return null;
		}

		public static IEnumerator SpawnProfessionalWaitingForConstruction()
		{
			var staff = GameService.ActivePlayer.Staff;
			var playerProf = staff.FindProfessionalForBuilding(Mono.playerBuildingEntity);
			if (playerProf == null)
			{
				yield break;
			}
			var npcCityManager = BRARIMEX.ServiceLocation.Services.Get<NpcCityManager>();
			var prof = npcCityManager.SpawnProfessionalNearBuilding(playerProf);
			if (prof == null)
			{
				yield break;
			}
			Mono.professional = prof;
			yield return AITools.InitializeSpeedupWorker(Mono.professional, Mono.playerBuildingEntity);
		}

		public static void Terminate()
		{
			_mono = null;
		}

		public static bool ProfessionalWaitingForItems(RuntimeProfessional professional)
		{
			// True only while the flow is searching for items and this is its bound professional.
			return _mono != null && _mono.professional == professional && _mono.status == BuildingOpeningFlowStatus.SearchingForItems;
		}

		public static bool BuildingWaitingForItems(PlayerBuilding playerBuildingEntity)
		{
			// Matches on the building alone, whatever the status.
			return _mono != null && _mono.playerBuildingEntity == playerBuildingEntity;
		}

		public static bool IsFlowBuilding(PlayerBuilding buildingEntity)
		{
			return _mono != null && _mono.playerBuildingEntity == buildingEntity;
		}

		public static bool IsFlowBuilding(BuildingEntity buildingEntity)
		{
			return _mono != null && _mono.buildingEntity == buildingEntity;
		}

		public static bool IsFlowProfessional(RuntimeProfessional runtimeProfessional)
		{
			if (_mono == null)
			{
				return false;
			}
			return _mono.professional == runtimeProfessional;
		}

		public static void BuildingPlacing(IPlacingBuilding placingBuilding)
		{
			if (_mono == null)
			{
				return;
			}
			// Placing events for other building types leave the flow untouched; a match records
			// the player building and its placing wrapper, which CutTheRibbon later reads.
			if (_mono.buildingEntity != placingBuilding.BuildingEntity)
			{
				return;
			}
			_mono.playerBuildingEntity = placingBuilding.PlayerBuildingEntity;
			_mono.PlacingBuilding = placingBuilding;
			_mono.status = BuildingOpeningFlowStatus.WaitingForPlacingFinish;
		}

		public static void BuildingPlaced(IPlacingBuilding placingBuilding)
		{
			// This setter and BuildingFinished, ProfessionalStartsSearch and
			// ProfessionalArrivedOnChopper read _mono with no null check, so each expects an
			// active flow.
			_mono.playerBuildingEntity = placingBuilding.PlayerBuildingEntity;
			_mono.PlacingBuilding = placingBuilding;
			_mono.status = BuildingOpeningFlowStatus.ProfessionalBeforeJump;
		}

		public static void ProfJumpedFromRoof()
		{
			if (_mono != null)
			{
				_mono.status = BuildingOpeningFlowStatus.WaitingForConstructionFinish;
			}
		}

		public static void BuildingFinished(IPlacingBuilding placingBuilding)
		{
			_mono.status = BuildingOpeningFlowStatus.WaitingForWorkerToArrive;
		}

		public static void ProfessionalStartsSearch(IPlacingBuilding placingBuilding)
		{
			_mono.status = BuildingOpeningFlowStatus.SearchingForItems;
		}

		public static void ProfessionalArrivedOnChopper()
		{
			_mono.status = BuildingOpeningFlowStatus.WorkerArrivedOnChopper;
		}

		public static void CutTheRibbon()
		{
			if (_mono == null)
			{
				return;
			}
			// Acts only when the flow's placing building is running a FlowHiringProfessional;
			// PlacingBuilding must already be set by BuildingPlacing or BuildingPlaced.
			var flow = _mono.PlacingBuilding.FlowFocusObject as FlowHiringProfessional;
			if (flow == null)
			{
				return;
			}
			flow.ClickCutRibbon();
		}

		public static bool HasFlowRequiredItem(BuildingEntity entity)
		{
			if (_mono == null)
			{
				return false;
			}
			if (entity == null)
			{
				return false;
			}
			if (Mono.ItemCollectionEntity == null)
			{
				return false;
			}
			if (Mono.ItemCollectionEntity.Items.IsNullOrEmpty())
			{
				return false;
			}
			// Returns true at the first item, in collection order, that the entity can drop on
			// Collect.
			for (int i = 0; i < Mono.ItemCollectionEntity.Items.Count; i++)
			{
				var nc = Mono.ItemCollectionEntity.Items[i];
				var drop = entity.CanDrop(DropEvent.Collect, nc);
				if (drop)
				{
					return true;
				}
			}
			return false;
		}

		public static ItemCount FlowRequiredItem(BuildingEntity entity)
		{
			if (_mono == null)
			{
				return null;
			}
			if (entity == null)
			{
				return null;
			}
			if (Mono.ItemCollectionEntity == null)
			{
				return null;
			}
			if (Mono.ItemCollectionEntity.Items.IsNullOrEmpty())
			{
				return null;
			}
			// Same scan as HasFlowRequiredItem, returning that first droppable item instead of a
			// flag.
			for (int i = 0; i < Mono.ItemCollectionEntity.Items.Count; i++)
			{
				var nc = Mono.ItemCollectionEntity.Items[i];
				var drop = entity.CanDrop(DropEvent.Collect, nc);
				if (drop)
				{
					return nc;
				}
			}
			return null;
		}

		public static bool IsWorkerLocked(PlayerBuilding playerBuildingEntity)
		{
			var npcManager = BRARIMEX.ServiceLocation.Services.Get<Managers.NpcManager>();
			// Independent of the flow: true when any worker occupies this building.
			var occupant = npcManager.GetWorker(worker => worker.model.OccupiedBuilding == playerBuildingEntity);
			return occupant != null;
		}

		public static void BindProfessional(RuntimeProfessional professional)
		{
			if (_mono == null)
			{
				Debug.LogError("Trying to bind professional, but there is now flow");
				return;
			}
			if (_mono.professional != null)
			{
				Debug.LogError("Trying to bind professional, but there is already a professional");
				return;
			}
			// A wrong stage is only logged and the professional is still bound, whereas no flow or
			// an existing professional stops the bind.
			if (_mono.status != BuildingOpeningFlowStatus.SearchingForProfessional)
			{
				Debug.LogError("Trying to bind professional, but progress stage is wrong");
			}
			_mono.professional = professional;
		}

		public static bool WaitingToBeBuilt(BuildingEntity buildingEntity)
		{
			// True only while placing is unfinished for this entity and a professional is already
			// bound.
			return _mono != null && _mono.buildingEntity == buildingEntity && _mono.status == BuildingOpeningFlowStatus.WaitingForPlacingFinish && _mono.professional != null;
		}

		public static IDisposable BlockSearch(PlayerBuilding playerBuilding)
		{
			// Only the first caller for a building gets a token; later calls while it is blocked
			// return null, so callers must handle null and only the token holder can lift the
			// block.
			if (SearchBlockedBuildings.Contains(playerBuilding))
			{
				return null;
			}
			SearchBlockedBuildings.Add(playerBuilding);
			var flowLock = new DisposableObject();
			// Removal on disposal is what makes CanSearch true again for the building.
			flowLock.Disposing += (source, disposing) =>
			{
				if (disposing)
				{
					SearchBlockedBuildings.Remove(playerBuilding);
				}
			};
			return flowLock;
		}

		public static bool CanSearch(PlayerBuilding playerBuilding)
		{
			return !SearchBlockedBuildings.Contains(playerBuilding);
		}
	}
}
