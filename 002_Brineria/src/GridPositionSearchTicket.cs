using CityBuilder.Managers;

/// <summary>
/// Async search ticket that carries the spot found.
/// </summary>
public class GridPositionSearchTicket : AsyncTicket
{
    public BuildingSpot spot;
}
