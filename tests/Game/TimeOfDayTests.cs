using System;
using Brineria.Game;
using Brineria.MVCS;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class TimeOfDayTests : IDisposable
	{
		public void Dispose()
		{
			TestGame.Unload();
		}

		[Fact]
		public void BuyingAShiftToNightPaysTheCoinsAndMovesTheCityAndTheSun()
		{
			var player = TestGame.Load();
			var city = player.City;
			Console.WriteLine("local " + city.LocalTime + " coins " + player.Coins + " tutorial " + player.Tutorial.IsPrimaryTutorial());
			var coins = player.Coins;

			TimeOfDayEvent.BUY_SHIFT.Emit(new TimeOfDayEvent { timeOfDay = TimeOfDay.Night }, Context.Game);
			EngineLoop.RunFrame();

			Assert.Equal(TimeOfDay.Night, city.LocalTimeOfDay);
			Assert.Equal(PlayerCity.NightTimeFrom, SunComponent.Instance.Now);
			Assert.Equal(coins - 10, player.Coins);
		}
	}
}
