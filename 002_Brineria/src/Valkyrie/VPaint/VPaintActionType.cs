namespace Valkyrie.VPaint
{
    /** @brief Enumeration of types of filter actions. */
    public enum VPaintActionType
    {
        /** @brief Filter is for changing hue. */
        HueShift,
        /** @brief Filter is for changing saturation. */
        Saturation,
        /** @brief Filter is for changing brightness. */
        Brightness,
        /** @brief Filter is for changing layer opacity. */
        OpacityAdjustment,
        /** @brief Filter is for changing contrast. */
        Contrast,

        /** @brief Filter is for changing per-layer tint color. */
        TintColor
    }
}
