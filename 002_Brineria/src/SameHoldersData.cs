/*
 * Pairs a holder name with the runtime building module it belongs to.
 */
using Brineria.Game;

public struct SameHoldersData
{
    public string name;

    public RuntimeBuildingModule module;

}
