/*
 * Tests saving a player and loading it back: a test changes the live player, forces an immediate
 * save with SaveNow, then rebuilds a player or reads the save service's most recent save and
 * compares the values. Other tests cover a damaged current save, a transport saved without a name,
 * and version-3 saves that the load path migrates to version 4. Dispose deletes all three save
 * files and unloads the game, so no test reads another's save.
 */
using System;
using System.IO;
using Brineria.Game;
using Brineria.MVCS;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class SaveTests : IDisposable
	{
		static readonly GameEntity Wood = GameEntity.Item(10001);

		internal static string SaveFile(string name)
		{
			// Joins with '/' onto the save service's directory; the scene editor tests read the
			// written save.xml through this path as well.
			return GameSaveService.DirectoryPath + '/' + name;
		}

		// What GameSaveLegacy emits on pause or quit; the save worker writes it at once.
		internal static void SaveNow()
		{
			GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Critical);
		}

		public void Dispose()
		{
			// File.Delete does not throw for a missing file, so a test that never saved still
			// disposes cleanly.
			foreach (string name in new[] { "save.xml", "save_prev.xml", "save_temp.xml" })
			{
				File.Delete(SaveFile(name));
			}
			TestGame.Unload();
		}

		[Fact]
		public void SavedPlayerIsLoadedBackWithItsCoinsAndStorage()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			// Captured before the deposit, so the reloaded player must hold exactly this plus 25.
			var coins = player.Coins;
			service.Deposit(Wood, 4);
			service.Deposit(GameEntity.Coins, 25);

			SaveNow();

			Assert.True(File.Exists(SaveFile("save.xml")));
			var game = GameService.Active;
			// CreatePlayer builds a separate player from the newest save, so NotSame shows the
			// values came from the save and not from the live object.
			var loaded = game.CreatePlayer(game.SaveService.GetRecentPlayerSave());
			Assert.NotSame(player, loaded);
			Assert.Equal(player.ID, loaded.ID);
			Assert.Equal(coins + 25, loaded.Coins);
			Assert.Equal(4, loaded.Inventory.Count(Wood));
		}

		[Fact]
		public void AccentedProfileNameIsLoadedBackUnchanged()
		{
			var player = TestGame.Load();
			// The accented letters check that the name survives the XML write and read with its
			// characters unchanged.
			player.Profile.name = "Zoë Müller";

			SaveNow();

			Assert.Equal("Zoë Müller", GameService.Active.SaveService.GetRecentPlayerSave().profile.name);
		}

		[Fact]
		public void BrokenSaveFileFallsBackToThePreviousSave()
		{
			TestGame.Load();
			var service = GameService.ActivePlayerService;
			service.Deposit(Wood, 2);
			// The first save holds 2 wood and the second 3; save.xml is then cut off mid-element,
			// so only the earlier save can still yield 2.
			SaveNow();
			service.Deposit(Wood, 1);
			SaveNow();
			File.WriteAllText(SaveFile("save.xml"), "<PlayerSave version=\"4\"><Player");

			var save = GameService.Active.SaveService.GetRecentPlayerSave();

			Assert.Equal(2, save.Inventory.Count(Wood));
		}

		[Fact]
		public void TransportSavedWithoutANameIsSavedAgainAfterItsLoad()
		{
			TestGame.Load();
			var game = GameService.Active;
			// The transport carries a creature ID but no name; after one more save and reload,
			// exactly one transport with creature 6 must remain.
			game.LoadGame(GameSaveService.XmlToPlayerSave(
				"<PlayerSave version=\"4\"><Player id=\"1\" level=\"1\" offlineID=\"local-player\" />" +
				"<Staff><Transport id=\"1\" creatureID=\"6\" /></Staff><Tutorial /><City active=\"1\"><Scene name=\"City-3\" /></City></PlayerSave>"), true);

			SaveNow();

			var loaded = game.CreatePlayer(game.SaveService.GetRecentPlayerSave());
			Assert.Equal(6, Assert.Single(loaded.Staff.LazyTransports).CreatureID);
		}

		[Fact]
		public void VersionThreeSaveOfANewPlayerLoadsAsVersionFourWithANewGame()
		{
			TestGame.Load();
			var game = GameService.Active;
			// A new player's default version-3 save; after LoadGame the active save must be
			// version 4 and still in the primary tutorial.
			var save = new GameV3Migration().GetDefaultPlayerSave(3);
			Assert.Equal(3, save.Version);

			game.LoadGame(save, true);

			Assert.Equal(4, GameService.ActivePlayerService.Save.Version);
			Assert.True(GameService.ActivePlayer.Tutorial.IsPrimaryTutorial());
		}

		[Fact]
		public void VersionThreeSavePastTheTutorialKeepsItsProgressAndHidesMauiWithoutHisChampion()
		{
			TestGame.Load();
			var game = GameService.Active;
			// A version-3 player past the tutorial: level, money, coins and 4 wood must carry
			// over, while prof 423, saved as introduced, comes back not introduced and blocked
			// from spawning.
			var save = GameSaveService.XmlToPlayerSave(
				"<PlayerSave version=\"3\"><Player id=\"1\" level=\"5\" money=\"70\" coins=\"9\" offlineID=\"local-player\" />" +
				"<Storage><Entity type=\"5\" ID=\"10001\" count=\"4\" /></Storage>" +
				"<Staff><Prof id=\"1\" profId=\"423\" locked=\"false\" qualified=\"true\" is_introduced=\"true\" /></Staff>" +
				"<Tutorial complete=\"1\" /><City active=\"1\"><Scene name=\"City-3\" /></City></PlayerSave>");

			game.LoadGame(save, true);

			var player = GameService.ActivePlayer;
			Assert.Equal(4, GameService.ActivePlayerService.Save.Version);
			Assert.Equal(5, player.Level);
			Assert.Equal(70, player.Money);
			Assert.Equal(9, player.Coins);
			Assert.Equal(4, player.Inventory.Count(Wood));
			// No version-3 map is shipped: the city takes the version-4 map and its build zone.
			Assert.NotNull(player.City.Map.GetBuildingZone(0, 0));
			Assert.False(player.Tutorial.IsPrimaryTutorial());
			var maui = player.Staff.GetProf(423);
			Assert.False(maui.Introduced);
			Assert.True(maui.BlockSpawn);
		}

		[Fact]
		public void VersionThreeSaveIntroducesTuiWhateverItsBuildingsAreNumbered()
		{
			TestGame.Load();
			// The construction's UID 175 differs from its building ID 1004; the city is searched
			// by 175, and prof 422, saved as not introduced, must come back introduced.
			var save = GameSaveService.XmlToPlayerSave(
				"<PlayerSave version=\"3\"><Player id=\"1\" level=\"5\" offlineID=\"local-player\" />" +
				"<Staff><Prof id=\"1\" profId=\"422\" locked=\"false\" qualified=\"true\" is_introduced=\"false\" /></Staff>" +
				"<Tutorial complete=\"1\" /><City active=\"1\"><Scene name=\"City-3\" />" +
				"<Constructions><Construction UID=\"175\" ID=\"1004\" /></Constructions></City></PlayerSave>");

			GameService.Active.LoadGame(save, true);

			Assert.NotNull(GameService.ActivePlayer.City.Entity.GetBuilding(x => x.ID == 175));
			Assert.True(GameService.ActivePlayer.Staff.GetProf(422).Introduced);
		}
	}
}
