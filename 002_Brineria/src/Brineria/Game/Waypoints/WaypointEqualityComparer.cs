using System.Collections.Generic;

namespace Brineria.Game.Waypoints
{
    /// <summary>
    /// Treats two points as equal when they share a name and lie within about 0.316 units of each
    /// other (squared distance under 0.1).
    /// </summary>
    public class WaypointEqualityComparer : IEqualityComparer<Waypoint>
    {

        public WaypointEqualityComparer()
        {
        }

        public bool Equals(Waypoint a, Waypoint b)
        {
            // Distance is compared in squared form, so 0.1 here means a radius near 0.316, not
            // 0.1.
            return ((a.position - b.position).sqrMagnitude < 0.1f) &&
                (a.Name == b.Name);
        }

        public int GetHashCode(Waypoint obj)
        {
            // Hashes the name only, so two points that count as equal by distance but
            // differ by a fraction still get the same hash and match in a hash set.
            return obj.Name.GetHashCode();
        }

    }
}
