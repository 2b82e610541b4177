/*
 * Tests player and professional level-ups that come from XP deposits through the active player
 * service. Each test loads the game with TestGame.Load, some with XML config overrides. Dispose
 * unloads the game, clears the dynamic config that such overrides fill, and drains the window
 * queue. The deposit's return value is the number of levels gained; from level 1, 10 XP reaches
 * level 2.
 */
using System;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.Configuration;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class LevelUpTests : IDisposable
	{
		/// <summary>
		/// The entity whose professional is created and credited with XP in the professional tests.
		/// </summary>
		static readonly GameEntity Fisher = GameEntity.Item(20000);

		public void Dispose()
		{
			TestGame.Unload();
			// Clears overrides such as the level cap, so they do not carry into the next test.
			GameData.DynamicConfig.Clear();
			// The level-up windows queued here have no scene window to close them.
			var queue = WindowSystem.Mono.Queue;
			while (queue.Count > 0)
				queue.Dequeue();
		}

		[Fact]
		public void XpReachingTheNextLevelRaisesLevelUpAndPaysTheLevelReward()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;
			int levelUps = 0;
			Context.Game.Tie<Player>(Player.LEVEL_UP, p => levelUps++);
			// First level-up, from 1 to 2, done before the coin count is taken so only the second
			// reward is measured.
			service.Deposit(GameEntity.XP, 10);
			var coins = player.Coins;

			// The second 10 XP gives one more level, 2 to 3; together with the first deposit that
			// makes two LEVEL_UP events.
			Assert.Equal(1, service.Deposit(GameEntity.XP, 10));

			Assert.Equal(2, levelUps);
			Assert.Equal(3, player.Level);
			Assert.Equal(coins + 5, player.Coins);
		}

		[Fact]
		public void PrimaryTutorialOfANewPlayerEndsOnlyAtTheLevelThatEndsIt()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;

			// Refreshes quests so the new player is in the primary tutorial before the XP lands.
			QuestService.UpdatePlayerQuests();
			Assert.True(player.Tutorial.IsPrimaryTutorial());

			service.Deposit(GameEntity.XP, 10);

			Assert.Equal(2, player.Level);
			Assert.False(player.Tutorial.IsPrimaryTutorial());
		}

		[Fact]
		public void XpBelowTheThresholdIsKeptAndTheSurplusCarriesOver()
		{
			var player = TestGame.Load();
			var service = GameService.ActivePlayerService;

			Assert.Equal(0, service.Deposit(GameEntity.XP, 4));
			Assert.Equal(1, player.Level);
			Assert.Equal(4, player.XP);

			// 4 + 8 = 12 XP: 10 of it buys level 2 and the other 2 carry over.
			Assert.Equal(1, service.Deposit(GameEntity.XP, 8));
			Assert.Equal(2, player.Level);
			Assert.Equal(2, player.XP);
		}

		[Fact]
		public void XpAtTheLevelCapIsDiscarded()
		{
			// A level cap of 1 makes level 1 the highest, so any XP has no level to go to.
			var player = TestGame.Load((ContentConfigID.DynamicConfig2, "<Settings><Setting key=\"levelCup\" value=\"1\" /></Settings>"));
			int levelUps = 0;
			Context.Game.Tie<Player>(Player.LEVEL_UP, p => levelUps++);

			Assert.Equal(0, GameService.ActivePlayerService.Deposit(GameEntity.XP, 50));

			Assert.Equal(0, levelUps);
			Assert.Equal(1, player.Level);
			Assert.Equal(0, player.XP);
		}

		[Fact]
		public void LevelUpCornDropShowsTheCornIcon()
		{
			TestGame.Load();
			var corn = new NameGameObject { name = "corn", gameObject = new GameObject("corn") };
			ConfigService.UIConfig.prefabs.Add(corn);

			var drop = new GameObject("level-up").AddComponent<LevelUpManager>()
				.Drop(new DropContent { Type = DropType.Material, ItemID = GameEntity.CORN_ID, Count = 1 });
			// The corn prefab is only needed while Drop looks up the icon, so it is removed
			// straight after.
			ConfigService.UIConfig.prefabs.Remove(corn);

			Assert.Equal("[corn]", drop.valueIcon.name);
		}

		[Fact]
		public void ProfWithEnoughXpIsOfferedItsLevelUpAndTheClaimPaysItsReward()
		{
			var player = TestGame.Load();
			var prof = player.Staff.CreateProf(Fisher.ID);
			var service = GameService.ActivePlayerService;
			// The Actor transfer credits 12 XP to Fisher's professional rather than to the player.
			service.Deposit(GameEntityTransfer.Actor(GameEntity.XP, 12, Fisher), GameTransferGenesis.Generic);
			PlayerProf offered = null;
			Context.Game.Tie<PlayerProf>(ProfEvent.TRY_LEVEL_UP, p => offered = p);

			// The interact event leads to TRY_LEVEL_UP being raised with that same professional.
			ProfEvent.INTERACT.Emit(prof.ProfId);
			Assert.Same(prof, offered);

			var claim = new ReputationLevelupViewModel();
			claim.Initialize(prof);
			var coins = player.Coins;
			claim.LevelupProf();

			Assert.Equal(2, prof.Proficiency.Level);
			// 12 − 10 = 2 XP remains after the level-up.
			Assert.Equal(2, prof.Proficiency.OffsetXP);
			Assert.Equal(coins + 3, player.Coins);
		}

		[Fact]
		public void ProfLevelUpWithoutEnoughXpIsRefusedAndPaysNothing()
		{
			var player = TestGame.Load();
			var prof = player.Staff.CreateProf(Fisher.ID);
			var service = GameService.ActivePlayerService;
			service.Deposit(GameEntityTransfer.Actor(GameEntity.XP, 9, Fisher), GameTransferGenesis.Generic);
			var coins = player.Coins;

			// 9 XP is one short of the 10 needed, so the level-up returns -1 and changes nothing.
			Assert.Equal(-1, service.LevelupProf(prof));

			Assert.Equal(1, prof.Proficiency.Level);
			Assert.Equal(9, prof.Proficiency.OffsetXP);
			Assert.Equal(coins, player.Coins);
		}
	}
}
