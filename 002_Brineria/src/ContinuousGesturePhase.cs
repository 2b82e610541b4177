/// <summary>
/// Continuous gesture phase.
/// </summary>
public enum ContinuousGesturePhase
{
    /// <summary>
    /// none
    /// </summary>
    None,
    /// <summary>
    /// Gesture started.
    /// </summary>
    Started,

    /// <summary>
    /// Gesture updated.
    /// </summary>
    Updated,

    /// <summary>
    /// Gesture ended.
    /// </summary>
    Ended
}
