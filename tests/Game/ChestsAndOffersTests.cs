using System;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.IAP;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.Chests;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Project.Game.Configuration;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD.Events;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class ChestsAndOffersTests : IDisposable
	{
		const string CoinsDiscount =
			"<Discounts><Discount id=\"22001\" type=\"1\" bonus=\"100\" enabled=\"true\" include_tags=\"DOUBLE\" exclude_tags=\"DEFAULT\">" +
			"<Schedule startDate=\"0\" endDate=\"4102444800\" /><Reward><Item entity=\"5\" objectid=\"10001\" count=\"2\" strict=\"1\" /></Reward></Discount></Discounts>";
		const string CoinsAndSlotsDiscounts =
			"<Discounts><Discount id=\"22001\" type=\"1\" bonus=\"100\" enabled=\"true\" include_tags=\"DOUBLE\" exclude_tags=\"DEFAULT\"><Schedule startDate=\"0\" endDate=\"4102444800\" /></Discount>" +
			"<Discount id=\"22003\" type=\"2\" bonus=\"1\" enabled=\"true\"><Schedule startDate=\"0\" endDate=\"4102444800\" /></Discount></Discounts>";

		static readonly GameEntity Wood = GameEntity.Item(10001);
		static readonly GameEntity WoodenChest = GameEntity.Item(22001);

		public ChestsAndOffersTests()
		{
			Forget();
		}

		public void Dispose()
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			// A config a test gives is kept by the data after the test; the next load does not clear it.
			GameData.Discounts.DeleteMany(discount => discount.ID == 22001 || discount.ID == 22003);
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

		internal class SceneOffers : OffersManager
		{
			public static void Forget()
			{
				Services.Unbind<OffersManager>();
				mono = null;
				initialized = false;
			}
		}

		internal class SceneDiscounts : DiscountsManager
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
		private static Player LoadCity(params (ContentConfigID id, string xml)[] configs)
		{
			TestGame.LoadCity(out var player, configs);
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

		/// <summary>
		/// The chests window's model, as the window links it.
		/// </summary>
		private static ChestsUIViewModel ChestsWindow(Action<string, PlayerChest> seen)
		{
			var model = new ChestsUIViewModel
			{
				onChestLaunched = c => seen("launched", c),
				onChestReady = c => seen("ready", c),
				onChestOpened = c => seen("opened", c),
				onLockedByAnotherChest = () => seen("locked", null),
			};
			model.Update();
			return model;
		}

		[Fact]
		public void ChestIsLaunchedSpedUpAndOpenedIntoItsReward()
		{
			var player = LoadCity();
			Assert.Equal(1, GameService.ActivePlayerService.Deposit(WoodenChest, 1));
			var chest = Assert.Single(player.Chests.chests);
			var seen = new System.Collections.Generic.List<string>();
			var window = ChestsWindow((what, c) => { Assert.Same(chest, c); seen.Add(what); });

			window.OpenChest(chest);
			Assert.True(chest.IsOpening);
			window.SpeedupChest(chest);
			EngineLoop.RunFrame();
			Assert.True(chest.IsReadyToOpen);
			window.OpenChest(chest);

			Assert.Equal(new[] { "launched", "ready", "opened" }, seen);
			Assert.Equal(3, player.Inventory.Count(Wood));
			Assert.Equal(0, player.Inventory.Count(WoodenChest));
			Assert.Empty(player.Chests.chests);
		}

		[Fact]
		public void SecondChestWaitsWhileOneUnlocksAndAnUnlockingChestDoesNotOpen()
		{
			var player = LoadCity();
			GameService.ActivePlayerService.Deposit(WoodenChest, 2);
			var first = player.Chests.chests[0];
			var second = player.Chests.chests[1];
			var seen = new System.Collections.Generic.List<string>();
			var window = ChestsWindow((what, c) => seen.Add(what));

			window.OpenChest(first);
			window.OpenChest(second);
			window.OpenChest(first);

			Assert.Equal(new[] { "launched", "locked" }, seen);
			Assert.False(second.IsOpening);
			Assert.True(GameService.ActivePlayerService.OpenChest(first) < 0);
			Assert.Equal(2, player.Chests.chests.Count);
			Assert.Equal(0, player.Inventory.Count(Wood));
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
		public void CoinOfferBoughtFromItsButtonPaysAndShowsItsRewardAndIsNotOfferedAgain()
		{
			var player = LoadCity();
			var offers = ArrangeOffers(player, out _);
			var splash = ArrangeSplash();
			var offer = Active(offers, 22001);
			Assert.NotNull(offer);
			var coins = player.Coins;

			OfferEvent.BUY_INVOKE.Emit(offer, Context.Game);
			EngineLoop.RunFrame();

			Assert.Equal(coins - 5, player.Coins);
			Assert.Equal(4, player.Inventory.Count(Wood));
			Assert.Null(Active(offers, 22001));
			Assert.Equal(1, offers.GetOfferStatistic(22001).completeCount);
			Assert.True(splash.Visible || Queued(splash, -1000));
			// Bought once of once: the offer cannot come back.
			Assert.Equal(-4, offers.SatisfyConditions(GameData.Offers.GetByID(22001)));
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
			RunFramesUntil(() => !loading.Visible);

			Assert.False(loading.Visible);
			Assert.False(Context.Game.Get<IStoreService>().HasActiveTransaction);
			Assert.Equal(coins, player.Coins);
			Assert.Equal(0, player.Inventory.Count(GameEntity.Item(10002)));
			Assert.Same(offer, Active(offers, 22002));
			Assert.Equal(0, offers.GetOfferStatistic(22002).completeCount);
		}

		/// <summary>
		/// The bank's default coin pack and the double pack a coins discount puts in its place,
		/// the double one held back until a discount brings it in.
		/// </summary>
		private static (PaymentBountyEntity normal, PaymentBountyEntity doubled) ShippedBank()
		{
			var doubled = GameData.BankIAPs.Find(22002);
			doubled.enabled = false;
			return (GameData.BankIAPs.Find(22001), doubled);
		}

		private static void ArrangeDiscounts()
		{
			new GameObject("Discounts").AddComponent<DiscountsManager>();
			DiscountsManager.Mono.Initialize();
			DiscountsManager.Mono.InitializeDiscounts();
		}

		[Fact]
		public void CoinsDiscountAnABTestAppliesSwapsTheBankPackAndPaysItsRewardWhenItIsTakenBack()
		{
			var player = LoadCity();
			var (normal, doubled) = ShippedBank();
			int started = 0, done = 0;
			Context.Game.Tie(PlayerDiscount.START, (PlayerDiscount d) => started++);
			Context.Game.Tie(PlayerDiscount.DONE, (PlayerDiscount d) => done++);

			// The shipped discount is disabled until an A/B test action applies it.
			ArrangeDiscounts();
			EngineLoop.RunFrame();
			Assert.Empty(player.Discounts.ActiveDiscounts);
			new DiscountAction { actionType = DiscountAction.DiscountActionType.Apply, values = new DynamicArray<int> { 22001 } }.Execute(GameService.Active);

			Assert.Single(player.Discounts.ActiveDiscounts);
			Assert.Equal(1, started);
			Assert.False(normal.enabled);
			Assert.True(doubled.enabled);

			new DiscountAction { actionType = DiscountAction.DiscountActionType.Unapply, values = new DynamicArray<int> { 22001 } }.Execute(GameService.Active);

			Assert.Empty(player.Discounts.ActiveDiscounts);
			Assert.Equal(1, done);
			Assert.True(normal.enabled);
			Assert.False(doubled.enabled);
			Assert.Equal(2, player.Inventory.Count(Wood));
		}

		[Fact]
		public void CoinsDiscountStillRunningAtTheNextSessionShowsItsBannerAgain()
		{
			var player = LoadCity((ContentConfigID.Discounts, CoinsDiscount));
			var entity = GameData.Discounts.GetByID(22001);
			player.Discounts.ActivateDiscount(entity, entity.GetNearestDate());
			PlayerDiscount shown = null;
			Context.Game.Tie(DiscountViewEvents.SHOW_DISCOUNT_BANNER, (PlayerDiscount d) => shown = d);

			ArrangeDiscounts();

			Assert.Same(Assert.Single(player.Discounts.ActiveDiscounts), shown);
		}

		[Fact]
		public void TwoDiscountsWhoseDatesEndTogetherBothExpire()
		{
			var player = LoadCity((ContentConfigID.Discounts, CoinsAndSlotsDiscounts));
			var expired = 0;
			Context.Game.Tie(PlayerDiscount.EXPIRE, (PlayerDiscount d) => expired++);
			ArrangeDiscounts();
			Assert.Equal(2, player.Discounts.ActiveDiscounts.size);

			// Both dates end now, and so do the discounts' timers.
			foreach (var discount in player.Discounts.ActiveDiscounts)
			{
				discount.Date.endDate = GameTime.UnixTime();
				discount.CooldownTimer.CompleteByTime(discount.Date.endDate);
			}
			EngineLoop.RunFrames(2);

			Assert.Empty(player.Discounts.ActiveDiscounts);
			Assert.Equal(2, expired);
		}
	}
}
