/*
 * Drives a purchase from the bank window's first coin item and checks that it ends in an info
 * dialog, with nothing paid or delivered, both offline and on a local network. The constructor
 * builds a fresh game context, loads the local configs, creates a player from a new-game save, and
 * arranges hidden loading, dialog and bank windows. Payment reward events are counted in
 * rewardsShown. Dispose sets reachability back to NotReachable, kills the domain, resets the loop
 * and clears the cached window fields again.
 */
using System;
using System.IO;
using Brineria.Game;
using Brineria.Game.IAP;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.MVCS;
using Brineria.Tests.Game;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Project.Game.Commands;
using Project.Game.Configuration;
using Project.Game.UI.uGUI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;
using Assert = Xunit.Assert;

namespace Brineria.Tests.Store
{
	[Collection("Engine")]
	public class BankPurchaseTests : IDisposable
	{
		private readonly Player player;
		private readonly InGameLoading loading;
		private readonly InfoDialogWindow dialog;
		private readonly BankWindow bank;
		/// <summary>
		/// Counts SHOW_PAYMENT_REWARDS events; a purchase that ends unpaid must leave it at zero.
		/// </summary>
		private int rewardsShown;

		public BankPurchaseTests()
		{
			// The windows an earlier test's scene held are set aside.
			CachedWindows.Forget();
			EngineLoop.Reset();
			Resources.Folder = Path.Combine(SettingsTests.DataFolder(), "Resources");
			Domain.Run<GameContext>();
			Main.LoadXml(ConfigSourceType.Local);
			var game = GameService.Active;
			player = game.CreatePlayer(game.SaveService.CreateNewGameSave());
			game.PlayerService.SetPlayer(player);
			Context.Game.Tie(PaymentRewardEvent.SHOW_PAYMENT_REWARDS, () => rewardsShown++);

			// Hidden runs one frame so each window's Start runs before it is hidden.
			loading = Hidden(new GameObject("in-game-loading", typeof(RectTransform)).AddComponent<InGameLoading>());
			dialog = Hidden(TestGame.InfoDialog());
			bank = Hidden(TestGame.Bank());
		}

		public void Dispose()
		{
			// Each theory case sets its own reachability; this resets it for the tests that
			// follow.
			Application.internetReachability = NetworkReachability.NotReachable;
			Domain.Kill();
			EngineLoop.Reset();
			CachedWindows.Forget();
		}

		/// <summary>
		/// Derives from WindowService to reach its static fields for the cached bank, info dialog
		/// and loading windows.
		/// </summary>
		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				cacheBankWindow = null;
				infoDialog = null;
				inGameLoading = null;
			}
		}

		/// <summary>
		/// After the condition holds, or after TestGame's ten-second limit, five more frames run so
		/// that work started on the last frame settles before the asserts.
		/// </summary>
		private static void RunFramesUntil(Func<bool> done)
		{
			TestGame.RunFramesUntil(done);
			EngineLoop.RunFrames(5);
		}

		[Theory]
		[InlineData(NetworkReachability.NotReachable)]
		[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork)]
		public void BuyingAPackFromTheBankEndsUnpaidWithNothingDelivered(NetworkReachability network)
		{
			Application.internetReachability = network;
			var coins = player.Coins;
			WindowService.OpenBankWindow(BankTabId.Coins);
			EngineLoop.RunFrame();
			// The buy button shows once the store has answered the product query.
			var buy = bank.transform.Find("items-scroll/items/item0/buy-button").gameObject;
			RunFramesUntil(() => buy.activeInHierarchy);
			Assert.True(buy.activeInHierarchy);

			TestGame.Tap(buy);
			// The store answers once its start-up delay has passed in real time.
			RunFramesUntil(() => dialog.Visible && !loading.Visible);

			Assert.True(dialog.Visible);
			// Without a network the payment service refuses before the store; with one the billing stand-in cancels.
			var title = network == NetworkReachability.NotReachable ? TextService.IAPWindows.NoInternetTitle : TextService.IAPWindows.PurchaseFailedTitle;
			Assert.Equal(title, dialog.transform.Find("title-text").GetComponent<Text>().text);
			Assert.False(loading.Visible);
			Assert.True(bank.Visible);
			Assert.Equal(coins, player.Coins);
			Assert.Equal(0, rewardsShown);
			// No transaction may be left open once the dialog shows.
			Assert.False(Context.Game.Get<IStoreService>().HasActiveTransaction);
		}
	}
}
