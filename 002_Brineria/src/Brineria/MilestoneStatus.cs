namespace Brineria
{
    /// <summary>
    /// indicates which stage the player is on
    /// </summary>
    public enum MilestoneStatus : byte { IM, SM, GB, AA, BB, SL, RC, GL }
}
