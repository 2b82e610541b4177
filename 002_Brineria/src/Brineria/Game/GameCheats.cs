/*
 * Debug helpers. One deletes every file in the player save folder and its subfolders; the other
 * marks the active player's primary tutorial complete.
 */
using System.IO;

namespace Brineria.Game
{
	public static class GameCheats
	{
		public static void ClearSaveFolder()
		{
			var dirName = Path.GetDirectoryName(GameSaveLegacy.PlayerSavePath);
			// Nothing happens when the save path has no folder part or that folder is missing.
			if (string.IsNullOrEmpty(dirName) || !Directory.Exists(dirName))
				return;

			foreach (var file in Directory.GetFiles(dirName, "*", SearchOption.AllDirectories))
				File.Delete(file);
		}

		public static void CompleteTutorial()
		{
			GameService.ActivePlayer.Tutorial.SetTutorialComplete(PlayerTutorialID.Primary);
		}
	}
}
