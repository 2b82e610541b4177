/// <summary>
/// Finger hover phase.
/// </summary>
public enum FingerHoverPhase
{
    /// <summary>
    /// None is 0, the phase of a value that was never assigned.
    /// </summary>
    None,
    /// <summary>
    /// Drag gesture entered.
    /// </summary>
    Enter,

    /// <summary>
    /// Drag gesture exited.
    /// </summary>
    Exit
}
