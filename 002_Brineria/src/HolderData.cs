/*
 * Pairs a module point entity with the transform it is placed at.
 */
using Brineria.Game;
using UnityEngine;

public struct HolderData
{
    public ModulePointEntity point;

    public Transform transform;

}
