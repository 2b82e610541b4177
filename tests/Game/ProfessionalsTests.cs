using System;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using BRARIMEX.ServiceLocation;
using CityBuilder.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ProfessionalsTests : IDisposable
	{
		const int TuisHut = 1008;

		static readonly GameEntity Tui = GameEntity.Item(422);
		static readonly GameEntity Wood = GameEntity.Item(10001);
		static readonly GameEntity Ore = GameEntity.Item(10002);

		public void Dispose()
		{
			TestGame.Unload();
		}

		static string Text(Transform parent, string path)
		{
			return parent.Find(path).GetComponent<Text>().text;
		}

		/// <summary>
		/// Tui's hut, its one floor built, needs Tui to open its base; her collection asks two wood and an ore.
		/// </summary>
		[Fact]
		public void TuisHutsBaseConstructionWindowHiresHerWithHerItemsAndItsOpenButtonOpensTheHut()
		{
			var player = ContractTests.LoadCity();
			var window = Hidden(BaseConstructionWindow());
			var tool = BuildingPlacementTool.Mono;
			var hut = GameData.Buildings.GetByID(TuisHut);
			var placed = tool.PlaceBuilding(hut.ID, tool.FindSpotForBuilding(hut, Vector3.zero).buildingSpot);
			var building = placed.PlayerBuildingEntity;
			Assert.Equal(0, player.City.Build(building));
			building.Floors = 1;
			var service = GameService.ActivePlayerService;
			service.Deposit(Wood, 2);
			service.Deposit(Ore, 1);
			var level = player.Level;

			UIBuildingControl.OpenBaseConstructionWindow(building);
			EngineLoop.RunFrames(5);

			Assert.True(window.Visible);
			var need = window.transform.Find("NEEDS").GetChild(1);
			Assert.Equal("Tui", Text(need, "NAME_TEXT"));
			Assert.Equal("0/1", Text(need, "COUNT_TEXT"));
			var open = window.transform.Find("OPEN_BUTTON").gameObject;
			Assert.False(open.activeSelf);

			TestGame.Tap(need.Find("HIRE_BUTTON").gameObject);
			EngineLoop.RunFrames(5);

			Assert.Equal(1, player.Inventory.Count(Tui));
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.Equal(0, player.Inventory.Count(Ore));
			// Her 10 XP are a level on the shipped table.
			Assert.Equal(level + 1, player.Level);
			Assert.True(window.Visible);
			Assert.Equal("1/1", Text(need, "COUNT_TEXT"));
			Assert.False(need.Find("HIRE_BUTTON").gameObject.activeSelf);
			Assert.True(open.activeSelf);

			// The camera moves to the hut first; the base opens once its motion completes.
			TestGame.Tap(open);
			for (var i = 0; i < 100 && !building.IsOpen; i++)
				EngineLoop.RunFrame();

			Assert.False(window.Visible);
			Assert.True(building.HasBase);
			Assert.True(building.IsOpen);
			Assert.Equal(0, player.Inventory.Count(Tui));
		}

		/// <summary>
		/// A hut's professional flies in to the city's helipad; the city has none yet.
		/// </summary>
		[Fact]
		public void ProfessionalsArrivalInACityWithoutAHelipadFailsAndDoesNotStart()
		{
			ContractTests.LoadCity();
			var arrival = new FlowProfessionalArrives(GameData.Buildings.GetByID(TuisHut));

			Assert.Equal(BRARIMEX.PromiseState.Rejected, arrival.Initialize().State);
			Assert.Equal(FlowProfessionalArrives.NO_HELIPAD_BUILDING, arrival.FailureReason);
			Assert.False(arrival.CanStart());
		}

		[Fact]
		public void ProfessionalsButtonListsTuiAndBuyingHerWoodWithTooFewCoinsIsRefused()
		{
			var player = TestGame.Load();
			var bank = Hidden(Bank());
			var window = Hidden(ProfsWindow());
			GameService.ActivePlayerService.Withdraw(new GameEntityCount(GameEntity.Coins, player.Coins));

			HUDWindow.Mono.OpenProfessionals();
			EngineLoop.RunFrames(5);

			Assert.True(window.Visible);
			var tui = window.transform.Find("WORKERS").GetChild(1);
			Assert.Equal("Tui", Text(tui, "name"));
			Assert.Equal("x0", Text(tui, "count"));

			TestGame.Tap(tui.gameObject);
			EngineLoop.RunFrames(5);
			Assert.False(window.transform.Find("WORKERS").gameObject.activeSelf);
			var items = window.transform.Find("WORKER_ITEMS");
			Assert.False(items.Find("HIRE_BUTTON").gameObject.activeSelf);
			var wood = items.Find("ITEMS").GetChild(1);
			Assert.Equal("0/2", Text(wood, "count"));

			TestGame.Tap(wood.Find("buy-button").gameObject);
			EngineLoop.RunFrames(5);

			Assert.True(bank.Visible);
			Assert.Equal(0, player.Coins);
			Assert.Equal(0, player.Inventory.Count(Wood));
			Assert.Equal("0/2", Text(wood, "count"));
		}

		/// <summary>
		/// The spot a hut's professional is put on, in front of it (the city scene's waypoint manager
		/// gives it), faces the hut.
		/// </summary>
		[Fact]
		public void ProfessionalsSpotAtHerHutFacesTheHut()
		{
			var player = ContractTests.LoadCity();
			// The city scene's waypoint manager; Services keep the first binding of a type, so an
			// earlier test's manager is set aside.
			Services.Unbind<WaypointManager>();
			new GameObject("waypoints").AddComponent<WaypointManager>();
			var hut = ContractTests.PlaceBuilding(player, TuisHut);
			var front = hut.GetPlacingBuilding().PlacingWrapper.RootGameObject.transform.forward;

			var spot = AITools.ProfessionalInteractionWaypoint(hut).Result;

			Assert.True(Vector3.Dot(spot.rotation * Vector3.forward, -front) > 0.99f);
		}
	}
}
