using UnityEngine;

namespace ParadoxNotion
{
    ///<summary> TriggerType between collider callbacks options for both 3D and 2D collisions</summary>
    public enum TriggerTypes
    {
        TriggerEnter,
        TriggerExit,
        TriggerStay
    }
}
