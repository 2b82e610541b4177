using Brineria.Collections;
using Brineria.Game.Waypoints;
using Promises;
using System.Collections;
using System.Linq;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.AI
{
    public class SecondaryBuildingOpen : FlowFocusObject
    {
        /// <summary>
        /// When set, it is completed at the end of Flow so the game queue can continue.
        /// </summary>
        public GameQueueObject queueObject;

        /// <summary>
        /// Must be assigned before initialization; if it is still null, InitalizeFlow fails the
        /// flow.
        /// </summary>
        public NPCHumanoid professional;

        public SecondaryBuildingOpen(PlayerBuilding playerBuilding) : base(playerBuilding)
        {

        }


        public override string GetName()
        {
            // this is a debugging name that is used to make the console log more readable
            return "FLOW_SECONDARY_OPEN";
        }

        protected override IPromise DoInitialize()
        {
            var promise = new Deferred();
            // The promise settles only after the coroutine ends, resolving or rejecting with the
            // reason recorded by Fail.
            PromiseHelpers.AsPromise(InitalizeFlow()).Done(() =>{
                if (Failed == true)
                    promise.Reject(FailureReason);
                else
                    promise.Resolve();
            });

            return promise;
        }

        protected IEnumerator InitalizeFlow()
        {

            // The professional's meeting waypoint is resolved asynchronously and stored for Flow,
            // which places the professional there.
            yield return AITools.ProfessionalMeetTheWaypoint(playerBuilding).Then((waypoint) => professionalWaypoint = waypoint);


            if (professionalWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }

            if (professional == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }


        }

        protected override void DoStart()
        {
            base.DoStart();
            FlowProcess = PromiseHelpers.AsCancelable(Flow());
        }

        protected IEnumerator Flow()
        {
            FlowState = FlowState.Running;

            //Fade In Icon that you can press
            placingBuilding.BuildingIconManager.LaunchOpenEffect(true, CurrencyType.Coins);

            #region Camera Zoom In
            var viewTo = CameraPointViewByLiveBounds.Get(NeedFollow);

            int resultCode = CameraService.FocusToConstructionByZonePointView(viewTo, placingBuilding, 30f, -30f, 0.9f, 1f);

            // A negative result skips the camera move, but the rest of the sequence still plays.
            if (resultCode >= 0)
                yield return ViewTo(viewTo);
            #endregion

            placingWrapper.PlayContractAnimation();

            yield return ZoomTheScene(1f);


            // The professional is moved onto the waypoint and faded in from fully transparent over
            // 0.5 s, shown happy for 1 s, then switched to standing.
            professional.transform.position = professionalWaypoint.position;
            professional.HorizontalLookAt(() => camera.transform.position, 0.3f);
            AlphaComponent.Fade(professional.gameObject,0f, 1f, 0.5f);
            professional.Activity = Activity.Happy;
            yield return new WaitForSeconds(1f);
            professional.Activity = Activity.Stand;



            // The professional is left marked busy after the flow ends.
            professional.IsBusy = true;

            //Tell the controller we're done
            if (queueObject != null)
                queueObject.Complete();

            FlowState = FlowState.Finished;
        }

        private IPromise ZoomTheScene(float size)
        {
            var view = CameraPointViewByLiveBounds.Get(NeedFollow);
            // Equal minimum and maximum pin the zoom to exactly this size.
            view.SetMinMaxSize(size, size).UseZoneUI = true;

            // Without a base module, a height of 6 is used.
            var baseModule = buildingEntity.buildingModules.FirstOrDefault((BuildingModule item) => item.type == BuildingModuleType.Base);
            float buildingBaseHeight = (baseModule != null) ? baseModule.height : 6f;

            Bounds bounds = placingWrapper.objectWithBounds.Value;
            Vector3 center = bounds.center;
            Vector3 size2 = bounds.size;
            // Only the vertical extent is replaced: with a base height of 6, the center y is 3 and
            // the size y is 6, so the bounds span y from 0 to 6, while x and z keep the wrapper's
            // bounds.
            center.y = buildingBaseHeight * 0.5f;
            size2.y = buildingBaseHeight;
            bounds.size = size2;
            bounds.center = center;

            view.bounds.UseConstant(bounds);

            return ViewTo(view);
        }
    }
}
