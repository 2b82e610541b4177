using System;
using System.IO;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.Network;
using Brineria.IO;
using Brineria.Game.UI.uGUI;
using Brineria.MVCS;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class VisitAndPhotoTests : IDisposable
	{
		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void VisitedPlayerComesFromTheLocalFileServerAndGoingHomeLeavesIt()
		{
			var player = TestGame.Load();
			var game = GameService.Active;
			var server = GameFileServer.Active = new GameFileServer();
			server.Init(ConfigFile<NetworkConfig>.SafeLoad().localServer.GetHostDirectory());
			game.Server = server;
			var other = game.SaveService.CreateDefaultPlayerSave(player.ID + 7);
			server.WritePlayerByID(other.player.ID, GameSaveService.TextToBytes(game.SaveService.PlayerSaveToXml(other)));

			Assert.True(game.GoToPlayerCity(other.player.ID));
			for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
			Assert.Equal(GameViewMode.Visit, game.View.ViewMode);
			Assert.Equal(other.player.ID, game.View.VisitView.Player.ID);
			Assert.Same(player, GameService.ActivePlayer);

			game.GoToMainCity();
			for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
			Assert.Equal(GameViewMode.Main, game.View.ViewMode);
			Assert.Null(game.View.VisitView.Player);
		}

		[Fact]
		public void PhotoModeSwitchesTheLensAndBackRestoresTheCity()
		{
			LoadCity();
			var city = new GameObject("Main Camera");
			city.AddComponent<Camera>();
			city.AddComponent<CameraControl>();
			city.AddComponent<SoundManager>();
			AmplifyService.Initialize();
			var layout = ArrangePhotoLayout();
			EngineLoop.RunFrame();
			var camera = city.GetComponent<Camera>();

			layout.ActivatePhotoMode(true);
			Assert.True(GameService.Active.View.PhotoView.Active);
			Assert.True(GameTickets.NotVisibleHUD.HasActive());

			layout._.Orthographic.Toggle.isOn = true;
			for (int i = 0; i < 60; i++) EngineLoop.RunFrame();
			Assert.True(camera.orthographic);
			Assert.Equal(40f, camera.orthographicSize);

			Click(layout._.Capture.GameObject);
			for (int i = 0; i < 3; i++) EngineLoop.RunFrame();
			var shot = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "Screenshot_*.png"));
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shot)[..4]);

			Click(layout._.Back.GameObject);
			for (int i = 0; i < 60; i++) EngineLoop.RunFrame();
			Assert.False(GameService.Active.View.PhotoView.Active);
			Assert.False(camera.orthographic);
			Assert.False(GameTickets.NotVisibleHUD.HasActive());
		}

		/// <summary>
		/// Loads the game and runs until its city's scene is loaded; Unity would then hold the
		/// scene's objects, which the caller arranges.
		/// </summary>
		internal static Player LoadCity()
		{
			var loaded = false;
			UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = true;
			SceneManager.sceneLoaded += onLoaded;
			var player = TestGame.Load();
			for (int i = 0; i < 100 && !loaded; i++) EngineLoop.RunFrame();
			SceneManager.sceneLoaded -= onLoaded;
			Assert.True(loaded);
			return player;
		}

		static void Click(GameObject target)
		{
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform);
			return child;
		}

		static uGUIPhotoModeLayout ArrangePhotoLayout()
		{
			var root = new GameObject("PHOTO_LAYOUT", typeof(RectTransform));
			var view = Child(root, "VIEW_CONTROL");
			var lenses = view.AddComponent<ToggleGroup>();
			var filters = Child(root, "FILTER_CONTROL").AddComponent<ToggleGroup>();
			foreach (var name in new[] { "NORMAL", "FISHEYE", "ORTHOGRAPHIC", "FILTER_TOGGLE", "BACK", "CAPTURE" })
			{
				var button = Child(name.EndsWith("TOGGLE") ? filters.gameObject : name == "BACK" || name == "CAPTURE" ? root : view, name);
				Child(button, "label").AddComponent<Text>();
				if (name == "BACK" || name == "CAPTURE") continue;
				var toggle = Child(button, "TOGGLE").AddComponent<Toggle>();
				toggle.group = name.EndsWith("TOGGLE") ? filters : lenses;
			}
			return root.AddComponent<uGUIPhotoModeLayout>();
		}
	}
}
