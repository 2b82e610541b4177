using Brineria.Game;

/// <summary>
/// describes creature subtype
/// </summary>
public enum CreatureSubtype
{
    /// <summary>
    /// None is 0 and the default. Worker is 4 and Pet is pinned at 6, so 5 is unassigned.
    /// </summary>
    None,
    /// <summary>
    /// random wanderer
    /// </summary>
    Wanderer,

    /// <summary>
    /// profession
    /// </summary>
    Professional,

    /// <summary>
    /// special characters
    /// </summary>
    SpecialCitizen,

    /// <summary>
    /// worker
    /// </summary>
    Worker,

    /// <summary>
    /// pet creature
    /// </summary>
	Pet = 6
}
