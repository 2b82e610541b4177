/*
 * Holds one animatable float that the levelup progress reads as its fill fraction.
 */
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.ReputationLevelup
{
    public class AnimationProperty : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Normalized;
    }
}
