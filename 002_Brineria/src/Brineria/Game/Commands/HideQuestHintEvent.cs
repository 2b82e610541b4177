namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to hide the quest hint.
    /// </summary>
    public struct HideQuestHintEvent
    {
    }
}
