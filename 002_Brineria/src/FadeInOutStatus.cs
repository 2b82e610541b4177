/*
 * Fade variants: in, out, both, and versions that follow a collision.
 */
using UnityEngine;

public enum FadeInOutStatus
{
    In,
    Out,
    InOut,
    In_OutAfterCollision,
    InAfterCollision,
    OutAfterCollision,
    InOutAfterCollision
}
