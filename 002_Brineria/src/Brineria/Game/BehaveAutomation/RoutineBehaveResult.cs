namespace Brineria.Game.BehaveAutomation
{
    /// <summary>
    /// Result of a routine the automation runs for its behaviour tree.
    /// </summary>
    public class RoutineBehaveResult
    {
    }
}
