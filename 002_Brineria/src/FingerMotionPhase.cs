/// <summary>
/// Drag gesture phase.
/// </summary>
public enum FingerMotionPhase
{
    /// <summary>
    /// None is 0, the phase of a value that was never assigned.
    /// </summary>
    None,

    /// <summary>
    /// Drag gesture started.
    /// </summary>
    Started,

    /// <summary>
    /// Drag gesture updated.
    /// </summary>
    Updated,

    /// <summary>
    /// Drag gesture ended.
    /// </summary>
    Ended
}
