/// <summary>
/// Describes creature types
/// </summary>
public enum CreatureType
{
    /// <summary>
    /// None is 0, the default. Human, Child and Car follow as 1 to 3.
    /// </summary>
    None,
    /// <summary>
    /// grown up person
    /// </summary>
    Human,

    /// <summary>
    /// little kids are not catted as regular humans
    /// </summary>
    Child,

    /// <summary>
    /// a car
    /// </summary>
    Car,
}
