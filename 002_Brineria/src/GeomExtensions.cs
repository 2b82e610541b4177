/*
 * Tests whether one rectangle's corners fall partly inside and partly outside another.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GeomExtensions
{
    public static bool Intersects(this Rect rect, Rect other)
    {
        var hasAnyInside = false;
        var hasAnyOutside = false;
        var others = new List<Vector2>{
            other.min, other.max, other.min + new Vector2(other. width, 0),  other.min + new Vector2(0, other.height)
            };
        
            others.ForEach(corner =>
            {
                var has = rect.Contains(corner);
                hasAnyInside |= has;
                hasAnyOutside |=! has;
            });
        
        // True only when some corners are inside and some outside. Other lying wholly inside rect,
        // wholly outside it, or crossing it with no corner inside all give false.
        return hasAnyInside && hasAnyOutside;
    }
}
