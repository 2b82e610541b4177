using System;
using System.IO;
using Brineria.Game.Config;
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

		[Fact]
		public void ShippedMiscConfigNamesTheDefaultSaveOfTheCurrentVersion()
		{
			Resources.Folder = Path.Combine(DataFolder(), "Resources");
			var config = MiscConfig.SafeLoad();
			var save = config.defaultSaves.Find(s => s.version == config.currentSaveVersion);
			Assert.NotNull(Resources.Load<TextAsset>(save.resourcePath));
		}
	}
}
