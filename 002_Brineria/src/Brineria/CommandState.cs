namespace Brineria
{
    /// <summary>
    /// Event ids a ReactiveCommand notifies its subscribers with.
    /// </summary>
    public static class CommandState
    {
        public const int OnExecutionSuccess = 2;
    }
}
