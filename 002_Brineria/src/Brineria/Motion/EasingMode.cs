/*
 * Ease in, ease out or both, numbered 0 to 2.
 */
namespace Brineria.Motion
{
    public enum EasingMode
    {
        EaseIn = 0,
        EaseOut = 1,
        EaseInOut = 2,
    }
}
