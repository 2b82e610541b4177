/// <summary>
/// Describes level up state
/// </summary>
public enum LevelUpState
{
    /// <summary>
    /// None is 0, so an unset state defaults to no level up.
    /// </summary>
    None = 0,
    Playing = 1,
    WaitingForClick = 2
}
