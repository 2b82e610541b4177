/// <summary>
/// defines color flags of the grid cell highlight
/// </summary>
public enum GridHighlightType
{
    /// <summary>
    /// no highlighting
    /// </summary>
    None = 0,

    /// <summary>
    /// error, usually red
    /// </summary>
    Error = 1,

    /// <summary>
    /// building front cells
    /// </summary>
    FrontCells = 2,

    /// <summary>
    /// connected front cells
    /// </summary>
    ConnectedFrontCells = 3,

    /// <summary>
    /// too big slope of the area under the building
    /// </summary>
    TooBigSlope = 4,

    /// <summary>
    /// side edgs of building area intersects other wall of unmovable building (front out of purpose area or underwater)
    /// </summary>
    WarningSideEdge = 5,

    /// <summary>
    /// To highline allowed cells when editing industrial or eco venture in zone.
    /// </summary>
    AllowedCellsInZone = 6,

    /// <summary>
    /// a marked cell that can be set
    /// </summary>
    CanSet = 7,

    /// <summary>
    /// a marked cell that cannot be set
    /// </summary>
    CantSet = 8,
}
