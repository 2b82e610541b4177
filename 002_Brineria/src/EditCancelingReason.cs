/// <summary>
/// describes reason of building editing cancelation
/// </summary>
public enum EditCancelingReason
{
    /// <summary>
    /// none
    /// </summary>
    None,
    /// <summary>
    /// editing was accepeted by the user
    /// </summary>
    Accept,
    /// <summary>
    /// user cancelled editing
    /// </summary>
    Cancel,
}
