using System;
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;
using Cytera.ELVOFENAnalytics;
using Cytera.ELVOFENAnalytics.Framework;
using Fabric;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Brineria.Tests.TestGame;

namespace Brineria.Tests.Game
{
	[Collection("Engine")]
	public class RoutesTests : IDisposable
	{
		public void Dispose()
		{
			ELVOFENAnalytics.SharedAnalytics.Request = null;
			TestGame.Unload();
			CachedWindows.Forget();
		}

		private class CachedWindows : WindowService
		{
			public static void Forget()
			{
				infoDialog = null;
			}
		}

		/// <summary>
		/// The audio scene's event manager, keeping what the game posts to it.
		/// </summary>
		private class AudioScene : EventManager
		{
			public readonly List<(string name, EventAction action)> posted = new List<(string, EventAction)>();

			public override bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
			{
				posted.Add((eventName, eventAction));
				return base.PostEvent(eventName, eventAction, parameter, parentGameObject);
			}
		}

		/// <summary>
		/// The analytics network request: what the SDK would send.
		/// </summary>
		private class Network : IDMONetworkRequest
		{
			public readonly List<Dictionary<string, object>> sent = new List<Dictionary<string, object>>();

			public MonoBehaviour GameObj { set { } }

			public void StartCoroutine(Dictionary<string, object> data)
			{
				sent.Add(data);
			}

			public void FlushQueue()
			{
			}
		}

		[Fact]
		public void ButtonClickReachesItsSoundThroughTheRoutes()
		{
			TestGame.Load();
			Context.app.GetObject<GameRoutesService>().FetchRouter();
			// The audio manager and the UI outlive the city scene's load.
			var audio = new GameObject("fabric").AddComponent<AudioScene>();
			UnityEngine.Object.DontDestroyOnLoad(audio.gameObject);
			var dialog = InfoDialog();
			var root = dialog.gameObject;
			EngineLoop.RunFrame();
			// A scene window waits hidden after its Start, so that opening it repaints its buttons.
			dialog.Visible = false;
			Context.Game.Get<HardwareInputContoller>().CloseApp();
			EngineLoop.RunFrame();

			TestGame.Tap(root.transform.Find("x-button").gameObject);

			Assert.Equal(new[] { ("ui/click", EventAction.PostEvent) }, audio.posted);
		}

		[Fact]
		public void StorageUpgradeRoutedToAnalyticsIsSentWhenTheSessionEnds()
		{
			var player = TestGame.Load();
			Context.app.GetObject<GameRoutesService>().FetchRouter();
			var network = new Network();
			ELVOFENAnalytics.SharedAnalytics.Request = network;
			var service = GameService.ActivePlayerService;
			service.Deposit(GameEntity.Item(10001), 1);

			Assert.Equal(0, service.ResizeStorage(player.Inventory.GetStorage(GameEntity.Item(10001)).type));
			Assert.Empty(network.sent);
			// Going to the background ends the session, which sends the queued events.
			Runtime.Main.NotifyPause(true);

			var sent = Assert.Single(network.sent, data => data.TryGetValue("context", out var context) && "storage".Equals(context));
			Assert.Equal("game_action", sent["event"]);
			Assert.Equal("upgrade", sent["action"]);
			Assert.Equal(player.OfflineID, sent["player_id"]);
			Assert.Equal(player.Level, sent["level"]);
			Runtime.Main.NotifyPause(false);
		}
	}
}
