/*
 * Byte window kinds; Unknown is 0.
 */
namespace Brineria.UI
{
    public enum WindowType : byte
    {
        Unknown = 0,
        Main,
        Modal,
        Context
    }
}
