/*
 * Extension methods that assign int.MaxValue to max on an invalid range whose min is positive and
 * whose max is zero or below.
 */
using BRARIMEX;

namespace Brineria.Game
{
    public static class RangeInt32Extensions
    {
        public static void FixMaxValue(this RangeInt32 value)
        {
            if (!value.IsValid && value.min > 0 && value.max <= 0)
                value.max = int.MaxValue;
        }

        public static void FixMaxValue(this RangeFloat value)
        {
            if (!value.IsValid && value.min > 0 && value.max <= 0)
                value.max = int.MaxValue;
        }
    }
}
