/*
 * Plain mutable data holder that pairs a Vector3 position with a PlacableRotation value and has no
 * behaviour of its own.
 */
using UnityEngine;

namespace CityBuilder.Managers
{
    public class BuildingSpot
    {
        public Vector3 position;
        public PlacableRotation rotation;
    }
}
