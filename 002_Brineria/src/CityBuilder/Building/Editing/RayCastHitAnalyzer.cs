/*
 * Casts a ray from a screen position through the main camera and sorts every hit by distance.
 * Grid-layer hits set gridHit, and all other hits are kept in order. GetTicket later walks those
 * kept hits from nearest to farthest and asks the building manager which hit belongs to a placing
 * building.
 */
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using BRARIMEX.Reactive;
using UnityEngine;
using CityBuilder.Managers;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

namespace CityBuilder.Building.Editing
{
    public class RayCastHitAnalyzer
    {
        public Vector3 gridHit;
        public Vector3 buildingHit;

        private List<RaycastHit> _raycastHits = new List<RaycastHit>();

        /// <summary>
        /// gridLayer is a layer index, not a mask, because it is compared directly with each
        /// collider's layer.
        /// </summary>
        public RayCastHitAnalyzer(Vector3 mousePosition, int gridLayer)
        {
            gridHit = Vector3.zero;
            buildingHit = Vector3.zero;


            Ray ray = Camera.main.ScreenPointToRay(mousePosition);

            // Colliders farther than 9000 units along the ray are never reported.
            RaycastHit[] hits = Physics.RaycastAll(ray, 9000f);
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            // RaycastAll does not sort hits by distance, so they are sorted above and "last" and
            // "first" follow nearness.
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.gameObject.layer == gridLayer)
                {
                    // Each later grid hit overwrites this, so gridHit ends as the farthest
                    // grid-layer point, and it stays Vector3.zero when no grid collider is hit.
                    gridHit = hit.point;
                }
                else
                {
                    _raycastHits.Add(hit);
                }
            }
        }

        /// <summary>
        /// Returns the ticket for the nearest non-grid hit that the IBuildingManager service knows,
        /// with that hit in the out parameter. With no match it returns null and a default
        /// RaycastHit, so check the return value before using the hit.
        /// </summary>
        public IPlacingBuilding GetTicket(out RaycastHit buildingRaycastHit)
        {
            var tBuildingManager = Services.Get<IBuildingManager>();

            foreach (var hit in _raycastHits)
            {
                var ticket = tBuildingManager.GetByGameObject(hit.collider.gameObject);

                if (ticket != null)
                {
                    buildingRaycastHit = hit;
                    return ticket;
                }
            }

            buildingRaycastHit = new RaycastHit();
            return null;
        }
    }
}
