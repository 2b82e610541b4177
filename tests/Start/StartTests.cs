/*
 * Runs the game's start path against the shipped resources, or against a scratch copy with one XML
 * config removed or replaced. It checks the player the start creates, the errors it logs, and the
 * debug window's automation buttons. RunStart points the application paths at a fresh persistent
 * folder and resets the engine loop and domain before each start, so one test can start twice.
 * Dispose stops automation, restores the resources folder and the four application paths captured
 * when the class was built, and deletes every scratch folder the test made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brineria.Components;
using Brineria.Game.Automation;
using Brineria.Game.UI.Windows;
using Brineria.MVCS;
using Brineria.Tests.Game;
using BRARIMEX.Collections;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Start
{
	[Collection("Engine")]
	public class StartTests : IDisposable
	{
		/// <summary>
		/// Captured when xUnit constructs the class, before any test changes them, so that Dispose
		/// can put them back for the tests that follow.
		/// </summary>
		readonly string resources = Resources.Folder;
		readonly string[] paths = { Application.dataPath, Application.streamingAssetsPath, Application.persistentDataPath, Application.temporaryCachePath };
		readonly List<string> scratch = new List<string>();

		static string ShippedResources()
		{
			return Path.Combine(SettingsTests.DataFolder(), "Resources");
		}

		/// <summary>
		/// Each call makes a new GUID-named folder and records it, so Dispose deletes every folder
		/// a test used.
		/// </summary>
		string Scratch()
		{
			string folder = Path.Combine(Path.GetTempPath(), "brineria-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			scratch.Add(folder);
			return folder;
		}

		// What start/Program.cs does: the folders, EntryPoint on a new object, frames; here until the player
		// is there. Gives the errors logged on the way.
		List<string> RunStart(string resourcesFolder)
		{
			string data = SettingsTests.DataFolder();
			string persistent = Scratch();
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(persistent, "cache"));
			Resources.Folder = resourcesFolder;
			// The reset and kill make the start build the app and player from nothing, even when
			// an earlier start in the same test left them.
			EngineLoop.Reset();
			Domain.Kill();

			var errors = new List<string>();
			// Only messages logged as errors are collected; warnings and plain logs are ignored.
			Application.LogCallback onLog = (text, stack, type) =>
			{
				if (type == LogType.Error) errors.Add(text);
			};
			Application.logMessageReceived += onLog;
			try
			{
				new GameObject("EntryPoint").AddComponent<EntryPoint>();
				// Stops once both the app domain and an active player exist, or after 120 frames.
				// A start that never gets there shows up as a null player at the caller.
				for (int frame = 0; frame < 120 && (Domain.App == null || GameService.ActivePlayer == null); frame++)
				{
					EngineLoop.RunFrame();
				}
			}
			finally
			{
				// Removed in finally, so a frame that throws leaves no handler adding to this
				// list.
				Application.logMessageReceived -= onLog;
			}
			return errors;
		}

		/// <summary>
		/// Copies every file of the shipped Resources tree, keeping relative paths, then deletes or
		/// overwrites one XML config. For example, ("cities", null) deletes Xml/cities.xml in the
		/// copy.
		/// </summary>
		string ResourcesWith(string xmlName, string text)
		{
			string copy = Scratch();
			string shipped = ShippedResources();
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(shipped, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			string xml = Path.Combine(copy, "Xml", xmlName + ".xml");
			if (text == null) File.Delete(xml);
			else File.WriteAllText(xml, text);
			return copy;
		}

		/// <summary>
		/// The debug window's Automation buttons, as its content makes them.
		/// </summary>
		class Content : DebugWindowContent
		{
			/// <summary>
			/// Derives from DebugWindowContent to call its static CreateAutomationButtons on a
			/// fresh array. Array.Find gives null when no button has the name.
			/// </summary>
			internal static DebugWindow.Button Button(string name)
			{
				var buttons = new DynamicArray<DebugWindow.Button>();
				CreateAutomationButtons(buttons);
				return Array.Find(buttons.ToArray(), b => b.Name == name);
			}
		}

		public void Dispose()
		{
			PlayerAutomation.MainAutomationSetActive(false);
			EngineLoop.Reset();
			Domain.Kill();
			Resources.Folder = resources;
			Application.SetPaths(paths[0], paths[1], paths[2], paths[3]);
			foreach (string folder in scratch)
			{
				// Recursive delete, since each scratch folder may hold a full copy of the
				// resources tree.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void StartCreatesThePlayerFromTheDefaultSaveInItsMappedCity()
		{
			var errors = RunStart(ShippedResources());

			Assert.Empty(errors);
			var player = GameService.ActivePlayer;
			Assert.NotNull(player);
			Assert.Equal(1, player.ID);
			Assert.Equal("local-player", player.OfflineID);
			Assert.Equal(1, player.Level);
			Assert.Equal("City-3", player.City.Entity.SceneName);
			// Territory 1 must exist in the map, and its area must hold 64 cells.
			Assert.Equal(64, Assert.Contains(1, player.City.Map.Territories).Area.Count);
			Assert.NotNull(player.City.Map.GetBuildingZone(AreaPurpose.City));
		}

		[Fact]
		public void AMissingOrBrokenContentConfigIsLoggedAndTheStartGoesOnToThePlayer()
		{
			// The shipped cities config is deleted from the copy, so no source can supply it; the
			// start logs this and still reaches a player.
			var errors = RunStart(ResourcesWith("cities", null));
			Assert.Contains("Error while loading configurations: Unable to load provided configurations from any source: Cities ", errors);
			Assert.NotNull(GameService.ActivePlayer);

			// An unclosed city element makes the XML reader throw, and the start logs that
			// exception instead of stopping.
			errors = RunStart(ResourcesWith("cities", "<Cities><city id=\"1\" name=\"City-3\">"));
			Assert.Contains(errors, e => e.StartsWith("Error while loading configurations: System.Xml.XmlException"));
			Assert.NotNull(GameService.ActivePlayer);
		}

		[Fact]
		public void DebugWindowsSimulateAndStartStopSwitchTheClickBotTheStartMade()
		{
			// The click bot is made once a process: an earlier one is set aside to see the start make it.
			typeof(PlayerAutomation).GetProperty(nameof(PlayerAutomation.MainAutomation)).SetValue(null, null);
			RunStart(ShippedResources());

			var simulate = Content.Button("Simulate");
			// Simulate toggles the bot: the first click turns it on and the second turns it off.
			Assert.True(simulate.Click());
			Assert.True(PlayerAutomation.MainAutomationIsActive());
			Assert.True(simulate.Click());
			Assert.False(PlayerAutomation.MainAutomationIsActive());

			// START 2x runs the bot at time scale 2; STOP turns it off and sets the scale back to
			// 1.
			Assert.True(Content.Button("START 2x").Click());
			Assert.True(PlayerAutomation.MainAutomationIsActive());
			Assert.Equal(2f, Time.timeScale);
			Assert.True(Content.Button("STOP").Click());
			Assert.False(PlayerAutomation.MainAutomationIsActive());
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
