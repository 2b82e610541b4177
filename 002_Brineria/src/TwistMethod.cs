/// <summary>
/// Define different methods for calculating the twist
/// </summary>
public enum TwistMethod
{
    /// <summary>
    /// The standard twist method is working well when the contact points rotate around the 
    /// center of the gesture. However, when the motion moves away, the twist result will go crazy. 
    /// </summary>
    Standard,

    /// <summary>
    /// With the pivot twist method, we can find it does not depend on the gesture center. It is more accurate.
    /// </summary>
    Pivot
}
