using System;
using System.Linq;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Automation;
using Brineria.MVCS;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Project.Game.Configuration;
using Project.Game.UI.uGUI.Windows.PetInfo;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class PetsAndNpcTests : IDisposable
	{
		const string PetSnack = "<Collections><MC_CollItem id=\"991\" type=\"0\" name=\"Pet Snack\" tags=\"\" /></Collections>";
		const string PetHouse = "<Buildings><Building id=\"23000\" name=\"Pet House\" building_class=\"0\" buildZoneX=\"2\" buildZoneY=\"2\" neer=\"false\" tags=\"\" cidrop=\"\" delivery_type=\"0\" job_ids=\"23000\" slots_price_on_level=\"0=0=0\" spawn_cars=\"0\" /></Buildings>";
		const string SnackJob = "<Jobs><Job id=\"23000\" caption=\"FEED_PET\" duration=\"60\" tags=\"FEEDING\"><Price><Item entity=\"5\" objectid=\"991\" count=\"1\" /></Price><Reward exp=\"5\" /></Job></Jobs>";
		const string Pet = "<Pets><Pet id=\"23000\" name=\"Pua\" building_id=\"23000\" /></Pets>";

		public void Dispose()
		{
			TestGame.Unload();
			SceneNpcs.Forget();
		}

		/// <summary>
		/// The NPC manager of an earlier test's scene is set aside for this test's scene to bind its own.
		/// </summary>
		private class SceneNpcs : NpcManager
		{
			public static void Forget()
			{
				Services.Unbind<NpcManager>();
				mono = null;
			}
		}

		[Fact]
		public void HiringTheNextWorkerPaysItsCoinsAndAddsItFree()
		{
			var player = TestGame.Load();
			var staff = player.Staff;
			Assert.Equal(2, staff.FreeWorkersCount);
			Assert.Equal(20, player.Coins);

			Assert.Equal((int)PlayerStaff.ErrorCode.None, staff.BuyWorker(3));

			Assert.Equal(0, player.Coins);
			Assert.Equal(3, staff.FreeWorkersCount);
			Assert.True(staff.HasEmployedWorker(3));
		}

		[Fact]
		public void HiringIsRefusedForAnOwnedALockedOrAnUnaffordableWorkerWithoutPaying()
		{
			var player = TestGame.Load();
			var staff = player.Staff;

			Assert.Equal(1, staff.BuyWorker(2));
			Assert.Equal(-3, staff.BuyWorker(4));
			Assert.Equal(20, player.Coins);

			staff.BuyWorker(3);
			Assert.Equal(-4, staff.BuyWorker(4));
			Assert.False(staff.HasEmployedWorker(4));
			Assert.Equal(3, staff.WorkersCount);
		}

		[Fact]
		public void FeedingAPetBySnackTakesTheSnackAndStartsItsBuildingsFeedingJob()
		{
			var player = TestGame.Load((ContentConfigID.Collections, PetSnack), (ContentConfigID.Buildings, PetHouse), (ContentConfigID.Jobs, SnackJob), (ContentConfigID.Pets, Pet));
			// The build service leaves the player's pet with its house once the house is placed.
			var pet = player.Staff.CreatePet(GameData.Pets.Find(23000));
			pet.buildingID = PlacePetHouse().ID;
			GameService.ActivePlayerService.Deposit(GameConstants.PET_FOOD, 1);
			PlayerPet fed = null;
			Context.Game.Tie<PlayerPet, DynamicArray<GameEntityTransfer>>(PetInfoEvents.PET_FEEDED_BY_SNACK, (p, rewards) => fed = p);

			PetInfoEvents.FEED_PET_BY_PET_SNACK.Emit(pet);

			Assert.Equal(0, player.Inventory.Count(GameConstants.PET_FOOD));
			Assert.Equal(23000, pet.GetBuilding(player).contractQueue.GetActiveContract().JobEntity.ID);
			Assert.Same(pet, fed);
		}

		/// <summary>
		/// A trader who lives elsewhere and visits City-3, as its professional.
		/// </summary>
		[Fact]
		public void CaptureVisitorsFocusesATraderOnlyWhileItVisitsTheCity()
		{
			SceneNpcs.Forget();
			var player = TestGame.Load((ContentConfigID.Collections, "<Collections><MC_CollItem id=\"30001\" type=\"1\" name=\"Trader\" tags=\"\" /></Collections>"),
				(ContentConfigID.NpcEntities, "<Npcs><Creature id=\"1\" name=\"Trader\" outfitID=\"0\" characterType=\"2\" characterID=\"30001\" /></Npcs>"),
				(ContentConfigID.Traders, "<Traders><Trader id=\"1\" prof_id=\"30001\"><Cities><City id=\"1\" city_id=\"1\" min_visit_time=\"60\" max_visit_time=\"60\" /></Cities></Trader></Traders>"));
			player.Traders.ValidateIslandTraders();
			// The city view's load hands the player to the scene's NPC manager.
			NpcManager.Mono.Initialize(player);
			var visit = player.Traders.GetTrader(GameData.Traders.First()).GetTraderLocation(player.City.ID);
			var unit = new CaptureVisitors();

			Assert.Null(unit.Resolve(null));
			visit.PresentHereNow = true;
			Assert.NotNull(unit.Resolve(null));
		}

		/// <summary>
		/// The city scene's grid and building managers, and the pet house placed on it with the
		/// building control its prefab carries.
		/// </summary>
		static PlayerBuilding PlacePetHouse()
		{
			TestGame.ArrangeGrid().AddComponent<SoundManager>();
			EngineLoop.RunFrame();
			var tool = BuildingPlacementTool.Mono;
			var spot = tool.FindSpotForBuilding(GameData.Buildings.GetByID(23000), Vector3.zero).buildingSpot;
			var placed = tool.PlaceBuilding(23000, spot);
			new GameObject("Pet House").AddComponent<Brineria.Game.UI.UIBuildingControl>().Init(placed);
			Assert.Equal(0, GameService.ActivePlayer.City.Build(placed.PlayerBuildingEntity));
			return placed.PlayerBuildingEntity;
		}
	}
}
