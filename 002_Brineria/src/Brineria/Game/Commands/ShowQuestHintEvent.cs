namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to show the hint of the current quest task at its step out of maxStep.
    /// </summary>
    public struct ShowQuestHintEvent
    {
        public IHaveHint data;
        public int step;
        public int maxStep;
    }
}
