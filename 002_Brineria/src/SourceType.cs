/// <summary>
/// source of roof data
/// </summary>
public enum SourceType
{
    /// <summary>
    /// building
    /// </summary>
    Building,

    /// <summary>
    /// module
    /// </summary>
    Module
}
