/// <summary>
/// This enumeration is used to track the current status of a recognized gesture
/// </summary>
public enum GestureRecognitionState
{
    Ready,
    Started,
    InProgress,
    Failed,
    Ended,
    /// <summary>
    /// Recognized has the same value as Ended, so the two compare equal. FailAndRetry comes right
    /// after them.
    /// </summary>
    Recognized = Ended,
    FailAndRetry
}
