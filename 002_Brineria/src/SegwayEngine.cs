/*
 * Picks vehicle spawn points from the spawner's pedestrian spawn points, ignoring the match
 * predicate, or null when no Spawner exists.
 */
using System;
using Brineria.Game.AI;
using Brineria.Game.Waypoints;

public class SegwayEngine : VehicleEngine {
    protected override Waypoint GetRandomSpawnWaypoint(Predicate<Waypoint> match = null) {
        var spawner = Spawner.Mono;
        return spawner == null ? null : spawner.GetRandomPedestrianSpawnPoint(null);
    }
}
