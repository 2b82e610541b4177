/// <summary>
/// random move planar direction
/// </summary>
public enum RandomMoveCoordinates
{
    /// <summary>
    /// No random move
    /// </summary>
    None,
    /// <summary>
    /// move in X/Y plane
    /// </summary>
    XY,
    /// <summary>
    /// move in X/Z plane
    /// </summary>
    XZ,
    /// <summary>
    /// move in Y/Z plane
    /// </summary>
    YZ,
    /// <summary>
    /// random direction
    /// </summary>
    XYZ
}
