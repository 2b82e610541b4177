/*
 * Image subclass that adds a serialized pixels-per-unit factor, defaulting to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class ImageQuick: Image
    {
        // Serialized

        [SerializeField]
        protected float pixelsPerUnitFactor = 1f;
    }
}
