using System;
using System.Reflection;
using Behave.Runtime;
using Brineria.Game;
using Brineria.Game.AI.Managers;
using Brineria.Game.BehaveAutomation;
using Brineria.Game.Jobs;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Tests.Game;
using BRARIMEX.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Behave
{
	[Collection("Engine")]
	public class SimpleAutomationTests : IDisposable
	{
		static readonly FieldInfo StartupConfig = typeof(GameStartup).GetField("config", BindingFlags.NonPublic | BindingFlags.Static);

		public void Dispose()
		{
			SimpleBehaveAutomation.Mono.SetActive(false);
			ChestsAndOffersTests.SceneOffers.Forget();
			ChestsAndOffersTests.SceneDiscounts.Forget();
			StartupConfig.SetValue(null, null);
			TestGame.Unload();
		}

		[Fact]
		public void BotStartsAfterTheCityViewLoadsWhenTheStartupConfigSaysAutoStart()
		{
			StartupConfig.SetValue(null, new StartupConfig(JsonConvert.DeserializeObject<LazyPack>(
				"{ \"save\": { \"action\": \"None\" }, \"game\": { \"noIntro\": true }, \"automation\": { \"autoStart\": true } }", PackJson.Default)));

			ChestsAndOffersTests.SceneOffers.Forget();
			ChestsAndOffersTests.SceneDiscounts.Forget();
			SceneManager.sceneLoaded += ArrangeCityManagers;
			ContractTests.LoadCity();
			SceneManager.sceneLoaded -= ArrangeCityManagers;

			Assert.True(SimpleBehaveAutomation.Mono.AutomationActive);
		}

		static void ArrangeCityManagers(Scene scene, LoadSceneMode mode)
		{
			var managers = new GameObject("Managers");
			managers.AddComponent<NpcCityManager>();
			managers.AddComponent<DecorManager>();
			managers.AddComponent<TradersManager>();
			managers.AddComponent<OffersManager>();
			managers.AddComponent<DiscountsManager>();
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
