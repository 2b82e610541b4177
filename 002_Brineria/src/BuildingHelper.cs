/*
 * Converts between the four diagonal placement facings and world Euler rotations. WorldRotation
 * maps a PlacableRotation to a fixed yaw, and FromWorld snaps any rotation to the nearest of those
 * yaws. FromWorld fills a pooled array with the four stored vectors, points the shared
 * Vector3ProximityComparer at the normalized input and sorts, so the comparer's target has to be
 * set before each sort.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using UnityEngine;

public static class BuildingHelper
{
    private static readonly Vector3? northEast = new Vector3(0, 90, 0);
    private static readonly Vector3? southEast = new Vector3(0, 180, 0);
    private static readonly Vector3? southWest = new Vector3(0, 270, 0);
    /// <summary>
    /// 360 is used rather than 0; FromWorld wraps yaws below 45 up by 360, so a yaw of 0 maps to
    /// NorthWest and not NorthEast.
    /// </summary>
    private static readonly Vector3? northWest = new Vector3(0, 360, 0);

    /// <summary>
    /// None, and any value outside the four facings, throws ArgumentOutOfRangeException.
    /// </summary>
    public static Vector3 WorldRotation(PlacableRotation placableRotation) {
        switch (placableRotation) {
            case PlacableRotation.None:
                throw new ArgumentOutOfRangeException("placableRotation");
            case PlacableRotation.NorthEast:
                return (Vector3)northEast;
            case PlacableRotation.SouthEast:
                return (Vector3)southEast;
            case PlacableRotation.SouthWest:
                return (Vector3)southWest;
            case PlacableRotation.NorthWest:
                return (Vector3)northWest;
            default:
                throw new ArgumentOutOfRangeException("placableRotation");
        }
    }

    public static PlacableRotation FromWorld(this Vector3 rotation) {
        var positions = DynamicArray<Vector3?>.Lazy.Get();
            
        positions.Add(northEast);
        positions.Add(southEast);
        positions.Add(southWest);
        positions.Add(northWest);


        var comparer = Vector3ProximityComparer.Default;
        // Repeat wraps yaw into [0, 360), and lifting values under 45 gives [45, 405), so every
        // yaw lies within 45 degrees of one stored yaw. Example: -10 becomes 350 and maps to
        // NorthWest (360); 20 becomes 380, also NorthWest.
        rotation.y = Mathf.Repeat(rotation.y, 360f);
        if (rotation.y < 45f)
            rotation.y += 360f;
        comparer.comparingTo = rotation;

        // Distance covers all three components, but every candidate has x and z of zero, so the
        // input's x and z add the same amount to each squared distance and only yaw decides the
        // order.
        positions.Sort(comparer);

        var result = positions[0];

        // result is a copy of the nullable struct, so the array can go back to the pool before the
        // comparisons below.
        DynamicArray<Vector3?>.Lazy.Return(ref positions);

        if (result == northEast)
            return PlacableRotation.NorthEast;

        if (result == southEast)
            return PlacableRotation.SouthEast;

        if (result == southWest)
            return PlacableRotation.SouthWest;

        if (result == northWest)
            return PlacableRotation.NorthWest;
        else
            return PlacableRotation.None;
    }
}

/// <summary>
/// Orders nullable vectors by Euclidean distance to comparingTo, nearest first; a null argument
/// throws when Value is read.
/// </summary>
public class Vector3ProximityComparer : IComparer<Vector3?>
{
    protected static Vector3ProximityComparer mono;

    public Vector3 comparingTo;

    /// <summary>
    /// One lazily created shared instance, so comparingTo is mutable state seen by every caller of
    /// Default.
    /// </summary>
    public static Vector3ProximityComparer Default => mono ?? (mono = new Vector3ProximityComparer());

    public int Compare(Vector3? x, Vector3? y) {
        float xmagnitude = (x.Value - comparingTo).magnitude;
        float ymagnitude = (y.Value - comparingTo).magnitude;
        if (ymagnitude < xmagnitude)
            return 1;
        else if (ymagnitude > xmagnitude)
            return -1;
        else
            return 0;
    }
}
