/// <summary>
/// Describes enitity type violator supports
/// </summary>
public enum EntityType
{
    /// <summary>
    /// vehicle
    /// </summary>
	Vehicle,

    /// <summary>
    /// human
    /// </summary>
	Pedestrian,

    /// <summary>
    /// pet
    /// </summary>
	Pet,

    /// <summary>
    /// kid
    /// </summary>
    Child,
}
