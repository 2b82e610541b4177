using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.Motion;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Tests.Game;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.ServiceLocation;
using CityBuilder.Managers;
using CityBuilder.Buildings.Data;
using Project.Game.Configuration;
using Project.Game.UI.uGUI.Elements;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Brineria.Tests
{
	internal static class TestGame
	{
		static readonly Action GameClock = (Action)Delegate.CreateDelegate(typeof(Action),
			typeof(GameTime).GetMethod("OnLateUpdate", BindingFlags.NonPublic | BindingFlags.Static));

		/// <summary>
		/// Loads the shipped configs and the default save the way the start does, with the scene
		/// objects a Unity city scene would hold. The configs given replace the shipped ones.
		/// </summary>
		internal static Player Load(params (ContentConfigID id, string xml)[] configs)
		{
			// The game clock joins the runtime once a process, as its first use finds it.
			RuntimeHelpers.RunClassConstructor(typeof(GameTime).TypeHandle);
			EngineLoop.Reset();
			// Every test rolls the same numbers, whatever ran before it.
			UnityEngine.Random.InitState(1);
			// The reset destroys the runtime's object, which lives for the whole app run: the resource worker,
			// the window system and the game clock go on with the new one.
			Runtime.Submit(AssetSystem.Worker);
			Runtime.Submit(WindowSystem.Mono);
			Runtime.Main.OnLateUpdate += GameClock;
			// What an earlier test queued never ends, and the first holds the queue: a window no scene
			// window of this test closes, a city loading that stopped at a scene object its test did not arrange.
			while (WindowSystem.Mono.Queue.Count > 0)
				WindowSystem.Mono.Queue.Dequeue();
			ForgetSceneObjects();
			// So are the commerce services the contract tools fetched once, from an earlier test's context.
			foreach (var type in new[] { typeof(ContextWindow), typeof(ContractService) })
			{
				var lazy = type.GetField("lazyCommerce", BindingFlags.NonPublic | BindingFlags.Static);
				lazy.SetValue(null, Activator.CreateInstance(lazy.FieldType));
			}
			// And the player the balance prices speed-ups for, the first it was asked about.
			GameBalance.Mono.Player = null;
			var data = SettingsTests.DataFolder();
			var persistent = Path.Combine(Path.GetTempPath(), "brineria-jobs", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistent);
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(persistent, "cache"));
			Resources.Folder = Path.Combine(data, "Resources");
			Domain.Main<GameContext>();
			// The grid an earlier test arranged went with the reset: the city's load places the save's buildings only in this test's grid.
			Services.Locator.Unbind(typeof(IBuildingManager));
			Main.LoadXml(ConfigSourceType.Local);
			foreach (var config in configs)
				Main.LoadXmlConfig(config.id, config.xml);

			CityScene();
			new GameObject("loading").AddComponent<uGUILoadingWindow>();

			var game = GameService.Active;
			game.LoadGame(game.SaveService.CreateNewGameSave(), true);
			return GameService.ActivePlayer;
		}

		/// <summary>
		/// Load, then the frames until the city view has loaded its scene, which replaces the one
		/// holding the objects above; the objects a test adds after it stay. True once it has loaded.
		/// </summary>
		internal static bool LoadCity(out Player player, params (ContentConfigID id, string xml)[] configs)
		{
			return LoadCity(out player, false, configs);
		}

		/// <summary>
		/// LoadCity, with the city scene's grid arranged before the first frame and kept over the
		/// scene's load, so the city view loads the save's constructions into it whenever it goes
		/// on: a frame after the load, or in the load's own frame once the scene's asset is kept
		/// from an earlier test, before a grid added after the load has started.
		/// </summary>
		internal static bool LoadCity(out Player player, bool grid, params (ContentConfigID id, string xml)[] configs)
		{
			var loaded = false;
			UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = true;
			SceneManager.sceneLoaded += onLoaded;
			try
			{
				player = Load(configs);
				if (grid)
					UnityEngine.Object.DontDestroyOnLoad(ArrangeGrid());
				for (int i = 0; i < 10 && !loaded; i++)
					EngineLoop.RunFrame();
				return loaded;
			}
			finally
			{
				SceneManager.sceneLoaded -= onLoaded;
			}
		}

		/// <summary>
		/// The city scene's grid, building and road managers, the cell size set before their Awake.
		/// </summary>
		internal static GameObject ArrangeGrid()
		{
			var grid = new GameObject("Grid");
			grid.SetActive(false);
			grid.AddComponent<GridManager>().cellSize = GridManager.CellSize;
			grid.AddComponent<GridCellManager>();
			grid.AddComponent<GridOperations>();
			grid.AddComponent<BuildingManager>();
			grid.AddComponent<BuildingDisplayer>();
			grid.AddComponent<BuildingPlacementTool>();
			grid.AddComponent<SceneRoadBuilder>();
			grid.AddComponent<RoadConnectionService>();
			// Services keep the first they were given, which an earlier test's scene held.
			foreach (var type in new[] { typeof(GridManager), typeof(GridCellManager), typeof(GridOperations), typeof(IBuildingManager),
				typeof(PublicReadonlyObservableCollection<IPlacingBuilding>), typeof(BuildingDisplayer), typeof(BuildingPlacementTool), typeof(SceneRoadBuilder) })
				Services.Locator.Unbind(type);
			grid.SetActive(true);
			return grid;
		}

		/// <summary>
		/// The city scene's camera (with its offset camera) and managers, then the other components a test's job needs.
		/// </summary>
		internal static GameObject CityScene(params Type[] components)
		{
			var scene = new GameObject("City-3");
			scene.SetActive(false);
			scene.AddComponent<Camera>();
			// The camera rig's offset camera, which the scene sets on the camera control.
			var offset = new GameObject("offset", typeof(UnboundsCamera));
			offset.transform.SetParent(scene.transform);
			scene.AddComponent<CameraControl>().offsetCameraTransform = offset.transform;
			foreach (var type in new[] { typeof(ChallengeManager), typeof(TradeManager), typeof(SunComponent), typeof(NpcManager) })
				scene.AddComponent(type);
			foreach (var type in components)
				scene.AddComponent(type);
			scene.SetActive(true);
			return scene;
		}

		/// <summary>
		/// The HUD with the fade motion and canvas group its visibility tickets drive, as its prefab
		/// holds them: a ticket finalized undisposed drives them from the finalizer thread.
		/// </summary>
		internal static uGUIHUDWindow HUD()
		{
			var hud = new GameObject("hud", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<uGUIHUDWindow>();
			hud.transparencyMotion = hud.gameObject.AddComponent<uGUIFadeMotion>();
			return hud;
		}

		/// <summary>
		/// The info dialog as its prefab holds it, kept over scene loads as the UI is.
		/// </summary>
		internal static InfoDialogWindow InfoDialog()
		{
			var root = new GameObject("info-dialog", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			Child(root, "title-text", typeof(Text));
			Child(root, "description-text", typeof(Text));
			foreach (var name in new[] { "blue-button", "orange-button", "x-button" })
				Child(Child(root, name, typeof(Button)), "label", typeof(Text));
			return root.AddComponent<InfoDialogWindow>();
		}

		/// <summary>
		/// A player's tap on the object, as the event system hands it on.
		/// </summary>
		internal static void Tap(GameObject target)
		{
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		/// <summary>
		/// Runs frames until done or ten seconds of real time, for a job that waits on the real
		/// clock (a job's duration, the store's start-up delay); a loaded machine takes longer.
		/// </summary>
		internal static void RunFramesUntil(Func<bool> done)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.ElapsedMilliseconds < 10000)
			{
				System.Threading.Thread.Sleep(20);
				EngineLoop.RunFrame();
			}
		}

		/// <summary>
		/// A scene window waits hidden after its Start, so that opening it raises its open event.
		/// </summary>
		internal static T Hidden<T>(T window) where T : uGUIWindow
		{
			EngineLoop.RunFrame();
			window.Visible = false;
			return window;
		}

		/// <summary>
		/// The quest-complete window as its prefab holds it: hidden after its Start.
		/// </summary>
		internal static uGUIQuestCompleteWindow QuestCompleteWindow()
		{
			var root = new GameObject("quest-complete", typeof(RectTransform));
			foreach (var name in new[] { "title-text", "description-text", "gain-text" })
				Child(root, name, typeof(Text));
			Child(Child(root, "rewards"), "item");
			foreach (var name in new[] { "ok-button", "x-button" })
				Child(Child(root, name), "label", typeof(Text));
			return Hidden(root.AddComponent<uGUIQuestCompleteWindow>());
		}

		/// <summary>
		/// The next-tier window as its prefab holds it: hidden after its Start.
		/// </summary>
		internal static uGUINextTierWindow NextTierWindow()
		{
			var root = new GameObject("next-tier", typeof(RectTransform));
			foreach (var name in new[] { "title-text", "now-text", "next-text" })
				Child(root, name, typeof(Text));
			foreach (var name in new[] { "confirm-button", "cancel-button" })
				Child(Child(root, name), "label", typeof(Text));
			return Hidden(root.AddComponent<uGUINextTierWindow>());
		}

		/// <summary>
		/// The bank window as its prefab holds it (its tabs, promo badge and an item for each list),
		/// kept over scene loads as the UI is.
		/// </summary>
		internal static BankWindow Bank()
		{
			var root = new GameObject("bank-window", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			Child(root, "title-text", typeof(Text));
			Child(root, "close-button");
			var tabs = Child(root, "tabs-container");
			foreach (var name in new[] { "coin-tab", "money-tab", "offers-tab" })
			{
				var tab = Child(tabs, name);
				Child(tab, "label", typeof(Text));
				Child(tab, "enabled");
				Child(tab, "disabled");
				Child(tab, "badge");
			}
			var badge = Child(root, "promo-badge");
			Child(badge, "label", typeof(Text));
			Child(badge, "timer-text", typeof(Text));
			BankItem(Child(Child(root, "items-scroll"), "items"));
			BankItem(Child(Child(root, "offers-scroll"), "offer-items"));
			return root.AddComponent<BankWindow>();
		}

		private static void BankItem(GameObject group)
		{
			var item = Child(group, "item");
			foreach (var name in new[] { "label", "value", "amount-text", "title-text" })
				Child(item, name, typeof(Text));
			Child(item, "icon", typeof(Image));
			Child(item, "hint-options").AddComponent<HintOptionElement>().follow = item;
			var buy = Child(item, "buy-button");
			Child(buy, "value", typeof(Text));
			Child(buy, "icon", typeof(Image));
			Child(item, "loading-button");
		}

		/// <summary>
		/// The base-construction window as its prefab holds it: the template of a need (its worker's
		/// name and count, hire and see-items buttons) under NEEDS, the open and close buttons; kept
		/// over scene loads as the UI is.
		/// </summary>
		internal static uGUIBaseConstructionWindow BaseConstructionWindow()
		{
			var root = new GameObject("base-construction-window", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			Child(root, "TITLE_TEXT", typeof(Text));
			Child(root, "DESCRIPTION_TEXT", typeof(Text));
			var need = Child(Child(root, "NEEDS"), "need");
			Child(need, "NAME_TEXT", typeof(Text));
			Child(need, "COUNT_TEXT", typeof(Text));
			foreach (var name in new[] { "HIRE_BUTTON", "SEE_ITEMS_BUTTON" })
				Child(Child(need, name), "label", typeof(Text));
			Child(Child(root, "OPEN_BUTTON"), "label", typeof(Text));
			Child(root, "X_BUTTON");
			return root.AddComponent<uGUIBaseConstructionWindow>();
		}

		/// <summary>
		/// The professionals window as its prefab holds it: the workers list with its box template,
		/// the worker items panel with its item template and hire button, each template inactive; kept
		/// over scene loads as the UI is.
		/// </summary>
		internal static uGUIProfsWindow ProfsWindow()
		{
			var root = new GameObject("profs-window", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			Child(root, "TITLE_TEXT", typeof(Text));
			Child(root, "X_BUTTON");
			var worker = Child(Child(root, "WORKERS"), "worker");
			worker.SetActive(false);
			var box = worker.AddComponent<uGUIWorkersLayoutBoxEntry>();
			box.txtName = Child(worker, "name", typeof(Text)).GetComponent<Text>();
			box.txtCount = Child(worker, "count", typeof(Text)).GetComponent<Text>();
			box.icon = Child(worker, "icon", typeof(Image)).GetComponent<Image>();
			var items = Child(root, "WORKER_ITEMS");
			Child(Child(items, "HIRE_BUTTON"), "label", typeof(Text));
			var item = Child(Child(items, "ITEMS"), "item");
			item.SetActive(false);
			var itemBox = item.AddComponent<uGUIWorkerItemBox>();
			itemBox.txtName = Child(item, "name", typeof(Text)).GetComponent<Text>();
			itemBox.txtCount = Child(item, "count", typeof(Text)).GetComponent<Text>();
			itemBox.txtFind = Child(item, "find", typeof(Text)).GetComponent<Text>();
			itemBox.itemCost = Child(item, "cost", typeof(Text)).GetComponent<Text>();
			itemBox.icon = Child(item, "icon", typeof(Image)).GetComponent<Image>();
			itemBox.btnBuy = Child(item, "buy-button").AddComponent<uGUIElement>();
			return root.AddComponent<uGUIProfsWindow>();
		}

		/// <summary>
		/// A child under the name a window's links ask for, as its prefab holds it.
		/// </summary>
		internal static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform);
			foreach (var type in components)
				child.AddComponent(type);
			return child;
		}

		/// <summary>
		/// The scene goes before the game, so no window of it is left for a finalized ticket to reach with no game.
		/// </summary>
		internal static void Unload()
		{
			EngineLoop.Reset();
			Domain.Kill();
			ForgetSceneObjects();
		}

		/// <summary>
		/// The windows and the grid's objects each test arranges anew, which these keep from the first
		/// they found in the process.
		/// </summary>
		private static void ForgetSceneObjects()
		{
			foreach (var holder in new[] { typeof(WindowService), typeof(BuildService), typeof(BuildingPlacementTool) })
				foreach (var field in holder.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
					if (!field.IsInitOnly && (field.FieldType.IsInterface || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)))
						field.SetValue(null, null);
		}
	}
}
