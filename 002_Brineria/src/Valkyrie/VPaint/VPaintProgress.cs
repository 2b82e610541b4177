using System;

namespace Valkyrie.VPaint
{
    /** @brief Progress of an archive being loaded. */
    public struct VPaintProgress
    {
        /** @brief Amount of the archive file loaded and registered, 0.0 - 1.0. */
        public float progress;

        /** @brief User-readable progress message. */
        public string message;
    };
}
