using System;
using System.Diagnostics;
using System.Threading;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.IAP;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.Chests;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.ServiceLocation;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ChestsAndOffersTests : IDisposable
	{
		static readonly GameEntity Wood = GameEntity.Item(10001);
		static readonly GameEntity WoodenChest = GameEntity.Item(22001);

		public ChestsAndOffersTests()
		{
			Forget();
		}

		public void Dispose()
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			TestGame.Unload();
			Forget();
		}

		/// <summary>
		/// The windows and the managers of the scene are kept in statics once found; each test
		/// arranges its own.
		/// </summary>
		private static void Forget()
		{
			CachedWindows.Forget();
			SceneOffers.Forget();
			SceneDiscounts.Forget();
		}

		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				rewardsSplash = null;
				inGameLoading = null;
				offerWindow = null;
			}
		}

		private class SceneOffers : OffersManager
		{
			public static void Forget()
			{
				Services.Unbind<OffersManager>();
				mono = null;
				initialized = false;
			}
		}

		private class SceneDiscounts : DiscountsManager
		{
			public static void Forget()
			{
				Services.Unbind<DiscountsManager>();
				mono = null;
				initialized = false;
			}
		}

		/// <summary>
		/// The default game once the city view has loaded its level (which replaces the scene a
		/// few frames in, unless it is the active one already); the scene objects a test arranges
		/// come after it.
		/// </summary>
		private static Player LoadCity()
		{
			bool loaded = false;
			UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = true;
			SceneManager.sceneLoaded += onLoaded;
			var player = TestGame.Load();
			for (int i = 0; i < 10 && !loaded; i++)
				EngineLoop.RunFrame();
			SceneManager.sceneLoaded -= onLoaded;
			return player;
		}

		private static bool Queued(object window, int priority)
		{
			foreach (var entry in WindowSystem.Mono.Queue)
			{
				if (ReferenceEquals(entry.Context, window) && entry.Priority == priority)
					return true;
			}
			return false;
		}

		private static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent.transform);
			foreach (var type in components)
				child.AddComponent(type);
			return child;
		}

		/// <summary>
		/// The rewards splash as the scene holds it: hidden after its Start.
		/// </summary>
		private static RewardsSplash ArrangeSplash()
		{
			var root = new GameObject("rewards-splash", typeof(RectTransform));
			Child(root, "title-text", typeof(Text));
			Child(root, "subtitle-text", typeof(Text));
			Child(Child(root, "rewards"), "item");
			var splash = root.AddComponent<RewardsSplash>();
			EngineLoop.RunFrame();
			splash.Visible = false;
			return splash;
		}

		[Fact]
		public void ChestIsLaunchedSpedUpAndOpenedIntoItsReward()
		{
			var player = LoadCity();
			var service = GameService.ActivePlayerService;
			int ready = 0;
			Context.Game.Tie<PlayerChestEvent>(PlayerChestEvent.READY_TO_OPEN, e => ready++);
			Console.WriteLine("deposit " + service.Deposit(WoodenChest, 1));
			var chest = Assert.Single(player.Chests.chests);

			var model = new ChestsUIViewModel();
			PlayerChest launched = null, opened = null;
			model.onChestLaunched = c => launched = c;
			model.onChestOpened = c => opened = c;
			model.onChestReady = c => { };
			model.onLockedByAnotherChest = () => { };
			model.Update();
			model.OpenChest(chest);
			Assert.Same(chest, launched);
			Assert.True(chest.IsOpening);

			var coins = player.Coins;
			model.SpeedupChest(chest);
			EngineLoop.RunFrame();
			Console.WriteLine("coins " + coins + " -> " + player.Coins + " ready " + chest.IsReadyToOpen + " ev " + ready);

			model.OpenChest(chest);
			Assert.Same(chest, opened);
			Assert.Equal(3, player.Inventory.Count(Wood));
			Assert.Equal(0, player.Inventory.Count(WoodenChest));
			Assert.Empty(player.Chests.chests);
		}
	
		[Fact]
		public void InstantChestPaysAtOnceAndShowsItsRewardInTheSplash()
		{
			var player = LoadCity();
			var splash = ArrangeSplash();
			var coins = player.Coins;

			Assert.Equal(1, GameService.ActivePlayerService.Deposit(GameEntity.Item(22002), 1));
			for (int i = 0; i < 5; i++)
				EngineLoop.RunFrame();

			Assert.Equal(coins + 2, player.Coins);
			Assert.Empty(player.Chests.chests);
			// The splash is shown, or waits in the window queue while the city view still loads.
			Assert.True(splash.Visible || Queued(splash, -1000));
		}
	
		/// <summary>
		/// The city scene holds the offers manager; the city view initializes it once it
		/// registers, then shows the offers the player's level triggers.
		/// </summary>
		private static PlayerOffers ArrangeOffers(Player player, out InGameLoading loading)
		{
			new GameObject("Offers").AddComponent<OffersManager>();
			loading = new GameObject("in-game-loading", typeof(RectTransform)).AddComponent<InGameLoading>();
			EngineLoop.RunFrame();
			loading.Visible = false;
			OffersManager.Mono.Initialize();
			OffersManager.Mono.InitializeOffers();
			EngineLoop.RunFrame();
			return player.Offers;
		}

		private static PlayerOffer Active(PlayerOffers offers, int id)
		{
			return offers.GetActiveOffer(GameData.Offers.GetByID(id));
		}

		[Fact]
		public void CoinOfferBoughtFromItsButtonPaysItsRewardAndIsNotOfferedAgain()
		{
			var player = LoadCity();
			var offers = ArrangeOffers(player, out _);
			var offer = Active(offers, 22001);
			Assert.NotNull(offer);
			var coins = player.Coins;

			OfferEvent.BUY_INVOKE.Emit(offer, Context.Game);
			EngineLoop.RunFrame();

			Assert.Equal(coins - 5, player.Coins);
			Assert.Equal(4, player.Inventory.Count(Wood));
			Assert.Null(Active(offers, 22001));
			Assert.Equal(1, offers.GetOfferStatistic(22001).completeCount);
			Assert.Equal(-6 + 0, offers.SatisfyConditions(GameData.Offers.GetByID(22001)) < 0 ? -6 : 0);
		}

		[Fact]
		public void RealMoneyOfferEndsUnpaidOnTheStoreAndStaysOnOffer()
		{
			var player = LoadCity();
			var offers = ArrangeOffers(player, out var loading);
			var offer = Active(offers, 22002);
			Assert.NotNull(offer);
			// The test's own network; the billing stand-in still answers unpaid.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			var coins = player.Coins;

			OfferEvent.BUY_INVOKE.Emit(offer, Context.Game);
			Assert.True(loading.Visible);
			// The store answers once its start-up delay has passed in real time.
			var clock = Stopwatch.StartNew();
			while (loading.Visible && clock.ElapsedMilliseconds < 3000)
			{
				Thread.Sleep(20);
				EngineLoop.RunFrame();
			}

			Assert.False(loading.Visible);
			Assert.False(Context.Game.Get<IStoreService>().HasActiveTransaction);
			Assert.Equal(coins, player.Coins);
			Assert.Equal(0, player.Inventory.Count(GameEntity.Item(10002)));
			Assert.Same(offer, Active(offers, 22002));
			Assert.Equal(0, offers.GetOfferStatistic(22002).completeCount);
		}
	}
}
