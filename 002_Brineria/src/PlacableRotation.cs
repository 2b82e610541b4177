/*
 * Names the four facings a placed object can take, with None as zero. Helpers pick a random
 * facing, step to the next one, and test whether a facing is allowed in flip mode.
 */
using System;

public enum PlacableRotation
{
    None = 0,
    NorthEast = 1,
    SouthEast = 2,
    SouthWest = 3,
    NorthWest = 4,
}

public static class PlacableRotationHelper
{
    public static readonly PlacableRotation[] AllowedInFlipModeRotations = {
        PlacableRotation.NorthWest,
        PlacableRotation.SouthWest
    };

    public static PlacableRotation Random()
    {
        // Unity's integer Range excludes its upper bound, so this yields 1 to 4 and never None.
        int rand = UnityEngine.Random.Range(1, 5);
        return (PlacableRotation)rand;
    }

    /// <summary>
    /// Cycles NorthEast, SouthEast, SouthWest, NorthWest and back to NorthEast; None or any other
    /// value gives None.
    /// </summary>
    public static PlacableRotation GetNext(this PlacableRotation placableRotation)
    {
        switch (placableRotation)
        {
            case PlacableRotation.NorthEast:
                return PlacableRotation.SouthEast;

            case PlacableRotation.SouthEast:
                return PlacableRotation.SouthWest;

            case PlacableRotation.SouthWest:
                return PlacableRotation.NorthWest;

            case PlacableRotation.NorthWest:
                return PlacableRotation.NorthEast;

            default: return PlacableRotation.None;
        }
    }

    public static bool AllowInFlipMode(this PlacableRotation rotation)
    {
        return Array.IndexOf(AllowedInFlipModeRotations, rotation) >= 0;
    }
}
