using System;
using Brineria.Game;
using Brineria.Game.Trades;
using BRARIMEX.Collections;
using Project.Game.Configuration;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class BuffsAndChallengesTests : IDisposable
	{
		const string LuckyAmuletDiscount =
			"<Discounts><Discount id=\"23000\" type=\"3\" bonus=\"100\" enabled=\"true\"><Schedule startDate=\"0\" endDate=\"4102444800\" /></Discount></Discounts>";

		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void LuckyAmuletDiscountAddsTheAmuletDropBuffToContractRewardsUntilItExpires()
		{
			TestGame.LoadCity(out var player, (ContentConfigID.Discounts, LuckyAmuletDiscount));
			// The loaded city scene holds the discounts manager; the city view initializes it once it registers.
			new GameObject("Discounts").AddComponent<DiscountsManager>();
			DiscountsManager.Mono.Initialize();
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();

			var discount = Assert.Single(player.Discounts.ActiveDiscounts);
			var buff = BuffsService.Mono.GetBuffByType(BuffType.DropLuckyAmulet);
			Assert.NotNull(buff);
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				new PlayerContract(player).GetOutcome(rewards);
				var amulet = Assert.Single(rewards);
				Assert.Equal(GameConstants.LUCKY_AMULET, amulet.item.entity);
			}

			player.Discounts.DeactivateDiscount(discount, true);
			Assert.Null(BuffsService.Mono.GetBuffByType(BuffType.DropLuckyAmulet));
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				new PlayerContract(player).GetOutcome(rewards);
				Assert.Empty(rewards);
			}
		}

		[Fact]
		public void ChallengeManagerKeepsOnlyTheThreeChallengeKindsAndDropsThoseWithoutAConfig()
		{
			var player = TestGame.Load();
			// An old save may still hold the retired Tala challenge.
			player.Challenges.RequireChallenge(ChallengeType.Tala);

			ChallengeManager.Mono.Initialize();
			Assert.Null(player.Challenges.TalaChallenge);
			Assert.NotNull(player.Challenges.MauiChallenge);
			Assert.NotNull(player.Challenges.Oceanfest);
			Assert.NotNull(player.Challenges.Kakamora);

			// The shipped challenges config holds none of them.
			ChallengeManager.Mono.InitializeChallenges();
			Assert.Empty(player.Challenges.ActiveChallenges);
		}
	}
}
