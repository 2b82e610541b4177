/*
 * Tests that a BUY_SHIFT event moves the city's local time of day and the sun, charging coins only
 * after the primary tutorial and refusing a shift to the time of day the city already has. Each
 * test loads a fresh game through TestGame.Load, and Dispose unloads it, first taking any car the
 * test added out of the spawner's vehicle list.
 */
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
		/// <summary>
		/// The car the first test hands to the spawner, kept in a field so Dispose can remove it
		/// even when an assertion fails first; it stays null in the second test, which adds no car.
		/// </summary>
		private GameObject car;

		public void Dispose()
		{
			if (car != null)
				Spawner.Mono.vehicles.Remove(car);
			TestGame.Unload();
		}

		/// <summary>
		/// What the day-time widget's buy button emits.
		/// </summary>
		private static void BuyShift(TimeOfDay timeOfDay)
		{
			TimeOfDayEvent.BUY_SHIFT.Emit(new TimeOfDayEvent { timeOfDay = timeOfDay }, Context.Game);
		}

		[Fact]
		public void BuyingAShiftToNightPaysTheCoinsMovesTheCityTheSunAndItsClockAndSwitchesTheLightsOn()
		{
			var player = TestGame.Load();
			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			// A car the city's spawner drives, with its night lights off by day.
			car = new GameObject("car");
			var lights = new GameObject("night-lights");
			lights.transform.SetParent(car.transform);
			lights.SetActive(false);
			Spawner.Mono.vehicles.Add(car);
			var clock = TimeSpan.Zero;
			// Keeps the time of the last every-minute sun event, starting at zero, so the test can
			// check the clock the event reports after the shift.
			Context.Game.Tie(SunTimeEvent.EVERY_MINUTE, (SunTimeEvent e) => clock = e.time);
			var coins = player.Coins;
			Assert.Equal(TimeOfDay.Day, player.City.LocalTimeOfDay);

			BuyShift(TimeOfDay.Night);

			Assert.Equal(TimeOfDay.Night, player.City.LocalTimeOfDay);
			Assert.Equal(PlayerCity.NightTimeFrom, SunComponent.Instance.Now);
			// The time-control window's clock follows the sun.
			Assert.Equal(TimeSpan.FromHours(23), clock);
			// Once the primary tutorial is complete, a shift to night costs 10 coins.
			Assert.Equal(coins - 10, player.Coins);
			Assert.True(LightingService.Mono.IsNight);
			Assert.True(lights.activeSelf);
		}

		[Fact]
		public void ShiftIsFreeInThePrimaryTutorialAndAShiftToTheTimeOfDayTheCityHasIsRefusedUnpaid()
		{
			var player = TestGame.Load();
			var coins = player.Coins;

			// The tutorial is not complete yet, so this shift moves the city to night at no cost.
			BuyShift(TimeOfDay.Night);
			Assert.Equal(TimeOfDay.Night, player.City.LocalTimeOfDay);
			Assert.Equal(coins, player.Coins);

			player.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
			// With sun and city both at local time 1, the city reads as night, the time of day it
			// already has. The second night shift is therefore refused, and time, sun and coins
			// stay as they were.
			SunComponent.Instance.Now = 1f;
			player.City.LocalTime = 1f;
			BuyShift(TimeOfDay.Night);
			Assert.Equal(1f, player.City.LocalTime);
			Assert.Equal(1f, SunComponent.Instance.Now);
			Assert.Equal(coins, player.Coins);
		}
	}
}
