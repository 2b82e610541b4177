/// <summary>
/// building editor mode
/// </summary>
public enum EditMode
{
    /// <summary>
    /// None is 0, the value of a field that was never set.
    /// </summary>
    None,
    Building,
    Editing,
}
