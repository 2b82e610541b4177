/*
 * Carries option flags describing an operation on a placed building and routes it to the matching
 * PlacingWrapper, which carries it out. A request targets either a PlayerBuilding or an
 * IPlacingBuilding. The static Execute resolves the wrapper through a BuildingDisplayer service
 * that is fetched once and cached, then passes the whole request to PlacingWrapper.Execute. When
 * no wrapper matches, the request is only logged and dropped.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria.Game;
using System;
using System.Text;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace CityBuilder.Buildings.Wrappers
{
    public class BuildingOperationRequest
    {
        /// <summary>
        /// Shared by every request; filled on first use through the Displayer property and reused
        /// afterwards.
        /// </summary>
        private static BuildingDisplayer _displayer;

        public readonly IPlacingBuilding placingBuilding;
        public readonly PlayerBuilding playerBuildingEntity;

        public int Floors = 0;

        public bool Open = false;
        public bool NoRoof = false;
        public bool AssignDecor = false;
        public bool BaseConstruction = false;
        public bool AnimateBaseConstruction = false;
        public bool TriggerConstruction = false;
        public bool AnimateFloors = false;
        public bool AnimateDecor = false;
        public bool Upgrade = false;
        public Action<PlacingWrapper> Callback;
        public bool TriggerConstructionMovement = false;
        public bool DontAnimateConstruction = false;
        public bool RemoveDefault = false;
        /// <summary>
        /// Each constructor sets exactly one of the two readonly targets, leaving the other null,
        /// which decides which lookup GetPlacingWrapper can use.
        /// </summary>
        public BuildingOperationRequest(PlayerBuilding playerBuildingEntity)
        {
            this.playerBuildingEntity = playerBuildingEntity;
        }

        public BuildingOperationRequest(IPlacingBuilding placingBuilding)
        {
            this.placingBuilding = placingBuilding;
        }

        /// <summary>
        /// If the service lookup returns null, the field stays null and the lookup is repeated on
        /// the next access.
        /// </summary>
        protected static BuildingDisplayer Displayer { get { if (_displayer == null) { _displayer = Services.Get<BuildingDisplayer>(); } return _displayer; } }
        protected static PlacingWrapper GetPlacingWrapper(BuildingOperationRequest request)
        {
            if (Displayer == null)
            {
                throw new NullReferenceException("No Building displayer service found");
            }

            // The entity match wins. It scans placedWrappers linearly and returns the first
            // wrapper whose placing building reports this PlayerBuilding.
            if (request.playerBuildingEntity != null)
            {
                for (int i = 0; i < Displayer.placedWrappers.Count; i++)
                {
                    if (Displayer.placedWrappers[i].placingBuilding.PlayerBuildingEntity == request.playerBuildingEntity)
                    {
                        return Displayer.placedWrappers[i];
                    }
                }
            }

            // Fallback for requests built from an IPlacingBuilding; the displayer resolves these
            // itself.
            if (request.placingBuilding != null)
            {
                return Displayer.GetPlacingWrapper(request.placingBuilding);
            }

            // Reached when neither target is set or neither finds a wrapper; Execute treats this
            // as a no-op.
            return null;
        }

        public static void Execute(BuildingOperationRequest request)
        {
            PlacingWrapper placingWrapper = GetPlacingWrapper(request);
            if (placingWrapper != null)
            {
                placingWrapper.Execute(request);
            }
            else
            {
                Debug.Log("No wrapper found for provided request");
            }
        }

        /// <summary>
        /// Produces one "Name value" line per listed flag, for log output.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"Floors {Floors}\n");
            sb.Append($"Open {Open}\n");
            sb.Append($"NoRoof {NoRoof}\n");
            sb.Append($"AssignDecor {AssignDecor}\n");
            sb.Append($"TriggerConstruction {TriggerConstruction}\n");
            sb.Append($"TriggerConstructionMovement {TriggerConstructionMovement}\n");
            sb.Append($"AnimateFloors {AnimateFloors}\n");
            sb.Append($"AnimateDecor {AnimateDecor}\n");
            sb.Append($"Upgrade {Upgrade}\n");
            sb.Append($"RemoveDefault {RemoveDefault}\n");
            return sb.ToString();
        }
    }
}
