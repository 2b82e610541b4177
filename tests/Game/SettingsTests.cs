using System;
using System.IO;
using System.Threading;
using Brineria.MVCS;
using UnityEngine;
using Xunit;

namespace Brineria.Tests.Game
{
	public class SettingsTests
	{
		internal static string DataFolder()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "002_Brineria")))
				dir = dir.Parent;
			return Path.Combine(dir.FullName, "002_Brineria");
		}

		/// <summary>
		/// A first run has no stored settings: music and sound are on once the game has run a frame.
		/// </summary>
		[Fact]
		public void MusicAndSoundStartOnForANewPlayer()
		{
			TestGame.Load();
			var settings = Domain.App.GetObject<Brineria.Game.SettingsService>();
			EngineLoop.RunFrame();

			Assert.True(settings.MusicEnabled);
			Assert.True(settings.SoundEnabled);
		}

		/// <summary>
		/// A setting changed twice in a row from a background thread is stored with its last value,
		/// while the main thread goes on ticking.
		/// </summary>
		[Fact]
		public void SettingSetFromABackgroundThreadKeepsItsLastValue()
		{
			var data = DataFolder();
			var persistent = Path.Combine(Path.GetTempPath(), "brineria-jobs", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistent);
			Application.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(persistent, "cache"));
			const string key = "background_setting";
			var pref = new PlayerPref<int>(key) { autosave = false };
			BRARIMEX.Process.Main.Tick();
			int stored = 0, lost = 0;
			var done = false;
			var writer = new Thread(() =>
			{
				var delays = new System.Random(1);
				for (int i = 1; i <= 10000 && lost == 0; i++)
				{
					pref.SetValue(2 * i);
					Thread.SpinWait(delays.Next(0, 200));
					pref.SetValue(2 * i + 1);
					var wait = System.Diagnostics.Stopwatch.StartNew();
					while (Volatile.Read(ref stored) != 2 * i + 1)
						if (wait.ElapsedMilliseconds > 500) { lost = 2 * i + 1; break; }
				}
				Volatile.Write(ref done, true);
			});
			writer.Start();
			while (!Volatile.Read(ref done))
			{
				BRARIMEX.Process.Main.Tick();
				Volatile.Write(ref stored, PlayerPrefs.GetInt(key));
			}

			Assert.Equal(0, lost);
		}
	}
}
