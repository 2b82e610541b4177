/*
 * Tests city editing in a loaded city scene: moving a building and storing it to the box, road
 * connection by road material, assembling a modular building, one building animation, the map
 * editor, and the batched radial spot search. Most tests call LoadCity, which hooks
 * ArrangeCityScene onto sceneLoaded so the loading scene gets its city objects and grid.
 * PlaceSawmill then puts a sawmill down and commits it to the city. Dispose unhooks the handler
 * and unloads the game. The "Engine" collection keeps these tests from running in parallel with
 * others in that collection.
 */
using System;
using System.Linq;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.Store;
using BRARIMEX.ServiceLocation;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Project.Game.Configuration;
using Promises;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class EditCityTests : IDisposable
	{
		public void Dispose()
		{
			// LoadCity adds this handler on every call, so without this line the handlers would
			// pile up and a later scene load would be arranged more than once.
			SceneManager.sceneLoaded -= ArrangeCityScene;
			TestGame.Unload();
		}

		[Fact]
		public void MovedBuildingFreesItsOldCellsAndOneStoredToTheBoxLeavesTheGridForTheInventory()
		{
			var player = LoadCity();
			var placed = PlaceSawmill(player);
			var sawmill = placed.BuildingEntity;
			// Maps each cell to the confirmed building on it; the move and removal asserts below
			// read it.
			var cells = GridCellManager.Mono.confirmedBuildings;
			// Copied to a list because OccupiedCells is read again after the move and would then
			// give the new cells.
			var oldCells = placed.BuildingMovementResult.OccupiedCells.ToList();

			// The move is bracketed by a unit of work, and the grid only shows the new cells once
			// it is disposed.
			var edit = placed.GetUnitOfWork();
			// Moves the building three whole cells along x from its placement point.
			placed.ChangePosition(placed.PlacementStaticPoint + new Vector3(3 * GridManager.CellSize, 0, 0));
			edit.Dispose();

			var newCells = placed.BuildingMovementResult.OccupiedCells.ToList();
			Assert.Empty(newCells.Intersect(oldCells));
			Assert.All(oldCells, cell => Assert.False(cells.ContainsKey(cell)));
			Assert.All(newCells, cell => Assert.Same(placed, cells[cell]));
			Assert.Equal(placed.PlacementPivotPoint, placed.PlayerBuildingEntity.PivotPoint);

			// Taken before the removal, so the assert below can check a rise of exactly one.
			var box = sawmill.GetFreeCount();
			GameState.DestroyBuildingFLow(placed, true).AsPromise();
			// The destroy flow runs as a promise, so frames are pumped before its results are
			// checked.
			for (int i = 0; i < 5; i++) EngineLoop.RunFrame();

			Assert.Equal(box + 1, sawmill.GetFreeCount());
			Assert.False(player.City.Entity.ContainsBuilding(placed.PlayerBuildingEntity));
			Assert.DoesNotContain(placed, Services.Get<IBuildingManager>().PlacedBuildings);
			Assert.All(newCells, cell => Assert.False(cells.ContainsKey(cell)));
		}

		[Fact]
		public void AsphaltRoadPlacedInFrontOfABuildingConnectsIt()
		{
			var placed = PlaceSawmill(LoadCity());
			Assert.False(placed.NearRoad);

			// Roads go exactly on the building's front cells, the cells that NearRoad checks.
			Services.Get<SceneRoadBuilder>().PlaceRoads(placed.BuildingMovementResult.FrontCells, RoadMaterialType.Asphalt);

			Assert.True(placed.NearRoad);
		}

		[Fact]
		public void DirtRoadInFrontOfABuildingDoesNotConnectIt()
		{
			var placed = PlaceSawmill(LoadCity());

			var builder = Services.Get<SceneRoadBuilder>();
			var front = placed.BuildingMovementResult.FrontCells;

			builder.PlaceRoads(front, RoadMaterialType.Dirt);

			// The dirt road is laid, so the false NearRoad below comes from the material and not
			// from a missing road.
			Assert.All(front, cell => Assert.True(builder.placingRoads.ContainsKey(cell)));
			Assert.False(placed.NearRoad);
		}

		[Fact]
		public void PartsBuildingAssembledWithTwoFloorsTakesOneGroundAndAModulePerFloor()
		{
			LoadCity();
			var tool = BuildingPlacementTool.Mono;
			var rock = GameData.Buildings.GetByID(1004);
			// Guards the test data: only a Parts building assembles from modules.
			Assert.Equal(ComplexConstructionType.Parts, rock.buildingConstructionType);
			// One ground module and two indexed floor modules, so a two-floor assembly has a
			// module for each floor.
			rock.buildingModules.Add(new BuildingModule { name = "Rock.Ground", type = BuildingModuleType.Ground });
			rock.buildingModules.Add(new BuildingModule { name = "Rock.Module_1", type = BuildingModuleType.Module, index = 1 });
			rock.buildingModules.Add(new BuildingModule { name = "Rock.Module_2", type = BuildingModuleType.Module, index = 2 });
			var placed = tool.PlaceBuilding(rock.ID, tool.FindSpotForBuilding(rock, Vector3.zero).buildingSpot);

			placed.PlacingWrapper.AssembleRandom(2);
			for (int i = 0; i < 5; i++) EngineLoop.RunFrame();

			var added = placed.PlacingWrapper.complexBuilding.lastRequest.addedModules;
			// Two floors give 3 modules in all: 1 ground plus 1 module for each floor.
			Assert.Equal(3, added.Count);
			Assert.Single(added, module => module.module.type == BuildingModuleType.Ground);
		}

		[Fact]
		public void BuildingAnimationPlayerStopsTheRemoveAnimation()
		{
			var player = new GameObject("building", typeof(Animator)).AddComponent<BuildingAnimationPlayer>();

			Assert.True(player.Play(BuildingAnimationState.StopRemove));
		}

		[Fact]
		public void MapEditorEnabledInTheCitySceneEditsTheCitysMap()
		{
			LoadCity();

			var editor = new GameObject("map editor").AddComponent<MapEditor>();

			Assert.NotNull(editor.currentMapEntity);
			// The editor takes the map entity that has the same name as the active scene.
			Assert.Equal(SceneManager.GetActiveScene().name, editor.currentMapEntity.name);
		}

		/// <summary>
		/// A spot search in which no cell passes, as in a crowded area: it waits for the end of the
		/// frame after each batch of cells rather than trying them all in one frame.
		/// </summary>
		[Fact]
		public void SpotSearchWhoseCellsAllFailWaitsAFrameAfterEachBatchOfCells()
		{
			LoadCity();
			var tests = 0;
			// The test rejects every cell, so the search never finds a spot and the callback is
			// never run.
			var search = GridOperations.AsyncRadialSpotFinder(new BuildingPositionSearchParameters
			{
				buildingEntity = GameData.Buildings.GetByID(1002),
				test = result => { tests++; return false; }
			}, spot => { });

			// The first MoveNext runs the search up to its first yield.
			Assert.True(search.MoveNext());
			Assert.IsType<WaitForEndOfFrame>(search.Current);
			// Four batches of the per-frame cell count are tried before that first wait.
			Assert.Equal(4 * GridOperations.CellTestsPerFrame, tests);
		}

		/// <summary>
		/// A sawmill placed by the placement tool and committed to the city, as the build flow does.
		/// </summary>
		internal static IPlacingBuilding PlaceSawmill(Player player)
		{
			var tool = BuildingPlacementTool.Mono;
			var sawmill = GameData.Buildings.GetByID(1002);
			var placed = tool.PlaceBuilding(sawmill.ID, tool.FindSpotForBuilding(sawmill, Vector3.zero).buildingSpot);
			// Disposing the unit of work right away commits the placement to the grid before the
			// city builds it.
			placed.GetUnitOfWork().Dispose();
			// A negative result from Build means the city refused the building.
			Assert.True(player.City.Build(placed.PlayerBuildingEntity) >= 0);
			return placed;
		}

		/// <summary>
		/// Loads the game and runs until its city's scene is loaded; each loaded scene gets the
		/// objects a Unity city scene holds (the camera, managers and sun of TestGame.CityScene, the
		/// grid managers, the road builder).
		/// </summary>
		internal static Player LoadCity(params (ContentConfigID id, string xml)[] configs)
		{
			// Hooked before the load starts, so the city scene is arranged while it loads.
			SceneManager.sceneLoaded += ArrangeCityScene;
			Assert.True(TestGame.LoadCity(out var player, configs));
			// One frame lets the freshly loaded scene start up before the tests use it.
			EngineLoop.RunFrame();
			return player;
		}

		internal static void ArrangeCityScene(Scene scene, LoadSceneMode mode)
		{
			TestGame.CityScene();
			TestGame.ArrangeGrid();
		}
	}
}
