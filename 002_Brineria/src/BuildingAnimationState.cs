using UnityEngine;
/// <summary>
/// state of building animation
/// </summary>
public enum BuildingAnimationState
{
    /// <summary>
    /// Tap is 0, so it is the default animation state.
    /// </summary>
    Tap,
    Drop,
    Remove,
    StopRemove,
    StartContract,
    ContractReady,
    StopContract
}
