/*
 * Finishes the selected contract at once, then moves focus to another building of the same kind
 * that has a running income contract. DoExecute boosts the contract at indexRef in the bound
 * queue. When that yields results, it starts a coroutine that searches grid cells outward from the
 * building's first occupied cell and focuses the building it finds. CanExecute allows this only
 * for the queue's active contract when that contract is not force-expiring, not complete, and has
 * a construction.
 */
namespace Brineria.Game.UI.uGUI.Windows {
	using System;
	using BRARIMEX;
	using UnityEngine;
	using System.Collections;
	using System.Linq;


	using Promises;
	using CityBuilder.Grid;
	using CityBuilder.Buildings;
	using Brineria.Game.Commands;
	using CityBuilder.Buildings.Data;


	public class CraftContextCompleteNowCommand: ReactiveCommand {
		public ILiveValue<int> indexRef;
		public ILiveValue<PlayerContractQueue> queueRef;

		protected override void DoExecute() {
			var queue = queueRef.GetValue(null);
			var idx = indexRef.GetValue(0);
			var contract = queue[idx];

			var hasResults = ContractService.BoostContract(contract);
			if(hasResults) {
				PromiseHelpers.AsPromise(JumpToNextBuilding(contract.Construction));
			}
		}

		/// <summary>
		/// The search runs in two passes. The first looks for a building of the same entity whose
		/// live income contract uses the same job entity. If none is found, the second drops the
		/// job match. The start cell itself is always rejected.
		/// </summary>
		protected IEnumerator JumpToNextBuilding(PlayerBuilding playerBuilding) {
			var thisBuildingEntity = playerBuilding.GetBuilding();
			var thisJobEntityContract = playerBuilding.Contract.JobEntity;
			var parameters = new CellPositionSearchParameters() {
				start = playerBuilding.GetPlacingBuilding().BuildingMovementResult.OccupiedCells.FirstOrDefault()
			};

			parameters.test = (cell) => {
				if (cell == parameters.start) {
					return false;
				}
				var building = GridCellManager.Mono.confirmedBuildings.TryGet(cell);
				if(building == null) {
					return false;
				}
				if(building.BuildingEntity != thisBuildingEntity) {
					return false;
				}
				var contract = building.PlayerBuildingEntity.Contract;
				if(contract == null) {
					return false;
				}
				if(contract.Purpose != ContractType.Income) {
					return false;
				}
				if (contract.view.Data.HasForceExpiration) {
					return false;
				}
				if (contract.TimeLeft <= 0) {
					return false;
				}
				if (contract.JobEntity != thisJobEntityContract) {
					return false;
				}

				return true;
			};

			// Both passes are limited to 7 layers. The previous layer limit is restored before
			// either early exit below.
			GridOperations.CellTestsPerFrame = 200;
			var tempLayer = GridOperations.MaxRadialSearchLayer;
			GridOperations.MaxRadialSearchLayer = 7;
			yield return GridOperations.AsyncRadialCellFinderCoroutine(parameters);
			// Fallback pass: the same tests as the first pass, without the job entity match.
			if (parameters.result == null) {
				parameters.test = (cell) => {
					if (cell == parameters.start) {
						return false;
					}
					var building = GridCellManager.Mono.confirmedBuildings.TryGet(cell);
					if(building == null) {
						return false;
					}
					if(building.BuildingEntity != thisBuildingEntity) {
						return false;
					}
					var contract = building.PlayerBuildingEntity.Contract;
					if(contract == null) {
						return false;
					}
					if(contract.Purpose != ContractType.Income) {
						return false;
					}
					if (contract.view.Data.HasForceExpiration) {
						return false;
					}
					if (contract.TimeLeft <= 0) {
						return false;
					}

					return true;
				};

				yield return GridOperations.AsyncRadialCellFinderCoroutine(parameters);
			}

			GridOperations.MaxRadialSearchLayer = tempLayer;
			if (parameters.result == null) {
				yield break;
			}

			// The result is a cell, so the building placed there is looked up again before it is
			// focused.
			var nextPlacing = GridCellManager.Mono.confirmedBuildings.TryGet(parameters.result);
			if (nextPlacing == null) {
				yield break;
			}

			nextPlacing.Focuser().Focus();
		}

		public override bool CanExecute() {
			return this.CanExecute(true);
		}

		public bool CanExecute(bool usePlacingCheck) {
			var queue = this.queueRef.GetValue(null);
			if (queue == null) {
				return false;
			}

			// Defaulting to -1 means an unset index disables the command.
			var idx = indexRef.GetValue(-1);
			if(idx < 0) {
				return false;
			}

			var contract = queue[idx];
			if(contract == null) {
				return false;
			}

			// Only the queue's active contract can be completed; any other index returns false.
			if(contract != queue.GetActiveContract()) {
				return false;
			}

			if (contract.view.Data.HasForceExpiration) {
				return false;
			}

			if(contract.IsComplete()) {
				return false;
			}

			var playerBuilding = contract.Construction;
			if (playerBuilding == null) {
				return false;
			}

			// With no placing object for the building the command stays enabled. Only a placing
			// object whose interactions are blocked disables it.
			if (usePlacingCheck) {
				var placing = BuildService.FindObject(playerBuilding);
				if (placing == null) {
					return true;
				}

				if (placing.InteractionsBlocked) {
					return false;
				}
			}

			return true;
		}
	}
}
