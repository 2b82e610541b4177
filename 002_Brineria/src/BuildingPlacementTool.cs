/*
 * Picks a spot for a building in the active player's city and starts a non-persistent placement.
 * FindSpotForBuilding loops over BuildingSpotSearchStrategy values, adding one to the enum each
 * time a stage finds nothing, until a stage succeeds or the default case ends the loop. The stages
 * try, in turn, the construction intent's spot, a position forced by ForceNextSearchAround, the
 * city's Intent/Required slots, its Optional slots, a spot beside an existing building of the same
 * type, and a radial grid search. Every candidate must pass an AND-group of zone, placed-building
 * and edited-building tests, and the radial search also checks building slots. Services are
 * resolved in Start, so searches depend on Start having run.
 */
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;

using Brineria.Game;

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;

using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX;


public class BuildingPlacementTool : MonoBehaviour
{
	/// <summary>
	/// Cached instance, filled lazily by Mono from the service locator, where Awake binds each
	/// component of this type.
	/// </summary>
	protected static BuildingPlacementTool mono;
	private BuildingPositioner _buildingPositioner;
	private GridManager _gridManager;
	private IBuildingManager _buildingManager;
	private SceneRoadBuilder _sceneRoadBuilder;
	private GridOperations _gridOperations;
	private INewSceneBuildingEditor _sceneBuildingEditor;


	public enum RoadSearchPolicy
	{
		Any,
		OnlyNearRoad
	}

	public static BuildingPlacementTool Mono
	{
		get { if (mono == null) { mono = Services.Get<BuildingPlacementTool>(); } return mono; }
	}

	private void Awake()
	{
		Services.Bind<BuildingPlacementTool>().ToConstant(this);
	}

	public static readonly Vector3 DEFAULT_SEARCH_START = new Vector3(50, 0, 50);

	/// <summary>
	/// Fields stay null until this runs, so PlaceBuilding and the searches rely on Start having
	/// been called.
	/// </summary>
	private void Start()
	{
		_gridManager = Services.Get<GridManager>();
		_buildingManager = Services.Get<IBuildingManager>();
		_sceneRoadBuilder = Services.Get<SceneRoadBuilder>();
		_buildingPositioner = Services.Get<BuildingPositioner>();
		_gridOperations = Services.Get<GridOperations>();
		_sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();
	}

	/// <summary>
	/// One-shot search origin, used only by the PredifinedSearchStartPoint stage. That stage clears
	/// it whether or not a spot is found, but it stays set if an earlier stage succeeds first.
	/// </summary>
	private Vector3? forcedPosition = null;
	
	public void ForceNextSearchAround(Vector3 forcedPos)
	{
		this.forcedPosition = forcedPos;
	}

	/// <summary>
	/// Asks the building manager for a placement that is not persisted and skips conflict testing.
	/// If a spot is given, the creation callback applies its rotation and then its position to the
	/// new placing building. Returns null when the manager returns no ticket.
	/// </summary>
	public IPlacingBuilding PlaceBuilding(int id, BuildingSpot spot = null)
	{
		var entity = Brineria.Game.GameData.Buildings.GetByID(id);
		var addParam = new BuildingAddingParam(id)
		{
			persistant = false,
			testForPlacementConflicts = false
		};


		addParam.actionAfterCreating += delegate(IPlacingBuilding building)
		{
			if (spot != null)
			{

				building.ChangeRotation(spot.rotation);
				building.ChangePosition(spot.position);

			}
		};

		var ticket = _buildingManager.Build(addParam);

		if (ticket == null)
		{
			Debug.Log("Ticket is null or position is null");
			return null;
		}

		return ticket;
	}

	/// <summary>
	/// Returns null if no stage yields a spot. On success, searchStrategy is the stage that
	/// succeeded, because done is set in that iteration and the strategy is not advanced again.
	/// </summary>
	public BuildingPlacementSpot FindSpotForBuilding(
		BuildingEntity buildingEntity,
		Vector3? defaultSearchStartPoint = null)
	{
		if (defaultSearchStartPoint == null)
		{
			defaultSearchStartPoint = CameraControl.Mono.GetPivotByTerrain();
		}

		BuildingSpotSearchStrategy strategy = BuildingSpotSearchStrategy.None;

		bool done = false;

		PlayerBuilding predefinedBuildingSpot = null;
		Brineria.Game.Player player = Brineria.GameService.ActivePlayer;
		Brineria.Game.PlayerCity city = player.City;
		BuildingSpot resultSpot = null;



		// Built once and reused by every exact-spot test below. FindPlacementSpot builds its own
		// predicate, with the slot test added.
		GroupAndPredicate<IBuildingMovementResult> predicate = PrepareFindPredicate(buildingEntity);
		
		while (!done)
		{
			switch (strategy)
			{
				case BuildingSpotSearchStrategy.None:
					strategy += 1;
					break;

				// Used only when the current build intent is for this same building. A missing
				// intent rotation or position leaves that field at its BuildingSpot default.
				case BuildingSpotSearchStrategy.PredefinedSpot:

					BuildingSpot predifinedSpot = null;
					var intent = Brineria.Game.IntentService.BuildConstruction;
					if (intent.Building != null && intent.Building == buildingEntity)
					{
						predifinedSpot = new BuildingSpot();
						if (intent.Rotation != null)
							predifinedSpot.rotation = intent.Rotation.Value;

						if (intent.Position != null)
							predifinedSpot.position = intent.Position.Value;
					}

					if (predifinedSpot == null)
					{
						strategy += 1;
					}
					else
					{
						bool succes = TestBuildingSpot(buildingEntity, predifinedSpot, predicate);
						if (succes)
						{
							resultSpot = predifinedSpot;
							done = true;
						}
						else
						{
							strategy += 1;
						}
					}

					break;


				case BuildingSpotSearchStrategy.PredifinedSearchStartPoint:

					if (forcedPosition != null)
					{
						var pos = forcedPosition.Value;
						var spot = FindPlacementSpot(buildingEntity, pos, true);
						if (spot != null)
						{
							resultSpot = spot;
							done = true;
						}
						else
						{
							strategy += 1;
						}

						forcedPosition = null;
					}
					else
					{
						strategy += 1;
					}

					break;

				// The foreach keeps the last matching Intent or Required slot, so if several slots
				// match, the later one in the list is tried. The slot's pivot is converted to the
				// building's static point for that rotation before testing.
				case BuildingSpotSearchStrategy.ProvidedExactSpot:

					predefinedBuildingSpot = null;

					foreach (var predefinedBuilding in city.Entity.GetPredefinedBuildings())
					{
						if (predefinedBuilding == null) continue;

						BuildingSlotType slotType = predefinedBuilding.SlotType;
						if (predefinedBuilding != null)
						{
							if (slotType == BuildingSlotType.Intent || slotType == BuildingSlotType.Required)
							{
								if (predefinedBuilding.Building == buildingEntity)
								{
									predefinedBuildingSpot = predefinedBuilding;
								}
							}
						}
					}

					if (predefinedBuildingSpot == null)
					{
						strategy += 1;
					}
					else
					{
						var spot = new BuildingSpot();
						var pivotPoint = predefinedBuildingSpot.PivotPoint;
						var offset = buildingEntity.PivotToStaticPoint(pivotPoint, predefinedBuildingSpot.Rotation);
						spot.position = offset;
						spot.rotation = predefinedBuildingSpot.Rotation;
						bool success = TestBuildingSpot(buildingEntity, spot, predicate);
						if (success)
						{
							resultSpot = spot;
							done = true;
						}
						else
						{
							// Cleared so the result never reports a slot whose spot failed the
							// test.
							predefinedBuildingSpot = null;
							strategy += 1;
						}
					}

					break;

				// Same procedure as the exact-spot stage, but limited to Optional slots.
				case BuildingSpotSearchStrategy.ProvidedRecommendedSpot:
					predefinedBuildingSpot = null;

					foreach (var predefinedBuilding in city.Entity.GetPredefinedBuildings())
					{
						if (predefinedBuilding != null)
						{
							if (predefinedBuilding.SlotType == BuildingSlotType.Optional)
							{
								if (predefinedBuilding.Building == buildingEntity)
								{
									predefinedBuildingSpot = predefinedBuilding;
								}
							}
						}
					}

					if (predefinedBuildingSpot == null)
					{
						strategy += 1;
					}
					else
					{
						var spot = new BuildingSpot();
						var pivotPoint = predefinedBuildingSpot.PivotPoint;
						var offset = buildingEntity.PivotToStaticPoint(pivotPoint, predefinedBuildingSpot.Rotation);
						spot.position = offset;
						spot.rotation = predefinedBuildingSpot.Rotation;
						bool success = TestBuildingSpot(buildingEntity, spot, predicate);
						if (success)
						{
							resultSpot = spot;
							done = true;
						}
						else
						{
							predefinedBuildingSpot = null;
							strategy += 1;
						}
					}

					break;

				// Runs only for buildings flagged BuildNear. It finds the same-type building
				// nearest to the start point shifted by (10, 0, 10) and tries the four sides of
				// it.
				case BuildingSpotSearchStrategy.SearchNearSameBuildings:

					if (!buildingEntity.BuildNear)
					{
						strategy += 1;
						break;
					}
					var manager = Services.Get<IBuildingManager>();
					var startingPoint = defaultSearchStartPoint ?? DEFAULT_SEARCH_START;
					var shift = new Vector3(10f, 0, 10f);

					var building = manager.FindNearestByCell(startingPoint + shift,
						it => it.BuildingEntity == buildingEntity);
					int maxCoincidences = -1;
					if (building != null)
					{
						var buildingStaticPoint = building.PlacementStaticPoint;
						var spot = new BuildingSpot
						{
							rotation = building.PlacableRotation
						};
						// Skipping |i| == |j| leaves only (±1, 0) and (0, ±1), the four orthogonal
						// neighbours. For example, with cellSize 1 and SizeX 3, i = 1 moves the
						// candidate 3 units along Vector3.left.
						for(int i = -1; i < 2; i++)
						{
							for (int j = -1; j < 2; j++)
							{
								if (BRARIMEXMath.Abs(i) == BRARIMEXMath.Abs(j)) continue;
								var offset = Vector3.left * _gridManager.cellSize * i * buildingEntity.SizeX +
											 Vector3.forward * _gridManager.cellSize * j * buildingEntity.SizeY;
								spot.position = offset + buildingStaticPoint;
								spot.rotation = building.PlacableRotation;

							
								bool success = TestBuildingSpot(buildingEntity, spot, predicate);
								if (success)
								{
									//Count match blocks
									int coincidences = 0;
									// For each candidate that passes the test, this counts how
									// many of its own four neighbours already hold the same
									// building type. A candidate is kept only if its count is
									// higher than the best so far, and maxCoincidences starts at
									// -1, so the first passing candidate is always kept. A later
									// candidate with 2 matches then replaces one with 1.
									for (int ri = -1; ri < 2; ri++)
									{
										for (int rj = -1; rj < 2; rj++)
										{
											if (BRARIMEXMath.Abs(ri) == BRARIMEXMath.Abs(rj)) continue;
											
											var offsetr = Vector3.left * _gridManager.cellSize * ri * buildingEntity.SizeX +
											 Vector3.forward * _gridManager.cellSize * rj * buildingEntity.SizeY;
											var pl = manager.GetByPosition(spot.position + offsetr);
											if (pl != null && pl.BuildingEntity == buildingEntity)
											{
												coincidences++;
											}
										}
									}

									if (coincidences > maxCoincidences)
									{
										maxCoincidences = coincidences;
										if (resultSpot == null) resultSpot = new BuildingSpot();

										resultSpot.position = spot.position;
										resultSpot.rotation = spot.rotation;

										done = true;



									}
								}
							}
						}

						// This break leaves the switch, not the loops. The loops have already
						// tried all four sides.
						if (done) break;

						
					}

					if (!done)
					{
						strategy += 1;
					}
					break;


				// The last fallback is a radial search with slot checks, starting from the
				// caller's start point or the camera pivot.
				case BuildingSpotSearchStrategy.Search:
					//Otherwise try to search for place
					var startPosition = defaultSearchStartPoint.HasValue
						? defaultSearchStartPoint.Value
						: DEFAULT_SEARCH_START;

					var finalBuildingSpot = FindPlacementSpot(buildingEntity, startPosition, true);
					if (finalBuildingSpot != null)
					{
						resultSpot = finalBuildingSpot;
						done = true;
					}
					else
					{
						strategy += 1;
					}
					break;
				// Reached once the strategy value matches no stage. It ends the loop, and
				// resultSpot stays null unless a stage set it.
				default:
					done = true;
					break;
			}
		}

		if (resultSpot == null)
		{
			return null;
		}

		return new BuildingPlacementSpot
		{
			buildingSpot = resultSpot,
			searchStrategy = strategy,
			predefinedBuilding = predefinedBuildingSpot
		};
	}

	/// <summary>
	/// Adds the building-slot test to the base predicate when requested. It then passes the
	/// combined check to GridOperations.RadialSpotFinder, which searches outward from
	/// cameraLookPoint beginning at startRotation.
	/// </summary>
	protected BuildingSpot FindPlacementSpot(BuildingEntity building, Vector3 cameraLookPoint,
											 bool checkPredefinedSlots = true,
											 PlacableRotation startRotation = PlacableRotation.NorthWest)
	{
		GroupAndPredicate<IBuildingMovementResult> predicate = PrepareFindPredicate(building);

		if (checkPredefinedSlots)
		{
			predicate.Add(GridOperations.TestBuildingSlots);
		}

		var lastSpot = _gridOperations.RadialSpotFinder(building, cameraLookPoint,
			predicate.Evaluate, startRotation);

		return lastSpot;
	}

	/// <summary>
	/// Borrows a pooled EntityMovementResult, fills it with the building, rotation and position,
	/// and evaluates the predicate on it. The entry goes back to the pool when the using block
	/// ends, so only the bool leaves this method.
	/// </summary>
	private static bool TestBuildingSpot(BuildingEntity buildingEntity, BuildingSpot spot,
		Predicate<IBuildingMovementResult> predicate)
	{
		var testResult = true;

		using (PoolEntry<EntityMovementResult> entry = EntityMovementResult.ObjectPool.GetEntry())
		{
			var movementResult = entry.Value;
			movementResult.SetBuilding(buildingEntity, spot.rotation, spot.position);
			testResult = predicate(movementResult);
		}
		return testResult;
	}

	/// <summary>
	/// Every added test must pass: the building's zone rules, no overlap with placed buildings, and
	/// no overlap with edited buildings.
	/// </summary>
	private static GroupAndPredicate<IBuildingMovementResult> PrepareFindPredicate(BuildingEntity building)
	{
		GroupAndPredicate<IBuildingMovementResult> listPredicate = new GroupAndPredicate<IBuildingMovementResult>();

		listPredicate.Add(x => GridOperations.TestZone(x, building));
		listPredicate.Add(GridOperations.TestAgainstPlaced);
		listPredicate.Add(GridOperations.TestAgainstEdited);
		return listPredicate;
	}

	/// <summary>
	/// Collects the grid cells under professional NPCs that have a view. It returns false if any
	/// cell the building would occupy is one of them. Both pooled collections are returned before
	/// the result is given back.
	/// </summary>
	private static bool TestNotOnCharacters(IBuildingMovementResult buildingMovementResult)
	{
		HashSet<GridCell> occupiedCells = HashSetPool<GridCell>.Lazy.Get();
		DynamicArray<RuntimeNpc> npcs = DynamicArray<RuntimeNpc>.Lazy.Get();

		NpcManager.Mono.FillProfessionals(npcs);
		for (int i = 0; i < npcs.Count; i++)
		{
			RuntimeNpc runtimeNpc = npcs[i];

			if (!runtimeNpc.HasView) continue;


			var gridTransformGridCell =
				GridCell.FromPosition(runtimeNpc.GameObject.transform.position);
			occupiedCells.Add(gridTransformGridCell);
		}

		bool conflictFound = false;
		for (int index = 0; index < buildingMovementResult.OccupiedCells.Count; index++)
		{
			var gridCell = buildingMovementResult.OccupiedCells[index];
			if (!occupiedCells.Contains(gridCell)) continue;

			conflictFound = true;
			break;
		}

		HashSetPool<GridCell>.Lazy.Return(occupiedCells);
		DynamicArray<RuntimeNpc>.Lazy.Return(npcs);

		return !conflictFound;
	}
}

/// <summary>
/// Result of FindSpotForBuilding, holding the chosen spot, the stage that found it and the slot it
/// came from.
/// </summary>
public class BuildingPlacementSpot
{
	public BuildingSpotSearchStrategy searchStrategy;
	public BuildingSpot buildingSpot;
	/// <summary>
	/// Set only when one of the two predefined-slot stages succeeds, and null for every other
	/// stage.
	/// </summary>
	public PlayerBuilding predefinedBuilding;
}
