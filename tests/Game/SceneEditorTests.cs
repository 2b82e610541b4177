using System;
using System.IO;
using System.Linq;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.IO;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class SceneEditorTests : IDisposable
	{
		/// <summary>
		/// Services keep the first binding of a type, so the scene objects an earlier test bound
		/// are set aside for this test's scene to take their place, and bound again after it.
		/// </summary>
		static readonly Type[] SceneServices =
		{
			typeof(GridManager), typeof(GridCellManager), typeof(GridOperations), typeof(IBuildingManager),
			typeof(PublicReadonlyObservableCollection<IPlacingBuilding>), typeof(BuildingDisplayer),
			typeof(BuildingPlacementTool), typeof(SceneRoadBuilder), typeof(INewSceneBuildingEditor),
			typeof(ISceneBuildingEditor), typeof(ISceneEditorSfAdaptor), typeof(TrafficControlService),
		};

		readonly (Type type, object service)[] earlier;

		public SceneEditorTests()
		{
			earlier = SceneServices.Where(type => Services.Locator.HasService(type, null))
				.Select(type => (type, Services.Locator.GetService(type, null))).ToArray();
			foreach (var type in SceneServices) Services.Locator.Unbind(type);
			SceneManager.sceneLoaded += ArrangeEditor;
		}

		public void Dispose()
		{
			foreach (var type in SceneServices) Services.Locator.Unbind(type);
			foreach (var (type, service) in earlier) Services.Locator.Bind(type).ToConstant(service);
			SceneManager.sceneLoaded -= ArrangeEditor;
			SceneManager.sceneLoaded -= EditCityTests.ArrangeCityScene;
			TestGame.Unload();
			CachedWindows.Forget();
			// A placed business building leaves the next one's preview pending.
			BuildService.Active.Clear();
		}

		/// <summary>
		/// The move window's path: StartEditing and the Editing mode as ContextWindow.MoveConstruction
		/// sets them, then its reject and confirm commands.
		/// </summary>
		[Fact]
		public void MovedBuildingIsPutBackOnCancelAndKeptOnAccept()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			ArrangeMoveWindow();
			var editor = Services.Get<INewSceneBuildingEditor>();
			var commands = Services.Get<ISceneEditorSfAdaptor>();
			var pivot = placed.PlacementPivotPoint;
			var aside = placed.PlacementStaticPoint + new Vector3(3 * GridManager.CellSize, 0, 0);

			editor.StartEditing(placed, false);
			editor.EditMode = EditMode.Editing;
			Assert.True(editor.InEditMode);
			editor.BuildingMover.PlacingBuilding.ChangePosition(aside);
			Assert.NotEqual(pivot, placed.PlacementPivotPoint);
			commands.CancelEditing();

			Assert.False(editor.InEditMode);
			Assert.Equal(EditCancelingReason.Cancel, editor.EditCancelingReason);
			Assert.Equal(pivot, placed.PlacementPivotPoint);
			Assert.Equal(pivot, placed.PlayerBuildingEntity.PivotPoint);

			editor.StartEditing(placed, false);
			editor.BuildingMover.PlacingBuilding.ChangePosition(aside);
			Assert.True(commands.CanCommit);
			commands.AcceptChanges();
			commands.CancelEditing();

			Assert.Empty(editor.ObservableEditedBuildings);
			Assert.Null(editor.BuildingMover);
			Assert.False(placed.Editing);
			Assert.NotEqual(pivot, placed.PlacementPivotPoint);
			Assert.Equal(placed.PlacementPivotPoint, placed.PlayerBuildingEntity.PivotPoint);
			Assert.Equal(EditCancelingReason.Accept, editor.EditCancelingReason);
			Assert.All(placed.BuildingMovementResult.OccupiedCells, cell => Assert.Same(placed, GridCellManager.Mono.confirmedBuildings[cell]));
		}

		/// <summary>
		/// A beach building in a city whose map holds only the city zone: the mover lets it stand
		/// anywhere open.
		/// </summary>
		[Fact]
		public void BuildingOfAZoneTheMapLacksCanBeMoved()
		{
			var buildings = File.ReadAllText(Path.Combine(SettingsTests.DataFolder(), "Resources", "Xml", "buildings.xml"));
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity((ContentConfigID.Buildings,
				buildings.Replace("tags=\"\" cidrop=\"0,10001,100\"", "tags=\"BEACH\" cidrop=\"0,10001,100\""))));
			var editor = Services.Get<INewSceneBuildingEditor>();

			editor.StartEditing(placed, false);

			Assert.NotNull(editor.BuildingMover);
			Assert.False(editor.BuildingMover.HasPlacementConflicts);
		}

		/// <summary>
		/// Road mode as the HUD's EditorLogic.SetMode(Road) starts it, then a tap's PlaceRoad.
		/// </summary>
		[Fact]
		public void RoadPlacedInRoadModeIsEditedUntilAccepted()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			var editor = Services.Get<INewSceneBuildingEditor>();
			var commands = Services.Get<ISceneEditorSfAdaptor>();
			var builder = Services.Get<SceneRoadBuilder>();

			commands.StartEditing();
			commands.BuildRoad();
			Assert.True(builder.RoadBuildMode);
			var road = builder.PlaceRoad(RoadType.Straight, RoadMaterialType.Asphalt, placed.BuildingMovementResult.FrontCells.First().Pivot, false);

			Assert.Contains(road, editor.ObservableEditedBuildings);
			Assert.False(road.Persistent);
			commands.AcceptChanges();

			Assert.False(builder.RoadBuildMode);
			Assert.False(editor.InEditMode);
			Assert.True(road.Persistent);
			Assert.Contains(road, Services.Get<IBuildingManager>().PlacedBuildings);
		}

		/// <summary>
		/// Destroy mode as the HUD's EditorLogic.SetMode(Destroy) starts it, then the road mover's
		/// report of the road under the finger.
		/// </summary>
		[Fact]
		public void RoadPressedInDestroyModeIsRemovedOnAcceptAndItsBuildingLosesTheRoad()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			var commands = Services.Get<ISceneEditorSfAdaptor>();
			var builder = Services.Get<SceneRoadBuilder>();
			var roads = builder.PlaceRoads(placed.BuildingMovementResult.FrontCells, RoadMaterialType.Asphalt);
			var road = roads[0];
			Assert.True(placed.NearRoad);

			commands.StartEditing();
			commands.Remove();
			SceneRoadMover.PressedOnRoad(road);
			commands.AcceptChanges();

			Assert.DoesNotContain(road, Services.Get<IBuildingManager>().PlacedBuildings);
			Assert.Equal(roads.Count - 1, builder.placingRoads.Count);
			Assert.False(placed.NearRoad);
			Assert.False(Services.Get<INewSceneBuildingEditor>().InEditMode);
		}

		/// <summary>
		/// A straight road removed in destroy mode and put back by cancelling is no crossing for the
		/// traffic, which stops cars only at crossings.
		/// </summary>
		[Fact]
		public void RoadRemovedInDestroyModeAndPutBackOnCancelIsNoCrossing()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			var traffic = new GameObject("traffic").AddComponent<TrafficControlService>();
			var commands = Services.Get<ISceneEditorSfAdaptor>();
			var roads = Services.Get<SceneRoadBuilder>().PlaceRoads(placed.BuildingMovementResult.FrontCells, RoadMaterialType.Asphalt);
			EngineLoop.RunFrame();
			var cell = ((IPlacingRoad)roads[0]).RoadPosition;
			Assert.False(traffic.IsCrossing(cell));

			commands.StartEditing();
			commands.Remove();
			SceneRoadMover.PressedOnRoad(roads[0]);
			commands.CancelEditing();

			Assert.False(roads[0].Hidden);
			Assert.False(traffic.IsCrossing(cell));
		}

		/// <summary>
		/// Two roads placed in road mode and accepted go into the save and come back on load; one
		/// then removed in destroy mode and accepted does not.
		/// </summary>
		[Fact]
		public void RoadsAcceptedInRoadModeAreSavedAndOneRemovedInDestroyModeIsNot()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			var commands = Services.Get<ISceneEditorSfAdaptor>();
			var builder = Services.Get<SceneRoadBuilder>();
			var cells = placed.BuildingMovementResult.FrontCells.Take(2).ToList();

			commands.StartEditing();
			commands.BuildRoad();
			var roads = cells.Select(cell => builder.PlaceRoad(RoadType.Straight, RoadMaterialType.Asphalt, cell.Pivot, false)).ToList();
			commands.AcceptChanges();
			SaveTests.SaveNow();

			var saved = File.ReadAllText(SaveTests.SaveFile("save.xml"));
			Assert.All(cells, cell => Assert.Contains($"<Road x=\"{cell.X}\" y=\"{cell.Y}\" Material=\"{(int)RoadMaterialType.Asphalt}\" />", saved));

			commands.StartEditing();
			commands.Remove();
			SceneRoadMover.PressedOnRoad(roads[0]);
			commands.AcceptChanges();
			SaveTests.SaveNow();

			var game = GameService.Active;
			var loaded = game.CreatePlayer(game.SaveService.GetRecentPlayerSave());
			var road = Assert.Single(loaded.City.Entity.GetRoads());
			Assert.Equal(cells[1], road.RoadCell);
			Assert.Equal(RoadMaterialType.Asphalt, road.MaterialType);
		}

		/// <summary>
		/// The store's pick (its ConstructionSelectedEvent) and the move window's confirm button:
		/// the shipped sawmill is priced in money, the community fale in coins.
		/// </summary>
		[Theory]
		[InlineData(1002, 50, 0)]
		[InlineData(1010, 0, 10)]
		public void BuildingBoughtInTheStoreIsPaidInTheCurrencyOfItsPrice(int id, int money, int coins)
		{
			var player = EditCityTests.LoadCity();
			var move = ArrangeStoreAndMoveWindow();
			var moneyBefore = player.Money;
			var coinsBefore = player.Coins;

			Pick(id);
			Confirm(move);

			Assert.Equal(moneyBefore - money, player.Money);
			Assert.Equal(coinsBefore - coins, player.Coins);
			Assert.Equal(1, player.City.ActiveBuildingsCount(id));
		}

		[Fact]
		public void CoinPricedBuildingIsRefusedToAPlayerShortOfCoinsAndTheBankOpens()
		{
			var player = EditCityTests.LoadCity();
			var move = ArrangeStoreAndMoveWindow();
			var bank = TestGame.Hidden(TestGame.Bank());
			GameService.ActivePlayerService.Withdraw(new GameEntityCount(GameEntity.Coins, player.Coins - 9));

			Pick(1010);
			Confirm(move);

			Assert.True(bank.Visible);
			Assert.Equal(9, player.Coins);
			Assert.Equal(0, player.City.ActiveBuildingsCount(1010));

			// The player closes the bank: the purchase is dropped.
			TestGame.Tap(bank.transform.Find("close-button").gameObject);
			EngineLoop.RunFrames(60);
			Assert.False(bank.Visible);
			Assert.Equal(9, player.Coins);
		}

		/// <summary>
		/// A new player in the tutorial picks a building after the first is built: the first's
		/// building focus turned the camera's redefine on and off before the second's focus.
		/// </summary>
		[Fact]
		public void TutorialPlayerBuildsTheSawmillThenThePetHouse()
		{
			var player = EditCityTests.LoadCity();
			Assert.True(player.Tutorial.IsPrimaryTutorial());
			var move = ArrangeStoreAndMoveWindow();

			foreach (var id in new[] { 1002, 23000 })
			{
				Pick(id);
				Assert.Equal(id, move.GetComponent<uGUIMoveContextWindow>().Data.ConstructionObject.BuildingEntity.ID);
				Confirm(move);
				Assert.Equal(1, player.City.ActiveBuildingsCount(id));
			}
		}

		/// <summary>
		/// The store, move window, HUD and construction context the scene holds, and the sound and
		/// camera look-through the store pick's drop flow uses.
		/// </summary>
		static GameObject ArrangeStoreAndMoveWindow()
		{
			CityScene(typeof(SoundManager), typeof(Brineria.Game.Components.CameraLookThrough));
			var store = new GameObject("store", typeof(RectTransform));
			Child(store, "constructions", typeof(StoreItemsDataGroup));
			Child(store, "categories", typeof(StoreCategoriesTabGroup));
			Child(store, "close-button");
			store.AddComponent<StoreUI>();
			var move = ArrangeMoveWindow();
			HUD();
			EngineLoop.RunFrame();
			return move;
		}

		/// <summary>
		/// The construction context and the move window with its buttons, as the scene holds them:
		/// a building selected in edit mode opens the move window and closes the context.
		/// </summary>
		static GameObject ArrangeMoveWindow()
		{
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var move = new GameObject("move-context", typeof(RectTransform));
			foreach (var name in new[] { "CONFIRM-BTN", "DESTROY-BTN", "ROTATE-BTN", "REJECT-BTN" })
				Child(move, name);
			move.AddComponent<uGUIMoveContextWindow>();
			return move;
		}

		/// <summary>
		/// What the store emits when a building is picked, and the frames in which the picked
		/// building drops from the sky before it can be confirmed.
		/// </summary>
		static void Pick(int building)
		{
			Context.Game.Emit(new ConstructionSelectedEvent { item = GameData.Buildings.GetByID(building) });
			EngineLoop.RunFrames(60);
		}

		static void Confirm(GameObject move)
		{
			TestGame.Tap(move.transform.Find("CONFIRM-BTN").gameObject);
			EngineLoop.RunFrames(30);
		}

		static void ArrangeEditor(Scene scene, LoadSceneMode mode)
		{
			new GameObject("Editor").AddComponent<SceneBuildingEditor>();
		}

		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				cacheHUDWindow = null;
				cacheStoreUI = null;
				moveContextWindow = null;
			}
		}

		/// <summary>
		/// A road edge setting covering only the last free side around a road has its piece
		/// watched under that side's cell.
		/// </summary>
		[Fact]
		public void RoadEdgePieceIsWatchedUnderTheCellOfTheSideItsSettingCovers()
		{
			var placed = EditCityTests.PlaceSawmill(EditCityTests.LoadCity());
			var edges = new GameObject("edges").AddComponent<Edges>();
			EngineLoop.RunFrame();
			var road = (IPlacingRoad)Services.Get<SceneRoadBuilder>().PlaceRoads(placed.BuildingMovementResult.FrontCells, RoadMaterialType.Asphalt)[0];
			var sides = edges.GetFreeOffsets(road, out var cells).freeSides;
			var side = new SideSetting { cellOffsetEntity = new CellOffsetEntity { freeSides = new() { sides[^1] } }, prefabs = new() { new GameObject("edge") } };
			ConfigFile<RoadEdgeConfig>.Lazy = ScriptableObject.CreateInstance<RoadEdgeConfig>();
			ConfigFile<RoadEdgeConfig>.Lazy.roadEdgeSettings = new() { new() { materialType = RoadMaterialType.Asphalt, settings = new() {
				new() { roadType = ConfigService.RoadsConfig.GetRoadTypeByIndex(road.RoadIndex), sideSettings = new() { side } } } } };

			Assert.NotEqual(cells[0], cells[^1]);
			Assert.Equal(cells[^1], edges.Redraw(road));
			ConfigFile<RoadEdgeConfig>.Lazy = null;
		}

		private class Edges : RoadEdgeService
		{
			public GridCell Redraw(IPlacingRoad road)
			{
				RecalculateRoadEdges(edges[road]);
				return edges[road].edgeCells[0].occupiedCell;
			}
		}

		class NewItemsStore : StoreUI { public override void Initialize() { model.Initialize(Data); } }

		[Fact]
		public void BuildButtonBadgeStaysWhileANewStoreItemRemains()
		{
			CachedWindows.Forget();
			var buildings = File.ReadAllText(Path.Combine(SettingsTests.DataFolder(), "Resources", "Xml", "buildings.xml"));
			Load((ContentConfigID.Buildings, buildings.Replace("</Buildings>",
				"<Building id=\"21002\" name=\"Pier\" building_class=\"2\" buildZoneX=\"9\" buildZoneY=\"1\" tags=\"\" /></Buildings>")));
			new GameObject("store").AddComponent<NewItemsStore>();
			var hud = HUD();
			// What each layout pass asks before it shows the badge.
			var badge = typeof(uGUIHUDWindow).GetMethod("HasNewConstructions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

			Assert.True((bool)badge.Invoke(hud, null));
			Assert.True((bool)badge.Invoke(hud, null));
		}
	}
}
