/*
 * Exercises session flows on a loaded test game: the age gate and the notifications offer queued
 * after it, Swrve resources reaching the A/B test state, scene-view counting across a pause, and
 * return reminders scheduled on pause. Each test builds its UI roots by hand and runs engine
 * frames so their Start methods run. It then drives them through taps, emitted events or pause
 * notices. Dispose unloads the game and clears static window and offer caches, so each test starts
 * fresh.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Project.Game.UI.uGUI.Windows.NotificationsWindow;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.Events;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.AgeVerify;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.Configuration;
using SwrveUnity;
using SwrveUnity.ResourceManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which matters because they share one
	/// engine loop and the static game context.
	/// </summary>
	[Collection("Engine")]
	public class SessionJobsTests : IDisposable
	{
		public void Dispose()
		{
			TestGame.Unload();
			// The cached age gate and scene offers are static, so they are cleared as well as
			// unloading the game, keeping one test's objects out of the next.
			CachedWindows.Forget();
			ChestsAndOffersTests.SceneOffers.Forget();
		}

		private class CachedWindows : WindowService
		{
			/// <summary>
			/// Derives from WindowService only to reach its static ageVerifyUI field and set it to
			/// null.
			/// </summary>
			public static void Forget()
			{
				ageVerifyUI = null;
			}
		}

		/// <summary>
		/// The device's notification scheduler, keeping what the game registers on it.
		/// </summary>
		private class Device : ILocalNotificationService
		{
			public readonly List<LocalNotificationVO> scheduled = new List<LocalNotificationVO>();

			/// <summary>
			/// Returns how many were pending before clearing; for example, two registrations give 2
			/// and leave the list empty.
			/// </summary>
			public int CancellAllNotifications()
			{
				int count = scheduled.Count;
				scheduled.Clear();
				return count;
			}

			public int RegisterLocalNotification(LocalNotificationVO notification)
			{
				scheduled.Add(notification);
				return 1;
			}

			public int GetLocalNotifications(IList<ReceivedLocalNotificationVO> notifications)
			{
				return 0;
			}
		}

		/// <summary>
		/// The age gate as its prefab holds it: texts and a keypad of twelve keys, kept over the
		/// city scene's load and hidden after its Start.
		/// </summary>
		private static AgeVerifyUI ArrangeAgeGate()
		{
			var root = new GameObject("age-verify", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			foreach (var name in new[] { "title-text", "license-text", "value-text" })
				Child(root, name, typeof(Text));
			var keys = Child(root, "keys");
			// Twelve keys, key0 to key11, each a button with a key view and a value text, which
			// Press later finds by the view's Data.
			for (int i = 0; i < 12; i++)
				Child(Child(keys, "key" + i, typeof(Button), typeof(AgeVerifyKeyView)), "value", typeof(Text));
			var window = root.AddComponent<AgeVerifyUI>();
			EngineLoop.RunFrame();
			window.Visible = false;
			return window;
		}

		private static void Press(AgeVerifyUI window, string keys)
		{
			foreach (var key in keys)
			{
				// Each character is cast to AgeVerifyKey and matched against a key view's Data,
				// searching inactive children too; a character with no matching key leaves view
				// null and the tap throws.
				var view = Array.Find(window.GetComponentsInChildren<AgeVerifyKeyView>(true), v => v.Data == (AgeVerifyKey)key);
				TestGame.Tap(view.gameObject);
			}
			// One frame after all taps lets the window act on the entered keys before the caller
			// asserts.
			EngineLoop.RunFrame();
		}

		/// <summary>
		/// The notifications offer as its prefab holds it, hidden after its Start.
		/// </summary>
		private static NotificationsWindow ArrangeNotificationsOffer()
		{
			var root = new GameObject("notifications", typeof(RectTransform));
			UnityEngine.Object.DontDestroyOnLoad(root);
			Child(root, "title-label", typeof(Text));
			Child(root, "banner-icon");
			Child(Child(root, "promo-widget"), "label", typeof(Text));
			foreach (var name in new[] { "x-button", "yes-button", "later-button" })
				Child(Child(root, name), "label", typeof(Text));
			var window = root.AddComponent<NotificationsWindow>();
			EngineLoop.RunFrame();
			window.Visible = false;
			return window;
		}

		[Fact]
		public void AgeGateRefusesAnAgeUnderTheLimitAndPassesAnAllowedOne()
		{
			var player = TestGame.Load();
			var window = ArrangeAgeGate();
			var offer = ArrangeNotificationsOffer();
			int verified = 0;
			// Counts VERIFY_SUCCESS emissions so each attempt's outcome can be checked.
			Context.Game.Tie(DateOfBirthEvent.VERIFY_SUCCESS, () => verified++);

			DateOfBirthEvent.INITIALIZE.Emit();
			EngineLoop.RunFrame();
			Assert.True(window.Visible);

			// An entry of 12 is refused: the gate stays up, no success fires and no birthday is
			// stored.
			Press(window, "12O");
			Assert.True(window.Visible);
			Assert.Equal(0, verified);
			Assert.Null(player.Profile.birthDay);

			// The same closing O, now after two X presses and 30, passes: one success fires and
			// the profile reports 30 years.
			Press(window, "XX30O");
			Assert.Equal(1, verified);
			Assert.Equal(30, player.Profile.Years);
			// The gate closes through its hiding animation; the notifications offer follows it.
			EngineLoop.RunFrames(30);
			Assert.False(window.Visible);
			Assert.True(offer.Visible);
			// Closed, it lets the next queued window come.
			offer.Close(false);
		}

		/// <summary>
		/// The Swrve SDK hands the user's resources to the game through its updated callback.
		/// </summary>
		[Fact]
		public void SwrveResourcesReachTheABTests()
		{
			var player = TestGame.Load();
			var sdk = GameObject.Find("[swrve]").GetComponent<SwrveComponent>().SDK;
			// Clears offers cached by an earlier test, so the OffersManager made next, started by
			// the following frame, is the one in play.
			ChestsAndOffersTests.SceneOffers.Forget();
			new GameObject("Offers").AddComponent<OffersManager>();
			EngineLoop.RunFrame();
			int applied = 0;
			Context.Game.Tie(ABTestingEvent.APPLY, pack => applied++);

			// The resource's uid, offers-test, is the name the assertion later looks for among the
			// active tests.
			sdk.ResourceManager.UserResources["offers"] = new SwrveResource(new Dictionary<string, string>
			{
				{ "uid", "offers-test" }, { "item_class", "test.offer.config" }, { "variation", "b" }, { "test", "1" }, { "message", "" },
			});
			sdk.ResourcesUpdatedCallback();

			Assert.Equal(1, applied);
			Assert.Contains(player.ABStats.Active, test => test.name == "offers-test" && !test.inControlGroup);
		}

		[Fact]
		public void TheLoadedCityCountsOneSceneViewAndResumingTheGameAddsNone()
		{
			var player = ContractTests.LoadCity();
			Assert.Equal(1, player.stats.SceneViews);

			Runtime.Main.NotifyPause(true);
			Runtime.Main.NotifyPause(false);

			Assert.Equal(1, player.stats.SceneViews);
		}

		[Fact]
		public void PausingSchedulesTheReturnRemindersForAnAdultOnly()
		{
			var player = TestGame.Load();
			// The start loads the language after the content configs.
			Main.LoadLanguage(ConfigSourceType.Local);
			var device = new Device();
			var controller = Context.app.GetObject<LocalNotificationsController>();
			// The controller's private service field is swapped for Device through reflection; if
			// the field is renamed, GetField returns null and SetValue throws.
			typeof(LocalNotificationsController).GetField("service", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, device);

			// No birthday is set yet, so pausing schedules nothing.
			Runtime.Main.NotifyPause(true);
			Assert.Empty(device.scheduled);
			Runtime.Main.NotifyPause(false);

			// Stores the birthday as the current year minus 30, which makes the profile an adult.
			player.Profile.birthDay = (DateTime.Now.Year - 30).ToString();
			Runtime.Main.NotifyPause(true);

			// The action strings are read from each notification's extra data so the two return
			// reminders can be found by key.
			var actions = device.scheduled.ConvertAll(n => (string)n.extra["action"]);
			Assert.Contains("PUSH_MESSAGE_RETURN_24_HOURS", actions);
			Assert.Contains("PUSH_MESSAGE_RETURN_7_DAYS", actions);
			// Each reminder shows its shipped text, not its key.
			var day = device.scheduled.Find(n => (string)n.extra["action"] == "PUSH_MESSAGE_RETURN_24_HOURS");
			Assert.Equal("Your villagers have been busy for a day. See what they made!", day.message);
			Assert.All(device.scheduled, n => Assert.Equal("Brineria", n.title));
			Assert.All(device.scheduled, n => Assert.DoesNotContain("PUSH_", n.message));
			// Night-time reminders are moved to the next morning (to 9 o'clock, within a rounding).
			Assert.All(device.scheduled, n => Assert.InRange(n.fireData.TimeOfDay.TotalHours, 8.99, 22));
		}
	}
}
