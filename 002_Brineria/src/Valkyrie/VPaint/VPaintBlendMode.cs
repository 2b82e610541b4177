namespace Valkyrie.VPaint
{
    /** @brief Enumeration of blending modes. */
    public enum VPaintBlendMode
    {
        /** @brief Opaque blending mode (no transparency). */
        Opaque,
        /** @brief Additive blending mode. */
        Additive,
        /** @brief Multiply blending mode. */
        Multiply,
        /** @brief Overlay blending mode. */
        Overlay
    }
}
