using UnityEngine;

namespace ParadoxNotion
{
    ///<summary> CollisionType between collider callbacks options for both 3D and 2D collisions</summary>
    public enum CollisionTypes
    {
        CollisionEnter,
        CollisionExit,
        CollisionStay
    }
}
