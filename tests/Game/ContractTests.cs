using System;
using System.Linq;
using System.Threading;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ContractTests : IDisposable
	{
		const string StorageConfig =
			"<Storages><Storage id=\"1\" type=\"1\"><Level level=\"1\" capacity=\"50\" /></Storage></Storages>";

		// A workshop with one free job slot, its jobs making wood: one of a minute, one of a second, and one
		// of a second that takes a wood for two (a crop: its seed is its product).
		const string BuildingsConfig =
			"<Buildings><Building id=\"21001\" name=\"Workshop\" building_class=\"2\" construction_type=\"1\" buildZoneX=\"2\" buildZoneY=\"2\" " +
			"neer=\"false\" delivery_type=\"0\" slots_price_on_level=\"0=0=0\" job_ids=\"21001,21002,21003\" tags=\"\" cidrop=\"\" spawn_cars=\"0\" /></Buildings>";

		const string JobsConfig =
			"<Jobs><Job id=\"21001\" caption=\"CRAFT_WOOD\" duration=\"60\"><Reward><Item entity=\"5\" objectid=\"10001\" count=\"2\" strict=\"1\" /></Reward></Job>" +
			"<Job id=\"21002\" caption=\"CRAFT_WOOD_FAST\" duration=\"1\"><Reward><Item entity=\"5\" objectid=\"10001\" count=\"2\" strict=\"1\" /></Reward></Job>" +
			"<Job id=\"21003\" caption=\"GROW_WOOD\" duration=\"1\"><Price><Item entity=\"5\" objectid=\"10001\" count=\"1\" /></Price>" +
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
			var player = LoadCity();
			var building = PlaceWorkshop(player);

			var contract = Launch(building, 21002);
			ContextWindow.Mono.CollectMoney(building);
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.Same(contract, building.contractQueue.GetActiveContract());

			// The job lasts one second of game time, which runs with the clock.
			var end = DateTime.UtcNow.AddSeconds(3);
			while (!contract.IsComplete() && DateTime.UtcNow < end)
			{
				Thread.Sleep(50);
				EngineLoop.RunFrame();
			}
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
			var building = PlaceWorkshop(player);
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
			var building = PlaceWorkshop(player);
			var first = Launch(building);

			var second = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, GameData.Jobs.GetByID(21001));
			Assert.Equal((int)PlayerCommerce.Error.ContractQueueIsFull, ContextWindow.Mono.LaunchContract(building, second));

			Assert.Equal(new[] { first }, building.contractQueue.Contracts);
			// Contracts compare by value, and the refused one is the same job on the same building.
			Assert.Same(first, Assert.Single(player.Commerce.contracts));
		}

		/// <summary>
		/// The field tools as the craft window's items start them when dragged out, then swept over
		/// the workshop (its view's collider, as its prefab holds it; the ray fed as the item view's
		/// FinishDrag feeds it): planting starts the job there and pays its seed, harvesting collects
		/// what it made.
		/// </summary>
		[Fact]
		public void PlantToolSweptOverTheWorkshopStartsItsJobAndTheHarvestToolCollectsIt()
		{
			var player = LoadCity();
			var building = PlaceWorkshop(player);
			var job = GameData.Jobs.GetByID(21003);
			var root = Services.Get<IBuildingManager>().PlacedBuildings.Single(placed => placed.PlayerBuildingEntity == building).PlacingWrapper.RootGameObject;
			root.layer = GameLayers.UI_3D;
			var field = root.AddComponent<BoxCollider>();
			field.size = new Vector3(2 * GridManager.CellSize, 1, 2 * GridManager.CellSize);
			var overField = new Ray(field.bounds.center + Vector3.up * 50, Vector3.down);
			// The city scene's building editor and the HUD's context window, which the focus on the
			// field asks for; an earlier test's editor is set aside.
			Services.Locator.Unbind(typeof(INewSceneBuildingEditor));
			new GameObject("Editor").AddComponent<SceneBuildingEditor>();
			new GameObject("context", typeof(RectTransform)).AddComponent<uGUIConstructionContextController>();
			var drag = DragToolManager.Mono;
			drag.fakeTouchEvent = true;

			GameService.ActivePlayerService.Deposit(Wood, 1);
			Assert.True(FieldToolManager.Mono.PlantItem(job.GetIconView(), job, building));
			drag.SetRay(overField);

			Assert.False(FieldToolManager.Mono.IsActive);
			Assert.Equal(0, player.Inventory.Count(Wood));
			var contract = building.contractQueue.GetActiveContract();
			Assert.Same(job, contract.JobEntity);

			var end = DateTime.UtcNow.AddSeconds(3);
			while (!contract.IsComplete() && DateTime.UtcNow < end)
			{
				Thread.Sleep(50);
				EngineLoop.RunFrame();
			}
			Assert.True(FieldToolManager.Mono.HarvestItem(job.GetIconView(), job));
			drag.SetRay(overField);

			Assert.False(FieldToolManager.Mono.IsActive);
			Assert.Equal(2, player.Inventory.Count(Wood));
			Assert.True(building.contractQueue.IsEmpty);
		}

		/// <summary>
		/// What the craft window does when the job is dropped on the building.
		/// </summary>
		static PlayerContract Launch(PlayerBuilding building, int job = 21001)
		{
			var contract = ContextWindow.Mono.CreateContract(building, building.ContractMaxLevel, GameData.Jobs.GetByID(job));
			Assert.Equal(0, ContextWindow.Mono.LaunchContract(building, contract));
			return contract;
		}

		static Player LoadCity()
		{
			return LoadCity((ContentConfigID.Storages, StorageConfig), (ContentConfigID.Buildings, BuildingsConfig), (ContentConfigID.Jobs, JobsConfig));
		}

		/// <summary>
		/// Loads the game and its city scene, then adds the objects the City-3 scene holds (scenes
		/// load empty here) and runs the rest of the city's loading.
		/// </summary>
		internal static Player LoadCity(params (ContentConfigID id, string xml)[] configs)
		{
			Assert.True(TestGame.LoadCity(out var player, configs));
			// Services keep the first binding of a type; an earlier test's displayer is set aside.
			Services.Unbind<BuildingDisplayer>();
			AddSceneObjects();
			for (var i = 0; i < 200; i++)
				EngineLoop.RunFrame();
			return player;
		}

		static void AddSceneObjects()
		{
			var city = new GameObject("City-3");
			city.AddComponent<Camera>();
			city.AddComponent<CameraControl>();
			city.AddComponent<ChallengeManager>();
			city.AddComponent<TradeManager>();
			city.AddComponent<SunComponent>();
			city.AddComponent<NpcManager>();
			city.AddComponent<SoundManager>();
			TestGame.ArrangeGrid();
		}

		/// <summary>
		/// The workshop placed and given to the city open, as a finished construction, with the
		/// control a building's view carries on its root (its prefab is not here).
		/// </summary>
		static PlayerBuilding PlaceWorkshop(Player player)
		{
			var workshop = GameData.Buildings.GetByID(21001);
			var tool = BuildingPlacementTool.Mono;
			var placed = tool.PlaceBuilding(workshop.ID, tool.FindSpotForBuilding(workshop, Vector3.zero).buildingSpot);
			var control = placed.PlacingWrapper.RootGameObject.AddComponent<UIBuildingControl>();
			control.ViewMode = GameViewMode.Main;
			control.Init(placed.PlacingWrapper);
			placed.BuildingIconManager = control;
			var building = placed.PlayerBuildingEntity;
			Assert.Equal(0, player.City.Build(building));
			player.City.OpenBaseConstruction(building);
			return building;
		}
	}
}
