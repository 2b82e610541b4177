namespace Valkyrie.VPaint
{
    /** @brief Interface of a comparable object identifier for VPaint. */
    public interface IVPaintIdentifier
    {
        /** @brief Retrieves the result of comparing this object to
         * \p obj.
         * 
         * \retval true  They're equal to each other
         * \retval false Not equal to each other                           */
        bool IsEqualTo(IVPaintIdentifier obj);
    }
}
