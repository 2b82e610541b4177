/*
 * Runs the opening scene for a primary building: it spawns the building's first professional,
 * walks that professional to a greeting spot and then passes control to a follow-up flow for a
 * linked building. Initialization is a coroutine that first places a do-nothing entry in the game
 * queue and then resolves waypoints, creates the professional and spawns its view. Any failure
 * calls Fail and stops. DoStart runs Flow, which waits until the building is open. The shared
 * queue object is completed here on failure or when there is no linked building; otherwise it goes
 * to SecondaryBuildingOpen together with the professional.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria.Collections;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Brineria.Game.AI
{
    public class FlowPrimaryBuildingOpen : FlowFocusObject
    {
        public const string BUILDING_HAS_NO_PROF = "BUILDING_HAS_NO_PROF";
        public const string NON_EXISTANT_PROF = "NON_EXISTANT_PROF";

        /// <summary>
        /// Created at the start of initialization and completed on failure, or when no linked
        /// building exists; otherwise it is handed to SecondaryBuildingOpen.
        /// </summary>
        protected GameQueueObject queueObject;

        public NPCHumanoid professional;

        public FlowPrimaryBuildingOpen(PlayerBuilding playerBuilding) : base(playerBuilding)
        {
        }

        public override String GetName() { return "FLOW_PRIMARY_OPEN"; }

        protected override IPromise DoInitialize()
        {
            // Runs InitalizeFlow to its end and only then checks Failed, because failures inside
            // the coroutine are reported through Fail followed by yield break, not by an
            // exception.
            var promise = new Deferred();
            InitalizeFlow().AsPromise().Done(() =>
            {
                if (Failed)
                {
                    promise.Reject(FailureReason);
                }
                else
                {
                    promise.Resolve();
                }
            });
            return promise;
        }

        protected IEnumerator InitalizeFlow()
        {
            // The entry is enqueued before any check that can fail, so OnFail always has an object
            // to complete.
            queueObject = new GameQueueObject
            {
                Context = this,
                Priority = -1000,
                Func = (a) =>
                {
                } // Do Nothing
            };
            Queue.Enqueue(queueObject);

            yield return AITools.ProfessionalMeetTheWaypoint(playerBuilding)
                .Then(waypoint => professionalWaypoint = waypoint);
            if (professionalWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }

            yield return AITools.MainEntranceWaypoint(playerBuilding).Then(waypoint => spawnWaypoint = waypoint);
            if (spawnWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }

            // The first id in SpawnProfessionals is used, and an id of zero or below counts as
            // having no professional.
            var profId = buildingEntity.SpawnProfessionals.GetByIndex(0);
            if (profId <= 0)
            {
                Fail(BUILDING_HAS_NO_PROF);
                yield break;
            }

            var player = GameService.Active != null ? GameService.Active.Player : null;
            if (player == null)
            {
                Fail(UNABLE_TO_GET_PLAYER);
                yield break;
            }

            var profModel = player.Staff.CreateProf(profId);
            if (profModel == null)
            {
                Fail(NON_EXISTANT_PROF);
                yield break;
            }

            // The creation isn't updating the runtime counts, so for display purposes it's refreshed now.
            npcManager.UpdateRuntimeFromModel();
            // This lookup depends on the UpdateRuntimeFromModel call just above, which makes the
            // new model visible to the runtime.
            var runtimeProf = npcManager.GetProfessional(profModel);
            if (runtimeProf == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }

            runtimeProf.TrySpawnView();
            if (!runtimeProf.HasView)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }

            professional = runtimeProf.humanoid;

            // Binds the professional to this flow once its view exists.
            runtimeProf.SetFlow(this);
        }

        protected override void DoStart()
        {
            base.DoStart();
            FlowProcess = this.Flow().AsCancelable();
        }

        protected override void OnFail()
        {
            base.OnFail();
            queueObject.Complete();
        }



        protected IEnumerator Flow()
        {
            FlowState = FlowState.Running;

            // Checks once per frame until the building reports that it is open.
            while (!playerBuilding.IsOpen)
            {
                yield return null;
            }


            var buildingManager = Services.Get<IBuildingManager>();
            var willOpen = new List<IPlacingBuilding>();
            // Every placed building whose entity ID equals a listed ID is collected. A building is
            // added once for each time its ID appears in WillOpenBuildings.
            for (int i = 0; i < buildingEntity.WillOpenBuildings.Count; i++)
            {
                var willOpenBuilding = buildingEntity.WillOpenBuildings[i];
                for (int j = 0; j < buildingManager.PlacedBuildings.Count; j++)
                {
                    var building = buildingManager.PlacedBuildings[j];
                    if (building == null || building.BuildingEntity == null)
                        continue;

                    if (building.BuildingEntity.ID != willOpenBuilding)
                        continue;

                    willOpen.Add(building);
                }
            }

            for (int i = 0; i < willOpen.Count; i++)
            {
                var building = willOpen[i];
                if (building.PlacingWrapper == null)
                    continue;

                // Contract animations stop on every matching building, not only on the one chosen
                // below.
                building.PlacingWrapper.StopContractAnimation();
            }

            // Only the first match continues the chain; a null result leads to completing the
            // queue object at the end of Flow.
            var secondaryBuilding =
                willOpen.GetByIndex(0);

            yield return ZoomTheScene();
            // The professional appears at the spawn waypoint and then runs to the meeting
            // waypoint.
            yield return AITools.HardTeleport(professional, spawnWaypoint, () => professionalWaypoint.position);
            yield return professional.Engine.RunToWaypoint(professionalWaypoint, true, false);
            // Turns the professional horizontally toward the camera over 0.3 seconds before
            // greeting.
            yield return professional.transform
                .HorizontalLookAt(() => camera.transform.position, 0.3f);
            professional.Activity = Activity.Greet;

            yield return new WaitForSeconds(1.5f);

            if (secondaryBuilding != null)
            {
                // Ownership of the queue object passes to the new flow, so it is not completed
                // here.
                var secondaryBuildingOpen =
                    new SecondaryBuildingOpen(secondaryBuilding.PlayerBuildingEntity)
                    {
                        professional = professional, queueObject = queueObject,
                    };
                secondaryBuildingOpen.AssignToBuilding(false);
            }
            else
            {
                queueObject.Complete();
            }

            yield return null;

            FlowState = FlowState.Finished;
        }


        private IPromise ZoomTheScene()
        {
            uiConstructionFocus.DefaultFollow();

            if (uiConstructionFocus.FollowConstruction == null)
            {
                // Returns a rejected promise when DefaultFollow leaves no construction target to
                // view.
                return Defer.Reject();
            }

            uiConstructionFocus.FollowConstruction.MinSize = new Vector2(0.7f, 0.7f);
            return ViewTo(uiConstructionFocus.FollowConstruction);
        }
    }
}
