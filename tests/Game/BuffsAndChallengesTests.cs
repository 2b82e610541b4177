/*
 * Drives the challenge manager, the discounts and the buffs through a loaded test game and checks
 * what the player is paid. Each test loads the game and sets up the managers it needs. It then
 * deposits items or calls manager methods and reads back coins, XP, statuses or reward lists. The
 * challenge manager is cached in a static, so it is cleared before and after every test, and the
 * game is unloaded after each one.
 */
using System;
using Brineria.Game;
using Brineria.Game.Trades;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Project.Core.Objects;
using Project.Game.Configuration;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	/// <summary>
	/// Tests in one xUnit collection run one after another and never in parallel, which these need
	/// because they share the engine and its static services.
	/// </summary>
	[Collection("Engine")]
	public class BuffsAndChallengesTests : IDisposable
	{
		/// <summary>
		/// A single discount whose schedule starts at zero; the test expects it to be active after
		/// load and to bring the lucky-amulet drop buff.
		/// </summary>
		const string LuckyAmuletDiscount =
			"<Discounts><Discount id=\"23000\" type=\"3\" bonus=\"100\" enabled=\"true\"><Schedule startDate=\"0\" endDate=\"4102444800\" /></Discount></Discounts>";

		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test and Dispose
		/// runs after it.
		/// </summary>
		public BuffsAndChallengesTests()
		{
			SceneChallenges.Forget();
		}

		public void Dispose()
		{
			TestGame.Unload();
			SceneChallenges.Forget();
		}

		[Fact]
		public void LuckyAmuletDiscountAddsTheAmuletDropBuffToContractRewardsUntilItExpires()
		{
			TestGame.LoadCity(out var player, (ContentConfigID.Discounts, LuckyAmuletDiscount));
			// The loaded city scene holds the discounts manager; the city view initializes it once it registers.
			new GameObject("Discounts").AddComponent<DiscountsManager>();
			// The manager is initialized by hand and two frames are run; the discount is checked
			// as active only after them.
			DiscountsManager.Mono.Initialize();
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();

			var discount = Assert.Single(player.Discounts.ActiveDiscounts);
			var buff = BuffsService.Mono.GetBuffByType(BuffType.DropLuckyAmulet);
			Assert.NotNull(buff);
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				// While the buff holds, a new contract's outcome is exactly one transfer: the
				// lucky amulet.
				new PlayerContract(player).GetOutcome(rewards);
				var amulet = Assert.Single(rewards);
				Assert.Equal(GameConstants.LUCKY_AMULET, amulet.item.entity);
			}

			// Deactivating the discount must also remove its buff, and with it the amulet in the
			// outcome.
			player.Discounts.DeactivateDiscount(discount, true);
			Assert.Null(BuffsService.Mono.GetBuffByType(BuffType.DropLuckyAmulet));
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				new PlayerContract(player).GetOutcome(rewards);
				Assert.Empty(rewards);
			}
		}

		[Fact]
		public void ChallengeManagerKeepsOnlyTheThreeChallengeKindsAndStartsEachOnTheShippedConfig()
		{
			var player = Load();
			// An old save may still hold the retired Tala challenge.
			player.Challenges.RequireChallenge(ChallengeType.Tala);

			ChallengeManager.Mono.Initialize();
			Assert.Null(player.Challenges.TalaChallenge);

			ChallengeManager.Mono.InitializeChallenges();
			Assert.Equal(3, player.Challenges.ActiveChallenges.size);
			Assert.Equal(ChallengeStatus.Active, player.Challenges.MauiChallenge.Status);
			Assert.Equal(ChallengeStatus.Active, player.Challenges.Kakamora.Status);
			Assert.Equal(ChallengeStatus.Active, player.Challenges.Oceanfest.Status);
		}

		static readonly GameEntity Wood = GameEntity.Item(10001);

		/// <summary>
		/// The scene's challenge manager is kept in a static once found; each test has its own.
		/// </summary>
		private class SceneChallenges : ChallengeManager
		{
			public static void Forget()
			{
				// Clearing both the binding and the cached instance keeps a later test from
				// reaching this test's manager.
				Services.Unbind<ChallengeManager>();
				mono = null;
			}
		}

		/// <summary>
		/// The default game past the primary tutorial.
		/// </summary>
		static Player Load()
		{
			var player = TestGame.Load();
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			return player;
		}

		static Player StartChallenges()
		{
			var player = Load();
			ChallengeManager.Mono.Initialize();
			ChallengeManager.Mono.InitializeChallenges();
			return player;
		}

		static int Collect(PlayerChallenge challenge)
		{
			// The result is 0 when a reward is paid and -1 when there is nothing to pay.
			return ChallengeManager.Mono.CollectChallengeReward(challenge);
		}

		[Fact]
		public void MauiChallengeAdvancesOnDepositedWoodPaysItsStepCoinsOnceAndCountsTheRound()
		{
			var player = StartChallenges();
			var maui = player.Challenges.MauiChallenge;
			var task = maui.ActiveTasks.array[0];
			var coins = player.Coins;

			GameService.ActivePlayerService.Deposit(Wood, 1);
			Assert.Equal(1, task.quest.GetTasks()[0].Step);
			// A reward asked for before the challenge is done pays nothing.
			Assert.Equal(-1, Collect(maui));
			Assert.Equal(coins, player.Coins);

			// One wood plus two more makes three, the count at which the challenge turns
			// ReadyToCollect; collecting then pays 10 coins and sets Progress to 1.
			GameService.ActivePlayerService.Deposit(Wood, 2);
			Assert.Equal(ChallengeStatus.ReadyToCollect, maui.Status);
			Assert.Equal(0, Collect(maui));
			Assert.Equal(coins + 10, player.Coins);
			Assert.Equal(1, ((MauiChallengeBehaviour)maui.Behaviour).Progress);

			// The next round has started; the collected one pays no more.
			Assert.Equal(ChallengeStatus.Active, maui.Status);
			Assert.Equal(-1, Collect(maui));
			Assert.Equal(coins + 10, player.Coins);
		}

		[Fact]
		public void ChallengesPetLeavesTheListWhenItIsDoneAndStaysWhenARepeatableOneExpires()
		{
			var player = StartChallenges();
			var maui = player.Challenges.MauiChallenge;
			var pets = PetsService.Mono.AvailablePets;
			// A pet tied to the Maui challenge is listed by hand so that its removal can be
			// watched.
			pets.Add(new AvailablePet { challange = maui, pet = GameData.Pets.Find(23000) });

			// Stopping the challenge with true leaves the pet listed; only the call that marks all
			// quests complete removes it.
			maui.StopChallenge(true);
			Assert.Equal(1, pets.size);

			maui.Behaviour.OnAllQuestsComplete();
			Assert.Equal(0, pets.size);
		}

		[Fact]
		public void KakamoraChallengePaysItsTaskXpToThePlayerAndReputationToTheKakamoraOnce()
		{
			var player = StartChallenges();
			var kakamora = player.Challenges.Kakamora;
			var prof = kakamora.Behaviour.GetAssignedProf(false);
			Assert.Equal(GameConstants.KAKAMORA_EVENT_PROF_ID, prof.Entity.ID);
			var xp = player.XP;

			// Three wood finish the task. Collecting pays 5 XP to the player and 3 offset XP to
			// the assigned proficiency, and a second collect pays neither.
			GameService.ActivePlayerService.Deposit(Wood, 3);
			Assert.Equal(ChallengeStatus.ReadyToCollect, kakamora.Status);
			Assert.Equal(0, Collect(kakamora));
			Assert.Equal(xp + 5, player.XP);
			Assert.Equal(3, prof.Proficiency.OffsetXP);

			Assert.Equal(-1, Collect(kakamora));
			Assert.Equal(3, prof.Proficiency.OffsetXP);

			// The event window's collect of a finished task pays it once too.
			GameService.ActivePlayerService.Deposit(Wood, 3);
			((KakamoraChallengeBehavior)kakamora.Behaviour).CollectQuestReward(kakamora.ActiveTasks.array[0]);
			// Three more wood, collected through CollectQuestReward, add another 3 for a total of
			// 6, and the manager's collect then finds nothing left.
			Assert.Equal(6, prof.Proficiency.OffsetXP);
			Assert.Equal(-1, Collect(kakamora));
			Assert.Equal(6, prof.Proficiency.OffsetXP);
		}

		[Fact]
		public void OceanFestChallengeCompletesOnItsStepTradeAndPaysTheStepCoinsOnceThenEnds()
		{
			var player = StartChallenges();
			var fest = player.Challenges.Oceanfest;
			var trade = ((OceanFestChallengeBehavior)fest.Behaviour).GetTrade();
			Assert.Equal(10001, trade.ID);
			var service = GameService.ActivePlayerService;
			// The festival is given as the trade's owner, so the exchange counts toward its
			// challenge.
			service.Deposit(Wood, 2);

			// What the festival window's trade button does.
			Assert.Equal(0, service.ExchangeTrade(new PlayerTrade { entity = trade, Player = player, owner = fest }, false));
			Assert.Equal(ChallengeStatus.ReadyToCollect, fest.Status);
			var coins = player.Coins;
			// Collecting pays 5 coins once.
			Assert.Equal(0, Collect(fest));
			Assert.Equal(coins + 5, player.Coins);

			// Its only step is done: the festival cannot start again.
			Assert.False(fest.Behaviour.CanStart());
			Assert.Equal(ChallengeStatus.Disabled, fest.Status);
			Assert.Equal(-1, Collect(fest));
			Assert.Equal(coins + 5, player.Coins);
		}
	}
}
