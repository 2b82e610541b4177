/// <summary>
/// describes rotation of building
/// </summary>
public enum PlacableRotation
{
    /// <summary>
    /// None is 0, and the four directions follow as 1 to 4.
    /// </summary>
    None = 0,
    NorthEast,
    SouthEast,
    SouthWest,
    NorthWest
}
