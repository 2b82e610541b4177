using System;
using System.IO;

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
	}
}
