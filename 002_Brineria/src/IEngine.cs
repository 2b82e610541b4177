using Brineria.Game.Waypoints;
using System;

/// <summary>
/// Generalizes traversing unit (car or creature)
/// </summary>
public interface IEngine
{
    /// <summary>
    /// Enable movement.
    /// </summary>
    void Go();

    /// <summary>
    /// Disable movement.
    /// </summary>
    void Stop();

    /// <summary>
    /// Enable breaking (decelerate to stop).
    /// </summary>
    void Brake();

    /// <summary>
    /// Teleport this instance to a random place.
    /// </summary>
    /// <param name="match">A matching predicate.</param>
    void TeleportToRandomPlace(Predicate<Waypoint> match = null);
}
