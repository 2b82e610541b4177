/*
 * Contract for objects that expose a material key and mesh holder for batching.
 */
using UnityEngine;

public interface IBatchable
{
    [ViewField]
    Material Key { get; }
    [ViewField]
    GameObject MeshHolderGameObject { get; }

    void Unbatch();
    void Batch();
}
