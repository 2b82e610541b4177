/*
 * Scales a float by a whole-number percentage. For example, 80 increased by 25 gives 100, and 80
 * decreased by 25 gives 60.
 */
using UnityEngine;

public static class PercentageExtensions
{
    public static float IncreasedByPercentage(this float pValue, int pPercentage)
    {
        return (pValue * (1 + (pPercentage / 100.0f)));
    }

    public static float DecreasedByPercentage(this float pValue, int pPercentage)
    {
        return (pValue * (1 - (pPercentage / 100.0f)));
    }
}
