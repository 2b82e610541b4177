namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to switch the game to the locale named by languageId.
    /// </summary>
    public struct SwitchLanguageEvent
    {
        public string languageId;
    }
}
