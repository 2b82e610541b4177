using System;
using System.Threading;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using BRARIMEX;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ContractTests : IDisposable
	{
		const string StorageConfig =
			"<Storages><Storage id=\"1\" type=\"1\"><Level level=\"1\" capacity=\"50\" /></Storage></Storages>";

		static readonly GameEntity Wood = GameEntity.Item(10001);

		public void Dispose()
		{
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
			Assert.DoesNotContain(second, player.Commerce.contracts);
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

		/// <summary>
		/// Loads the game with the objects the City-3 scene holds, created when the scene loads,
		/// and runs the frames of the city's loading.
		/// </summary>
		static Player LoadCity()
		{
			SceneManager.sceneLoaded += AddSceneObjects;
			try
			{
				var player = TestGame.Load((ContentConfigID.Storages, StorageConfig));
				for (var i = 0; i < 200; i++)
					EngineLoop.RunFrame();
				return player;
			}
			finally
			{
				SceneManager.sceneLoaded -= AddSceneObjects;
			}
		}

		static void AddSceneObjects(Scene scene, LoadSceneMode mode)
		{
			var city = new GameObject("City-3");
			city.AddComponent<Camera>();
			city.AddComponent<CameraControl>();
			city.AddComponent<ChallengeManager>();
			city.AddComponent<TradeManager>();
			city.AddComponent<SunComponent>();
			city.AddComponent<NpcManager>();
			city.AddComponent<SoundManager>();
			var grid = new GameObject("Grid");
			grid.SetActive(false);
			grid.AddComponent<GridManager>().cellSize = GridManager.CellSize;
			grid.AddComponent<GridCellManager>();
			grid.AddComponent<GridOperations>();
			grid.AddComponent<BuildingManager>();
			grid.AddComponent<BuildingPlacementTool>();
			grid.AddComponent<BuildingDisplayer>();
			grid.AddComponent<SceneRoadBuilder>();
			grid.SetActive(true);
		}

		/// <summary>
		/// The workshop (data 21001) placed and given to the city open, as a finished construction.
		/// </summary>
		static PlayerBuilding PlaceWorkshop(Player player)
		{
			var workshop = GameData.Buildings.GetByID(21001);
			var tool = BuildingPlacementTool.Mono;
			var building = tool.PlaceBuilding(workshop.ID, tool.FindSpotForBuilding(workshop, Vector3.zero).buildingSpot).PlayerBuildingEntity;
			Assert.Equal(0, player.City.Build(building));
			player.City.OpenBaseConstruction(building);
			return building;
		}
	}
}
