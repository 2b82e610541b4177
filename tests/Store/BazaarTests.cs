/*
 * Drives the bazaar view model without its window: first it buys the shipped corn item, then it
 * tries again with too few coins. The single shipped tab holds one item, corn at 5 coins. A player
 * left with 4 coins is sent to the bank window instead of buying, and closing the bank drops the
 * purchase.
 */
using System;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.Bazaar;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Store
{
	[Collection("Engine")]
	public class BazaarTests : IDisposable
	{
		static readonly GameEntity Corn = GameEntity.Item(10004);

		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void BazaarSellsItsShippedItemForItsPriceAndSendsAPlayerShortOfCoinsToTheBank()
		{
			Assert.True(TestGame.LoadCity(out var player));
			var bank = TestGame.Hidden(TestGame.Bank());
			// What the bazaar window's model does when it opens and on a row's buy button.
			var bazaar = new CommunityFaleViewModel();
			var bought = new List<int>();
			// Records each bought item's ID. Both callbacks are set before Initialize.
			bazaar.onItemBought = item => bought.Add(item.ID);
			bazaar.onUpdateItems = () => { };
			bazaar.Initialize();
			var item = Assert.Single(bazaar.GetTabData(Assert.Single(bazaar.Tabs).id));
			Assert.Equal(Corn, (GameEntity)item);
			var coins = player.Coins;

			bazaar.BuyItem(item);
			Assert.Equal(new[] { 10004 }, bought);
			Assert.Equal(coins - 5, player.Coins);
			Assert.Equal(1, player.Inventory.Count(Corn));

			// Withdrawing all but 4 coins leaves the player one coin short of corn's price of 5.
			GameService.ActivePlayerService.Withdraw(new GameEntityCount(GameEntity.Coins, player.Coins - 4));
			bazaar.BuyItem(item);
			Assert.True(bank.Visible);
			Assert.Single(bought);
			Assert.Equal(4, player.Coins);
			Assert.Equal(1, player.Inventory.Count(Corn));

			// The player closes the bank: the purchase is dropped.
			TestGame.Tap(bank.transform.Find("close-button").gameObject);
			// Sixty frames give the bank window time to close after the tap.
			EngineLoop.RunFrames(60);
			Assert.False(bank.Visible);
			Assert.Equal(4, player.Coins);
		}
	}
}
