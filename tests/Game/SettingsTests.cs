using System;
using System.IO;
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
	}
}
