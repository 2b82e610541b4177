/*
 * Checks that item deposits drive collection and achievement progress in a loaded game. Each test
 * reads the results through the view models and game-context events the windows use. In these
 * tests, two shells and one pearl complete collection 20000 and its achievement. Each test calls
 * TestGame.Load itself, and Dispose unloads it so the next test starts from a fresh game.
 */
using System;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, so these tests never share the
	/// engine's statics at the same time.
	/// </summary>
	[Collection("Engine")]
	public class CollectionsTests : IDisposable
	{
		static readonly GameEntity Shell = GameEntity.Item(20001);
		static readonly GameEntity Pearl = GameEntity.Item(20002);

		public void Dispose()
		{
			// Without this unload, the next test's Load would find this test's deposits and
			// rewards still in place.
			TestGame.Unload();
		}

		[Fact]
		public void CollectionCompletedByADepositIsAnnouncedReadyOnce()
		{
			TestGame.Load();
			var service = GameService.ActivePlayerService;
			var ready = new List<int>();
			// The event carries the collection entity, and its ID is recorded so the assertions
			// can count how many times it was announced.
			Context.Game.Tie<ItemCollectionEntity>(CollectionEvent.READY, collection => ready.Add(collection.ID));

			service.Deposit(Shell, 2);
			EngineLoop.RunFrame();
			// Two shells alone do not complete the collection.
			Assert.Empty(ready);

			service.Deposit(Pearl, 1);
			EngineLoop.RunFrame();
			// The pearl completes it, and the frame lets the READY event reach the handler.
			Assert.Equal(new[] { 20000 }, ready);

			service.Deposit(Pearl, 1);
			EngineLoop.RunFrame();
			// A second pearl on an already complete collection adds no second announcement.
			Assert.Single(ready);
		}

		[Fact]
		public void ShippedCollectionIsListedAndItsExchangeTakesItsItemsAndPaysItsRewardOnce()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			// What the tui collections window's model does when it opens.
			var collections = new CollectionViewModel();
			var exchanged = new List<int>();
			collections.onCollectionExchanged = collection => exchanged.Add(collection.ID);
			collections.Initialize();
			collections.UpdateData(CollectionType.Tui);
			// The Tui type lists exactly one collection, which is the one the deposits below
			// complete.
			var beach = Assert.Single(collections.collections);
			Assert.Equal(20000, beach.collection.ID);
			Assert.False(beach.isReady);

			service.Deposit(Shell, 2);
			service.Deposit(Pearl, 1);
			collections.UpdateData(CollectionType.Tui);
			Assert.True(collections.collections[0].isReady);
			var coins = player.Coins;
			// The exchange takes both shells and the pearl and pays 5 coins, as the assertions
			// below show.
			collections.ExchangeCollection(beach.collection);

			Assert.Equal(new[] { 20000 }, exchanged);
			Assert.Equal(coins + 5, player.Coins);
			Assert.Equal(0, player.Inventory.Count(Shell));
			Assert.Equal(0, player.Inventory.Count(Pearl));
			collections.UpdateData(CollectionType.Tui);
			Assert.False(collections.collections[0].isReady);
		}

		[Fact]
		public void AchievementDoneIsReadyAndItsRewardIsPaidOnce()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			var achievements = Context.Game.Get<AchievementsViewModel>();
			var changed = 0;
			achievements.onAchievementsChanged = data => changed++;
			QuestData done = null;
			Context.Game.Tie<QuestData>(AchievementEvent.ACHIEVEMENT_DONE, quest => done = quest);
			// What QuestService's advance on player switch does; it ties that only for the process's first context.
			player.achievements.UpdateAvailableQuests();

			service.Deposit(Shell, 1);
			achievements.UpdateData();
			Assert.Null(done);
			// One shell leaves the first achievement in progress.
			Assert.Equal(ViewState.InProgress, achievements.achievements[0].state);

			service.Deposit(Shell, 1);
			achievements.UpdateData();
			var shells = achievements.achievements[0];
			Assert.Equal(20000, done.QuestEntity.ID);
			Assert.Equal(ViewState.Ready, shells.state);

			var coins = player.Coins;
			achievements.ClaimReward(shells);
			// The repeated claim pays nothing: the total rise of 4 coins is one reward, not two.
			achievements.ClaimReward(shells);
			achievements.UpdateData();

			Assert.Equal(coins + 4, player.Coins);
			Assert.Equal(2, changed);
			Assert.Equal(ViewState.Achieved, achievements.achievements[0].state);
		}
	}
}
