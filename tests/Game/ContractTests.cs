using System;
using System.IO;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Components;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ContractTests : IDisposable
	{
		const int Sawmill = 1002, SawmillJob = 1002;

		const string OneSecondJob =
			"<Jobs><Job id=\"1002\" caption=\"CRAFT_WOOD\" duration=\"1\"><Reward><Item entity=\"5\" objectid=\"10001\" count=\"2\" strict=\"1\" /></Reward></Job></Jobs>";

		// The sawmill's job as a crop of a second: a wood planted gives two.
		const string OneSecondCrop =
			"<Jobs><Job id=\"1002\" caption=\"CRAFT_WOOD\" duration=\"1\"><Price><Item entity=\"5\" objectid=\"10001\" count=\"1\" /></Price>" +
			"<Reward><Item entity=\"5\" objectid=\"10001\" count=\"2\" strict=\"1\" /></Reward></Job></Jobs>";

		static readonly GameEntity Wood = GameEntity.Item(10001);

		public void Dispose()
		{
			DragToolManager.Mono.fakeTouchEvent = false;
			TestGame.Unload();
		}

		[Fact]
		public void ContractStartedInABuildingProducesItsItemAfterItsDurationAndCollectingStoresIt()
		{
			// The sawmill's job made a second long: game time runs with the clock.
			var player = LoadCity((ContentConfigID.Jobs, OneSecondJob));
			var building = PlaceBuilding(player, Sawmill);

			var contract = Launch(building);
			ContextWindow.Mono.CollectMoney(building);
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.Same(contract, building.contractQueue.GetActiveContract());

			TestGame.RunFramesUntil(contract.IsComplete);
			Assert.True(contract.IsComplete());
			Assert.Equal(0, player.Inventory.Count(Wood));

			ContextWindow.Mono.CollectMoney(building);
			Assert.Equal(2, player.Inventory.Count(Wood));
			Assert.True(building.contractQueue.IsEmpty);
		}

		[Fact]
		public void CompleteNowPaysCoinsForTheTimeLeftAndTheItemIsCollectedWithoutWaiting()
		{
			var player = LoadCity();
			// Speed-ups are free during the primary tutorial; this player is past it.
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			var building = PlaceBuilding(player, Sawmill);
			var contract = Launch(building);
			var coins = player.Coins;
			var price = contract.GetCoinsPriceToForce();
			Assert.True(price > 0);

			// What the craft window's process view binds to its complete-now button.
			var completeNow = new CraftContextCompleteNowCommand
			{
				indexRef = LiveValue.Create(0),
				queueRef = LiveValue.Create(() => building.contractQueue)
			};
			Assert.True(completeNow.CanExecute());
			completeNow.TryExecute();
			Assert.Equal(coins - price, player.Coins);

			for (var i = 0; i < 100 && player.Inventory.Count(Wood) == 0; i++)
				EngineLoop.RunFrame();
			Assert.True(contract.TimeLeft > 0);
			Assert.Equal(2, player.Inventory.Count(Wood));
			Assert.True(building.contractQueue.IsEmpty);
			Assert.False(completeNow.CanExecute());
		}

		[Fact]
		public void SecondContractIsRefusedWhileTheBuildingsOnlySlotIsTaken()
		{
			var player = LoadCity();
			var building = PlaceBuilding(player, Sawmill);
			var first = Launch(building);

			var second = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, GameData.Jobs.GetByID(SawmillJob));
			Assert.Equal((int)PlayerCommerce.Error.ContractQueueIsFull, ContextWindow.Mono.LaunchContract(building, second));

			Assert.Equal(new[] { first }, building.contractQueue.Contracts);
			// Contracts compare by value, and the refused one is the same job on the same building.
			Assert.Same(first, Assert.Single(player.Commerce.contracts));
		}

		[Fact]
		public void SawmillBoughtFromTheStoreIsPaidAndBuiltForItsTime()
		{
			var player = LoadCityWithStore();
			var sawmill = GameData.Buildings.GetByID(Sawmill);
			var money = player.Money;
			// The shipped build settings price the first sawmill at 50 money and build it in 60 seconds.
			Assert.Equal(50, sawmill.GetPrice(player, CurrencyType.Money));

			// The store's pick places a preview; buying it builds the construction there.
			Assert.True(BuildService.TryBuild(sawmill, CurrencyType.Money));
			var placed = BuildService.Active.Construction;
			Assert.NotNull(placed.PlacingWrapper.complexBuilding);
			Assert.True(BuildService.Build(sawmill, CurrencyType.Money));

			var building = placed.PlayerBuildingEntity;
			Assert.True(player.City.Entity.ContainsBuilding(building));
			Assert.Same(placed, Services.Get<IBuildingManager>().GetByEntity(building));
			Assert.Equal(money - 50, player.Money);
			Assert.False(building.IsOpen);
			Assert.InRange(building.Contract.TimeLeft, 59, 60);
		}

		/// <summary>
		/// A dialog's speech that points at a building with its assist, in a scene without the tutorial finger.
		/// </summary>
		[Fact]
		public void FocusWithTheAssistOnABuildingWithoutATutorialFingerRunsItsFlowUntilTheFocusEnds()
		{
			var player = LoadCityWithStore();
			// The scene's contract window, which a building's focus closes.
			new GameObject("contract-window").AddComponent<uGUIConstructionContextController>();
			var sawmill = PlaceBuilding(player, Sawmill).GetPlacingBuilding();

			var focus = TaskService.FocusOnEntity(GameEntity.Construction(Sawmill), true);
			EngineLoop.RunFrames(5);
			var flow = sawmill.FlowFocusObject.FlowProcess;
			Assert.Equal(PromiseState.Pending, flow.State);

			// The speech's end ends the focus, and with it the flow.
			focus.Dispose();
			EngineLoop.RunFrames(5);
			Assert.Equal(PromiseState.Resolved, flow.State);
		}

		/// <summary>
		/// A construction finished for coins keeps the currency on its contract, which the save writes
		/// and the next load reads back.
		/// </summary>
		[Fact]
		public void ConstructionBoostedWithCoinsLoadsBackFromTheSave()
		{
			LoadCityWithStore();
			var sawmill = GameData.Buildings.GetByID(Sawmill);
			Assert.True(BuildService.TryBuild(sawmill, CurrencyType.Money));
			var placed = BuildService.Active.Construction;
			Assert.True(BuildService.Build(sawmill, CurrencyType.Money));

			Assert.Equal(0, ContextWindow.Mono.BoostConstruction(placed.PlayerBuildingEntity, CurrencyType.Coins));
			GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Critical);

			var game = GameService.Active;
			var loaded = game.CreatePlayer(game.SaveService.GetRecentPlayerSave());
			Assert.Equal(CurrencyType.Coins, Assert.Single(loaded.Commerce.contracts).ForceCurrencyType);
		}

		[Theory]
		[InlineData(1003, 10001)]
		[InlineData(1004, 10002)]
		public void ClearingAWorldObjectPaysItsRewardAndRemovesItFromTheCity(int worldObject, int item)
		{
			var player = LoadCity();
			var building = PlaceBuilding(player, worldObject);
			var placed = building.GetPlacingBuilding();
			var job = GameData.Jobs.GetByID(worldObject);
			Assert.True(job.IsDestroyJob);

			// A clearing job is ready as it starts; its reward is collected and the object goes.
			Launch(building, job.ID);
			for (var i = 0; i < 10; i++)
				EngineLoop.RunFrame();
			// What a tap on the object does then: nothing is left to collect.
			UIBuildingControl.ByEntity(building)?.OnUIClick();

			Assert.Equal(2, player.Inventory.Count(GameEntity.Item(item)));
			Assert.False(player.City.Entity.ContainsBuilding(building));
			Assert.Null(Services.Get<IBuildingManager>().GetByEntity(building));
			Assert.DoesNotContain(placed, GridCellManager.Mono.confirmedBuildings.Values);
			GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Critical);
			Assert.DoesNotContain("ID=\"" + worldObject + "\"", File.ReadAllText(GameSaveService.DirectoryPath + "/save.xml"));
		}

		/// <summary>
		/// The field tools as the craft window's items start them when dragged out, then swept over
		/// the sawmill (its view's collider, as its prefab holds it; the ray fed as the item view's
		/// FinishDrag feeds it): planting starts the crop there and pays its seed, harvesting
		/// collects what it made.
		/// </summary>
		[Fact]
		public void PlantToolSweptOverTheFieldStartsItsCropAndTheHarvestToolCollectsIt()
		{
			var player = LoadCity((ContentConfigID.Jobs, OneSecondCrop));
			var building = PlaceBuilding(player, Sawmill);
			var crop = GameData.Jobs.GetByID(SawmillJob);
			var root = Services.Get<IBuildingManager>().GetByEntity(building).PlacingWrapper.RootGameObject;
			root.layer = GameLayers.UI_3D;
			var field = root.AddComponent<BoxCollider>();
			field.size = new Vector3(2 * GridManager.CellSize, 1, 2 * GridManager.CellSize);
			var overField = new Ray(field.bounds.center + Vector3.up * 50, Vector3.down);
			// The city scene's building editor and the HUD's context window, which the focus on the
			// field asks for; an earlier test's editor is set aside.
			Services.Locator.Unbind(typeof(INewSceneBuildingEditor));
			Services.Locator.Unbind(typeof(ISceneBuildingEditor));
			Services.Locator.Unbind(typeof(ISceneEditorSfAdaptor));
			new GameObject("Editor").AddComponent<SceneBuildingEditor>();
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var drag = DragToolManager.Mono;
			drag.fakeTouchEvent = true;

			GameService.ActivePlayerService.Deposit(Wood, 1);
			Assert.True(FieldToolManager.Mono.PlantItem(crop.GetIconView(), crop, building));
			drag.SetRay(overField);

			Assert.False(FieldToolManager.Mono.IsActive);
			Assert.Equal(0, player.Inventory.Count(Wood));
			var contract = building.contractQueue.GetActiveContract();
			Assert.Same(crop, contract.JobEntity);

			TestGame.RunFramesUntil(contract.IsComplete);
			Assert.True(FieldToolManager.Mono.HarvestItem(crop.GetIconView(), crop));
			drag.SetRay(overField);

			Assert.False(FieldToolManager.Mono.IsActive);
			Assert.Equal(2, player.Inventory.Count(Wood));
			Assert.True(building.contractQueue.IsEmpty);
		}

		/// <summary>
		/// The sawmill has one floor, its top: its upgrade opens the next-tier window, whose confirm
		/// builds the shipped next tier in its place. A second confirm finds no placed sawmill.
		/// </summary>
		[Fact]
		public void SawmillAtItsTopFloorBecomesItsNextTierThroughTheWindowsConfirm()
		{
			var player = LoadCity();
			var sawmill = PlaceBuilding(player, Sawmill);
			// The floor its construction contract's finish adds: the sawmill's one, its top.
			sawmill.Floors = 1;
			var cells = sawmill.GetPlacingBuilding().BuildingMovementResult.OccupiedCells;
			var window = TestGame.NextTierWindow();
			var manager = Services.Get<IBuildingManager>();

			Assert.Equal(0, ContextWindow.Mono.LaunchUpgrade(sawmill));
			EngineLoop.RunFrame();
			Assert.True(window.Visible);
			Assert.Equal("Lumber Mill", window.transform.Find("next-text").GetComponent<Text>().text);

			TestGame.Tap(window.transform.Find("confirm-button").gameObject);
			for (var i = 0; i < 30; i++)
				EngineLoop.RunFrame();

			Assert.False(window.Visible);
			Assert.False(player.City.Entity.ContainsBuilding(sawmill));
			Assert.Null(manager.GetByEntity(sawmill));
			var mill = Assert.Single(player.City.Entity.GetBuildings(), it => it.GetBuilding().ID == 1007);
			Assert.Equal(cells, manager.GetByEntity(mill).BuildingMovementResult.OccupiedCells);

			var count = manager.PlacedBuildings.Count;
			Assert.Equal(-3, NextTierWindow.Mono.Confirm(window));
			Assert.Equal(count, manager.PlacedBuildings.Count);
		}

		/// <summary>
		/// What the craft window does when the job is dropped on the building.
		/// </summary>
		internal static PlayerContract Launch(PlayerBuilding building, int job = SawmillJob)
		{
			var contract = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, GameData.Jobs.GetByID(job));
			Assert.Equal(0, ContextWindow.Mono.LaunchContract(building, contract));
			return contract;
		}

		/// <summary>
		/// The city with the scene's building editor, camera look-through and HUD; an earlier test's editor is set aside.
		/// </summary>
		static Player LoadCityWithStore()
		{
			var player = LoadCity();
			Services.Locator.Unbind(typeof(INewSceneBuildingEditor));
			Services.Locator.Unbind(typeof(ISceneBuildingEditor));
			Services.Locator.Unbind(typeof(ISceneEditorSfAdaptor));
			new GameObject("Editor").AddComponent<SceneBuildingEditor>();
			new GameObject("LookThrough").AddComponent<CameraLookThrough>();
			TestGame.HUD();
			EngineLoop.RunFrame();
			return player;
		}

		/// <summary>
		/// Loads the game and its city scene on the City-3 scene's grid, then adds the scene's other
		/// objects (scenes load empty here) and runs the rest of the city's loading.
		/// </summary>
		internal static Player LoadCity(params (ContentConfigID id, string xml)[] configs)
		{
			Assert.True(TestGame.LoadCity(out var player, grid: true, configs));
			TestGame.CityScene(typeof(SoundManager));
			for (var i = 0; i < 200; i++)
				EngineLoop.RunFrame();
			return player;
		}

		/// <summary>
		/// The building placed and given to the city open, as a finished construction.
		/// </summary>
		internal static PlayerBuilding PlaceBuilding(Player player, int id)
		{
			var entity = GameData.Buildings.GetByID(id);
			var tool = BuildingPlacementTool.Mono;
			var placed = tool.PlaceBuilding(entity.ID, tool.FindSpotForBuilding(entity, Vector3.zero).buildingSpot);
			var building = placed.PlayerBuildingEntity;
			Assert.Equal(0, player.City.Build(building));
			player.City.OpenBaseConstruction(building);
			return building;
		}
	}
}
