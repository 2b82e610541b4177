using System;

namespace Valkyrie.VPaint
{
    /** @brief Progress of a layer being loaded. */
    public struct VPaintLayerProgress
    {
        /** @brief Amount of the layer loaded and registered, from 0.0 - 1.0. */
        public float progress;

        /** @brief User-readable progress message. */
        public string message;

        /** @brief Layer being loaded. */
        public VPaintLayer result;
    };
}
