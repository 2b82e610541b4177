/*
 * A read-only view of one reputation entry, with its rewards as a dynamic array alongside its
 * numeric and text fields.
 */
using UnityEngine;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
    public interface IReputationData
    {
        DynamicArray<GameEntityTransfer> Rewards { get; }
        int LevelView { get; }
        string Description { get; }
        int ProfId { get; }
        int Exp {get;}
    }
}
