namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to show the expand window of a locked territory, tied to the building that asked when there is one.
    /// </summary>
    public struct ShowExpandTerritoryEvent
    {
        public TerritoryEntity territory;
        public PlayerBuilding construction;
    }
}
