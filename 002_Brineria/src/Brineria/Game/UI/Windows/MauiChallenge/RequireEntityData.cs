namespace Brineria.Game.UI.Windows.MauiChallenge
{
    /// <summary>
    /// What a task asks for and how much of it the player has now.
    /// </summary>
    public struct RequireEntityData
    {
        public GameEntityCount require;
        public int now;
    }
}
