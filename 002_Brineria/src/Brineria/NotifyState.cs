namespace Brineria
{
    /// <summary>
    /// Event id a ReactiveCommand notifies once its work has changed the state.
    /// </summary>
    public static class NotifyState
    {
        public const int Changed = 2;
    }
}
