using System.Linq;

/// <summary>
/// Different modes for when the gesture should reset
/// </summary>
public enum GestureResetMode
{
    ///<summary>
    /// Gesture resets when it is no longer possible/impossible to register as a gesture.
    ///</summary>
    Default,

    ///<summary>
    /// Gesture resets next frame after recognizing as a complete gesture.
    ///</summary>
    NextFrame,

    ///<summary>
    /// Gesture does not reset until all fingers are lifted from the screen.
    ///</summary>
    EndOfTouchSequence
}
