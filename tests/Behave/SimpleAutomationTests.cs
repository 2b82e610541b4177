using System;
using System.Reflection;
using Behave.Runtime;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.Automation;
using Brineria.Game.BehaveAutomation;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.Game.UI.uGUI.Windows.Chests;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.Dialogs;
using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.Game.UI.uGUI.Windows.Offers;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Territory;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe;
using Brineria.Game.UI.uGUI.Windows.TradingTasks;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.Tests.Game;
using Brineria.UI.uGUI;
using BRARIMEX.Serialization;
using Newtonsoft.Json;
using Project.Game.BehaveAutomation.Configs;
using Project.Game.UI.uGUI.Windows.HUD;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Behave
{
	[Collection("Engine")]
	public class SimpleAutomationTests : IDisposable
	{
		static readonly FieldInfo StartupConfig = typeof(GameStartup).GetField("config", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly GameEntity Wood = GameEntity.Item(10001);

		public void Dispose()
		{
			SimpleBehaveAutomation.Mono.SetActive(false);
			ChestsAndOffersTests.SceneOffers.Forget();
			ChestsAndOffersTests.SceneDiscounts.Forget();
			StartupConfig.SetValue(null, null);
			TestGame.Unload();
		}

		/// <summary>
		/// The bot as the startup config starts it, at eight times the game speed, in the city scene
		/// with the windows its tree reads: the tree switches the click bot on, and the wood of a
		/// sawmill is collected once its job is done.
		/// </summary>
		[Fact]
		public void BotStartedByTheStartupConfigCollectsTheWoodOfASawmillWhoseJobIsDone()
		{
			StartupConfig.SetValue(null, new StartupConfig(JsonConvert.DeserializeObject<LazyPack>(
				"{ \"save\": { \"action\": \"None\" }, \"game\": { \"noIntro\": true }, \"automation\": { \"autoStart\": true }, \"time\": { \"scale\": 8 } }", PackJson.Default)));
			// What the start makes before the player loads (Main.InitializeRoutine).
			PlayerAutomation.Initialize();

			ChestsAndOffersTests.SceneOffers.Forget();
			ChestsAndOffersTests.SceneDiscounts.Forget();
			SceneManager.sceneLoaded += ArrangeCityManagers;
			var player = ContractTests.LoadCity();
			SceneManager.sceneLoaded -= ArrangeCityManagers;
			// The load's engine reset dropped it from the runtime, which lives for the whole app run.
			Runtime.Submit(PlayerAutomation.MainAutomation);

			Assert.True(SimpleBehaveAutomation.Mono.AutomationActive);
			Assert.True(PlayerAutomation.MainAutomationIsActive());
			// The tutorial holds back the contracts it does not drive.
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			var sawmill = ContractTests.PlaceBuilding(player, 1002);
			ContractTests.Launch(sawmill);

			int frames = 0;
			for (; frames < 300 && player.Inventory.Count(Wood) == 0; frames++)
				EngineLoop.RunFrame();
			Assert.Equal(2, player.Inventory.Count(Wood));
			// At eight times the speed its 60 s job takes 7.5 s of frames, 225 of 1/30 s, less the real
			// time the frames took.
			Assert.True(frames > 150);
			Assert.True(sawmill.contractQueue.IsEmpty);

			// Its tree still ticks: a run config whose level is reached ends the run and the click bot.
			SimpleBehaveAutomation.Mono.Initialize(new AutomationConfig { MaxLevel = player.Level });
			EngineLoop.RunFrame();
			SimpleBehaveAutomation.Mono.Initialize(null);
			Assert.False(SimpleBehaveAutomation.Mono.AutomationActive);
			Assert.False(PlayerAutomation.MainAutomationIsActive());
		}

		static void ArrangeCityManagers(Scene scene, LoadSceneMode mode)
		{
			var managers = new GameObject("Managers");
			managers.AddComponent<NpcCityManager>();
			managers.AddComponent<DecorManager>();
			managers.AddComponent<TradersManager>();
			managers.AddComponent<OffersManager>();
			managers.AddComponent<DiscountsManager>();
			ArrangeBotWindows();
		}

		/// <summary>
		/// The windows the bot's tree reads, closed as the scene holds them, and the context HUD with
		/// its hidden character widgets and its achievements counter.
		/// </summary>
		static void ArrangeBotWindows()
		{
			var hud = new GameObject("context-widget-hud", typeof(RectTransform));
			var chars = TestGame.Child(hud, "char-widgets");
			foreach (var name in new[] { "char-levelup", "char-order" })
			{
				var widget = TestGame.Child(chars, name, typeof(CanvasGroup));
				widget.GetComponent<CanvasGroup>().alpha = 0;
				TestGame.Child(widget, "animator", typeof(Animator));
			}
			TestGame.Child(TestGame.Child(TestGame.Child(hud, "achievements-button"), "count-widget"), "value", typeof(Text));
			hud.AddComponent<ContextWidgetHUD>();
			foreach (var type in new[] { typeof(uGUINotEnoughResourcesWindow), typeof(LevelupUI), typeof(LockedBuildingInfoWindow), typeof(TradingCanoeUI),
				typeof(uGUIInventoryWindow), typeof(RewardsSplash), typeof(ChestsUI), typeof(OfferWindow), typeof(DialogUI), typeof(MauiChallengeUI),
				typeof(ReputationLevelupUI), typeof(AchievementsUI), typeof(LockedTerritoryWindow), typeof(VillageTradesUI), typeof(TuiCollectionsUI) })
			{
				// The collections window is found by its object's name.
				var name = type == typeof(TuiCollectionsUI) ? "tui-collections" : type.Name;
				((uGUIWindow)new GameObject(name, typeof(RectTransform)).AddComponent(type)).Visible = false;
			}
		}

		[Fact]
		public void SimpleTreeSucceedsOnceTheBotResolvesAShownNotEnoughResourcesWindow()
		{
			EngineLoop.Reset();
			var window = new GameObject("notEnough").AddComponent<uGUINotEnoughResourcesWindow>();
			var bot = new SimpleBehaveAutomation();
			var tree = BLAutomation.InstantiateTree(BLAutomation.TreeType.Simple, bot);
			tree.ActiveCollection = BLAutomation.InstantiateCollection(BLAutomation.CollectionType.NewCollection1);
			tree.Reset();

			window.Visible = false;
			Assert.Equal(BehaveResult.Failure, bot.TickResolveNotEnoughResourcesAction(tree));
			window.Visible = true;
			Assert.Equal(BehaveResult.Success, tree.Tick());
		}
	}
}
