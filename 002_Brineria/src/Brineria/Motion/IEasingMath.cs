/*
 * Supplies an ease-in curve over normalized time.
 */
namespace Brineria.Motion
{       
    public interface IEasingMath
    {
        float EaseIn(float normalizedTime);
    }
}
