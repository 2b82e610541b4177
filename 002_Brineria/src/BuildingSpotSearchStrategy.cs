/// <summary>
/// strategy defining buiding spot search
/// </summary>
public enum BuildingSpotSearchStrategy
{
    /// <summary>
    /// none
    /// </summary>
    None,
    /// <summary>
    /// one of the predefined positions
    /// </summary>
    PredefinedSpot,
    /// <summary>
    /// one of the predefined search origin
    /// </summary>
    PredifinedSearchStartPoint,
    /// <summary>
    /// exact position was passed
    /// </summary>
    ProvidedExactSpot,
    /// <summary>
    /// recommended spot was provided
    /// </summary>
    ProvidedRecommendedSpot,
    /// <summary>
    /// searching near same building
    /// </summary>
    SearchNearSameBuildings,
    /// <summary>
    /// searching in brute force
    /// </summary>
    Search,
}
