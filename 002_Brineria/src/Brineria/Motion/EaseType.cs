/*
 * Easing curve kinds; value 5 is skipped, so Bounce is 6.
 */
namespace Brineria.Motion
{
    public enum EaseType
    {
        None = 0,
        Linear = 1,
        Sine = 2,
        Curve = 3,
        Back = 4,
        Bounce = 6,
    }
}
