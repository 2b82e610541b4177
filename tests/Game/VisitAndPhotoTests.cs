/*
 * Covers travel between cities and photo mode in a loaded test game: visiting another player's
 * city read from the local file server and returning home, entering the neighbour island from the
 * world map, and refusing a visit to a player with our ID. It also covers photo mode's lens
 * switch, capture and exit. Tests call GameService and view models, run engine frames, then check
 * view mode, placed buildings, camera and files. Dispose detaches EditCityTests' scene-loaded
 * handler before unloading, so it cannot act on a later test's scene.
 */
using System;
using System.IO;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.Network;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.IO;
using BRARIMEX.ServiceLocation;
using CityBuilder.Managers;
using Project.Game.Configuration;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class VisitAndPhotoTests : IDisposable
	{
		public void Dispose()
		{
			SceneManager.sceneLoaded -= EditCityTests.ArrangeCityScene;
			TestGame.Unload();
		}

		[Fact]
		public void VisitedPlayersCityComesFromTheLocalFileServerAndGoingHomeBringsBackOurs()
		{
			var player = EditCityTests.LoadCity();
			var game = GameService.Active;
			// The file server becomes both the active one and the game's server, so the save
			// written to it below is what the visit reads.
			var server = GameFileServer.Active = new GameFileServer();
			server.Init(ConfigFile<NetworkConfig>.SafeLoad().localServer.GetHostDirectory());
			game.Server = server;
			var ours = EditCityTests.PlaceSawmill(player).PlayerBuildingEntity;
			var other = game.SaveService.CreateDefaultPlayerSave(player.ID + 7);
			// Gives the other city a building matching our sawmill in ID, pivot and rotation, so
			// both cities hold one of the same kind.
			Assert.True(other.player.City.AddBuilding(new PlayerBuilding(ours.BuildingID) { PivotPoint = ours.PivotPoint, Rotation = ours.Rotation }));
			// The other player's save goes to the server as XML bytes under its ID.
			server.WritePlayerByID(other.player.ID, GameSaveService.TextToBytes(game.SaveService.PlayerSaveToXml(other)));

			Assert.True(game.GoToPlayerCity(other.player.ID));
			RunFrames(10);

			var visited = game.View.VisitView.Player;
			Assert.Equal(GameViewMode.Visit, game.View.ViewMode);
			Assert.Equal(other.player.ID, visited.ID);
			Assert.Same(player, GameService.ActivePlayer);
			var shown = Services.Get<IBuildingManager>().PlacedBuildings;
			Assert.Equal(visited.City.Entity.buildings.Count, shown.Count);
			// Every placed building must be the visited city's own entity of that ID, neither ours
			// nor a copy.
			Assert.All(shown, it => Assert.Same(visited.City.Entity.buildings[it.PlayerBuildingEntity.ID], it.PlayerBuildingEntity));

			game.GoToMainCity();
			RunFrames(10);

			Assert.Equal(GameViewMode.Main, game.View.ViewMode);
			Assert.Null(game.View.VisitView.Player);
			shown = Services.Get<IBuildingManager>().PlacedBuildings;
			Assert.Equal(player.City.Entity.buildings.Count, shown.Count);
			Assert.All(shown, it => Assert.Same(player.City.Entity.buildings[it.PlayerBuildingEntity.ID], it.PlayerBuildingEntity));
		}

		[Fact]
		public void CityOfALaterGameInTheSameProcessLoadsAfterAnEarlierGameWasLeft()
		{
			TestGame.Load();
			TestGame.Unload();

			Assert.True(TestGame.LoadCity(out _));
		}

		[Fact]
		public void WorldMapOffersTheNeighbourIslandFreeAndTakesThePlayerThere()
		{
			var player = EditCityTests.LoadCity();
			// The city scene's traders manager.
			new GameObject("Traders").AddComponent<TradersManager>();
			var map = new WorldMapViewModel();
			map.Update();
			// Assert.Single fails unless exactly one part is not the player's own island, and
			// returns that part.
			var neighbour = Assert.Single(map.mapParts.Values, part => !part.isOwnIsland);
			Assert.True(neighbour.isAvailable);

			Assert.Equal(WorldMapDialogType.Visit, map.ProcessClickReaction(neighbour));
			// Travel goes by the neighbour city's ID; after ten frames both the city entity and
			// Unity's active scene are named City-4.
			map.GoToIsland(neighbour.city.ID);
			RunFrames(10);

			Assert.Equal(GameViewMode.CityVisit, GameService.Active.View.ViewMode);
			Assert.Equal("City-4", player.City.Entity.SceneName);
			Assert.Equal("City-4", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void WorldMapShowsTheNeighboursTraderTheyHaveNotMetAtFriendshipLevelOne()
		{
			EditCityTests.LoadCity((ContentConfigID.Traders, "<Traders><Trader id=\"1\" prof_id=\"20003\"><Cities><City id=\"1\" city_id=\"2\" /></Cities></Trader></Traders>"));
			new GameObject("Traders").AddComponent<TradersManager>();
			var map = new WorldMapViewModel();

			map.Update();

			var neighbour = Assert.Single(map.mapParts.Values, part => !part.isOwnIsland);
			Assert.Equal(1, neighbour.traderFriendshipLevel);
		}

		[Fact]
		public void VisitOfAPlayerWithOurOwnIdIsRefused()
		{
			var player = EditCityTests.LoadCity();
			var game = GameService.Active;
			// Round-tripping our save through XML and CreatePlayer yields a separate player object
			// that carries our ID.
			var copy = game.CreatePlayer(GameSaveService.XmlToPlayerSave(game.SaveService.PlayerSaveToXml(game.SaveService.CreatePlayerSaveWithContents(player))));
			Assert.NotSame(player, copy);

			// The visit is refused, and the view stays in the main city with no visited player.
			Assert.False(game.GoToPlayerCity(copy));

			Assert.Equal(GameViewMode.Main, game.View.ViewMode);
			Assert.Null(game.View.VisitView.Player);
		}

		[Fact]
		public void PhotoModeSwitchesTheLensAndBackRestoresTheCity()
		{
			EditCityTests.LoadCity();
			var camera = CameraControl.Mono.camera;
			// The city scene's sound manager.
			new GameObject("Sound").AddComponent<SoundManager>();
			AmplifyService.Initialize();
			var layout = ArrangePhotoLayout();
			EngineLoop.RunFrame();

			layout.ActivatePhotoMode(true);
			Assert.True(GameService.Active.View.PhotoView.Active);
			Assert.True(GameTickets.NotVisibleHUD.HasActive());

			// Turns the orthographic toggle on; after sixty frames the camera must be orthographic
			// with size 40.
			layout._.Orthographic.Toggle.isOn = true;
			RunFrames(60);
			Assert.True(camera.orthographic);
			Assert.Equal(40f, camera.orthographicSize);

			TestGame.Tap(layout._.Capture.GameObject);
			RunFrames(3);
			// Exactly one screenshot may exist in the persistent folder, so a file left from
			// another run fails this check; its first four bytes are compared against a fixed
			// signature.
			var shot = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "Screenshot_*.png"));
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shot)[..4]);

			TestGame.Tap(layout._.Back.GameObject);
			RunFrames(60);
			Assert.False(GameService.Active.View.PhotoView.Active);
			Assert.False(camera.orthographic);
			Assert.False(GameTickets.NotVisibleHUD.HasActive());
		}

		[Fact]
		public void PointProjectedByACameraMatrixUnprojectsToItself()
		{
			// The view matrix flips Z, since a Unity camera looks down negative Z in view space,
			// so the point at z 10 lies in front of a 60-degree perspective with near plane 0.3
			// and far plane 1000.
			var matrix = new BRARIMEX.CameraMatrix(Matrix4x4.Scale(new Vector3(1f, 1f, -1f)), Matrix4x4.Perspective(60f, 1f, 0.3f, 1000f));
			var point = new Vector3(1f, 2f, 10f);

			var back = matrix.Unproject(matrix.Project(point), BRARIMEX.CoordinateType.Relative);

			Assert.True(Vector3.Distance(point, back) < 0.001f, back.ToString());
		}

		static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) EngineLoop.RunFrame();
		}

		/// <summary>
		/// The HUD's photo layout with the children its links ask for.
		/// </summary>
		static uGUIPhotoModeLayout ArrangePhotoLayout()
		{
			var root = new GameObject("PHOTO_LAYOUT", typeof(RectTransform));
			var view = Child(root, "VIEW_CONTROL");
			var lenses = view.AddComponent<ToggleGroup>();
			var filters = Child(root, "FILTER_CONTROL").AddComponent<ToggleGroup>();
			// NORMAL, FISHEYE and ORTHOGRAPHIC go under VIEW_CONTROL, FILTER_TOGGLE under
			// FILTER_CONTROL, and BACK and CAPTURE straight under the root; each gets a label
			// text.
			foreach (var name in new[] { "NORMAL", "FISHEYE", "ORTHOGRAPHIC", "FILTER_TOGGLE", "BACK", "CAPTURE" })
			{
				var button = Child(name.EndsWith("TOGGLE") ? filters.gameObject : name == "BACK" || name == "CAPTURE" ? root : view, name);
				Child(button, "label").AddComponent<Text>();
				// BACK and CAPTURE stay plain buttons; the others get a Toggle joined to the lens
				// or filter group, which keeps at most one toggle of a group on.
				if (name == "BACK" || name == "CAPTURE") continue;
				var toggle = Child(button, "TOGGLE").AddComponent<Toggle>();
				toggle.group = name.EndsWith("TOGGLE") ? filters : lenses;
			}
			return root.AddComponent<uGUIPhotoModeLayout>();
		}
	}
}
