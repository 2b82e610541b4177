/// <summary>
/// Supported units for distance-related configuration and results
/// </summary>
public enum DistanceUnit
{
    /// <summary>
    /// Pixels is 0, so an unset unit means pixels.
    /// </summary>
    Pixels,
    Inches,
    Centimeters
}
