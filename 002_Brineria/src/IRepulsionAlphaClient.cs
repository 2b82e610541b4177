/*
 * Flags telling whether an object can be repulsed and is in repulsion now.
 */
using UnityEngine;

public interface IRepulsionAlphaClient
{
    bool CanBeRepulsed { get; set; }
    bool InRepulsion { get; set; }
}
