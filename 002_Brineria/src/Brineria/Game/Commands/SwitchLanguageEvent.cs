namespace Brineria.Game.Commands
{
	/// <summary>
	/// Asks for the game's language to change to this locale.
	/// </summary>
	public class SwitchLanguageEvent
	{
		public string languageId;
	}
}
